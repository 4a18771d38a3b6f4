/*
 * Maps the minigame's music and sound-effect enums to serialized clips and sound groups and
 * forwards them to the injected SoundManager. Music goes through CrossFadeMusic with a looping
 * flag and fade time set per track. Each effect takes one clip from its SoundGroup and plays it at
 * volume 1. Destroying the component asks the manager for a two-second cross-fade with no clip.
 */
namespace SeldeTra.BigBroccoliBashApp
{
    using UnityEngine;
    using Zenject;

    public class LorviVoSounds : MonoBehaviour
    {
        public enum Music
        {
            Menu,
            Ingame,
            GameOver
        }

        /// <summary>
        /// Each SFX value has its own case in Play(SFX); a new value needs a matching case and
        /// field, or it plays nothing.
        /// </summary>
        public enum SFX
        {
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

        [Header("BeginView")]
        [SerializeField]
        private SoundGroup _introZoom;
        [SerializeField]
        private SoundGroup _slotMachineReelSpins;
        [SerializeField]
        private SoundGroup _slotMachineReelLocks;
        [SerializeField]
        private SoundGroup _gameStart;

        [Header("Ingame")]
        [SerializeField]
        private SoundGroup _swordSwipes;
        [SerializeField]
        private SoundGroup _explosions;

        [Header("PowerUps")]
        [SerializeField]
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

        private SoundManager _soundManager;

        /// <summary>
        /// Method injection: Zenject calls this with the container's SoundManager, and every Play
        /// call and OnDestroy depend on it having run.
        /// </summary>
        [Inject]
        public void Construct(SoundManager soundManager)
        {
            _soundManager = soundManager;
        }

        private void OnDestroy()
        {
            // Passes a null clip with looping on and a two-second fade; this needs Construct to
            // have run before the object is destroyed.
            _soundManager.CrossFadeMusic(null, true, 2f);
        }

        public void Play(Music music)
        {
            AudioClip clip = null;
            // The defaults of looping and a one-second fade survive only for an enum value outside
            // the three cases, which also leaves clip null, and that null is still forwarded.
            var loop = true;
            var fadeTime = 1f;
            switch (music)
            {
                case Music.Menu:
                    clip = _menuMusic;
                    fadeTime = 0.5f;
                    break;
                case Music.Ingame:
                    clip = _ingameMusic;
                    fadeTime = 0.5f;
                    break;
                case Music.GameOver:
                    clip = _gameOverMusic;
                    // Game-over music plays once and cuts in fastest (0.1 s), while menu and
                    // ingame music loop with a 0.5 s fade.
                    loop = false;
                    fadeTime = 0.1f;
                    break;
            }
            _soundManager.CrossFadeMusic(clip, loop, fadeTime);
        }

        public void Play(SFX sfx)
        {
            AudioClip clip = null;
            // Which clip a SoundGroup returns is decided by the group; each case here only picks
            // the group.
            switch (sfx)
            {
                case SFX.SwordSwipe:
                    clip = _swordSwipes.GetClip();
                    break;
                case SFX.Explosion:
                    clip = _explosions.GetClip();
                    break;
                case SFX.IntroZoom:
                    clip = _introZoom.GetClip();
                    break;
                case SFX.SlotMachineReelSpin:
                    clip = _slotMachineReelSpins.GetClip();
                    break;
                case SFX.SlotMachineReelLock:
                    clip = _slotMachineReelLocks.GetClip();
                    break;
                case SFX.GameOver:
                    clip = _gameOver.GetClip();
                    break;
                case SFX.GameStart:
                    clip = _gameStart.GetClip();
                    break;
                case SFX.PowerUpGeneric:
                    clip = _powerUpGeneric.GetClip();
                    break;
                case SFX.PowerUpDefuse:
                    clip = _powerUpDefuse.GetClip();
                    break;
                case SFX.PowerUpCombo:
                    clip = _powerUpCombo.GetClip();
                    break;
                case SFX.PowerUpCutSize:
                    clip = _powerUpCutSize.GetClip();
                    break;
                case SFX.PowerUpEnergy:
                    clip = _powerUpEnergy.GetClip();
                    break;
                case SFX.PowerUpShield:
                    clip = _powerUpShield.GetClip();
                    break;
                case SFX.ScoreCounter:
                    clip = _scoreCounter.GetClip();
                    break;
            }
            // Unlike music, an effect with no clip, from a null group result or an unmapped value,
            // is skipped instead of being passed on.
            if (clip != null)
            {
                _soundManager.PlaySfx(clip, 1f);
            }
        }

        private void OnDrawGizmos()
        {
            // Editor-only marker that draws an icon at the object's position in the Scene view;
            // false turns off icon scaling.
            Gizmos.DrawIcon(transform.position, "MusicPlayer Icon.png", false);
        }
    }
}
