/*
 * Maps music and effect identifiers to serialized clips and sends them to the injected
 * SoundManager. Play(Music) chooses a clip, a loop flag and a volume, then cross-fades to it.
 * Play(SFX) draws a clip from the matching SoundGroup and plays it at volume 1 only if a clip came
 * back. OnDestroy cross-fades to no clip, so this object's music does not outlive it.
 */
using UnityEngine;
using UnityEngine.Audio;
using DG.Tweening;
using Zenject;

public class LorviVoSounds : MonoBehaviour {
  public enum Music {
    Menu,
    Ingame,
    GameOver
  }

  public enum SFX {
    SwordSwipe,
    Explosion,
    IntroZoom,
    SlotMachineReelSpin,
    SlotMachineReelLock,
    GameOver,
    GameStart,
    PowerUpGeneric,
    PowerUpDefuse,
    PowerUpCombo,
    PowerUpEnergy,
    PowerUpShield,
    PowerUpCutSize,
    ScoreCounter
  }

  /// <summary>
  /// Set by Construct. Play and OnDestroy both call through it, so injection must happen before
  /// either runs.
  /// </summary>
  private SoundManager _soundManager;

  [SerializeField]
  [Header("BeginView")]
  private SoundGroup _introZoom;
  [SerializeField]
  private SoundGroup _slotMachineReelSpins;
  [SerializeField]
  private SoundGroup _slotMachineReelLocks;
  [SerializeField]
  private SoundGroup _gameStart;

  [SerializeField]
  [Header("Ingame")]
  private SoundGroup _swordSwipes;
  [SerializeField]
  private SoundGroup _explosions;

  [SerializeField]
  [Header("PowerUps")]
  private SoundGroup _powerUpGeneric;
  [SerializeField]
  private SoundGroup _powerUpDefuse;
  [SerializeField]
  private SoundGroup _powerUpCutSize;
  [SerializeField]
  private SoundGroup _powerUpCombo;
  [SerializeField]
  private SoundGroup _powerUpShield;
  [SerializeField]
  private SoundGroup _powerUpEnergy;

  [Header("GameOver")]
  [SerializeField]
  private SoundGroup _gameOver;
  [SerializeField]
  private SoundGroup _scoreCounter;

  [Header("Music")]
  [SerializeField]
  private AudioClip _menuMusic;
  [SerializeField]
  private AudioClip _ingameMusic;
  [SerializeField]
  private AudioClip _gameOverMusic;

  [Inject]
  public void Construct(SoundManager soundManager) {
    _soundManager = soundManager;
  }

  private void OnDestroy() {
    _soundManager.CrossFadeMusic(null, true, 2);
  }

  public void Play(Music music) {
    var musicClip = (AudioClip)null;
    var loopMusic = true;
    var volume = 1f;
    // Menu and Ingame loop at 0.5. GameOver plays once at 0.1. An unmatched value cross-fades to a
    // null clip at volume 1.
    switch (music) {
      case Music.Menu:
        musicClip = _menuMusic;
        volume = .5f;
        break;
      case Music.Ingame:
        musicClip = _ingameMusic;
        volume = .5f;
        break;
      case Music.GameOver:
        musicClip = _gameOverMusic;
        loopMusic = false;
        volume = .1f;
        break;
    }

    _soundManager.CrossFadeMusic(musicClip, loopMusic, volume);
  }

  public void Play(SFX sfx) {
    var musicClip = (AudioClip)null;
    switch (sfx) {
      case SFX.SwordSwipe:
        musicClip = _swordSwipes.GetClip();
        break;
      case SFX.Explosion:
        musicClip = _explosions.GetClip();
        break;
      case SFX.IntroZoom:
        musicClip = _introZoom.GetClip();
        break;
      case SFX.SlotMachineReelSpin:
        musicClip = _slotMachineReelSpins.GetClip();
        break;
      case SFX.SlotMachineReelLock:
        musicClip = _slotMachineReelLocks.GetClip();
        break;
      case SFX.GameOver:
        musicClip = _gameOver.GetClip();
        break;
      case SFX.GameStart:
        musicClip = _gameStart.GetClip();
        break;
      case SFX.PowerUpGeneric:
        musicClip = _powerUpGeneric.GetClip();
        break;
      case SFX.PowerUpDefuse:
        musicClip = _powerUpDefuse.GetClip();
        break;
      case SFX.PowerUpCombo:
        musicClip = _powerUpCombo.GetClip();
        break;
      case SFX.PowerUpCutSize:
        musicClip = _powerUpCutSize.GetClip();
        break;
      case SFX.PowerUpEnergy:
        musicClip = _powerUpEnergy.GetClip();
        break;
      case SFX.PowerUpShield:
        musicClip = _powerUpShield.GetClip();
        break;
      case SFX.ScoreCounter:
        musicClip = _scoreCounter.GetClip();
        break;
    }

    // A null clip, from an unmatched value or from an empty group result, plays nothing.
    if (musicClip != null) {
      _soundManager.PlaySfx(musicClip, 1f);
    }
  }

  private void OnDrawGizmos() {
    // Draws an icon at this object's position in the editor's scene view.
    Gizmos.DrawIcon(transform.position, "MusicPlayer Icon.png", false);
  }
}
