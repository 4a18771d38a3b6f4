/*
 * Handles all game audio. On Start it creates two music sources, one effects source and one voice
 * source as child objects routed to their mixer groups, then applies the mute settings saved in
 * PlayerPrefs. Music cross-fades between the two music sources. Its volume is ducked while a
 * video, content or voice is flagged as playing, with video taking priority over content and
 * content over voice. Voice playback sets its flag itself and clears it after the clip's length.
 * Other members index the sources, so Start must have run before they are called.
 */
using System;
using DG.Tweening;
using Localization;
using UnityEngine;
using Random = UnityEngine.Random;
using UnityEngine.Audio;
using Zenject;
using Temple;

[RequireComponent(typeof(AudioSource))]
public class SoundManager : MonoBehaviour
{
    [SerializeField]
    private AudioMixerGroup _musicAudioMixerGroup;
                
    [SerializeField]
    private AudioMixerGroup _voiceAudioMixerGroup;
    
    [SerializeField]
    private AudioMixerGroup _sfxAudioMixerGroup;

    [Inject]
    private ILanguagePreference _languagePreference;

    /// <summary>
    /// Two sources take turns for cross-fades; _activeMusicIndex (0 or 1) points at the one
    /// carrying the current track.
    /// </summary>
    private AudioSource[] _musicSources;

    private AudioSource _sfxSource;

    private AudioSource _voiceSource;

    private int _activeMusicIndex;
    
    /// <summary>
    /// Music volume to duck to while a video plays; the content and voice volumes below play the
    /// same role for their flags.
    /// </summary>
    [SerializeField]
    private float _videoMuffleVolume;
    
    private bool _videoIsPlaying;
    
    [SerializeField]
    private float _contentMuffleVolume;
    
    private bool _contentIsPlaying;
    
    private bool _voiceIsPlaying;
    
    [SerializeField]
    private float _voiceMuffleVolume = 0.2f;

    public bool MutedMusic
    {
        // Reads the saved flag; a missing key reads as 0, meaning not muted.
        get { return (PlayerPrefs.GetInt("MutedMusic") == 1); }
    }

    public bool MutedVoice
    {
        get { return (PlayerPrefs.GetInt("MutedVoice") == 1); }
    }

    public bool MutedSfx
    {
        get { return (PlayerPrefs.GetInt("MutedSfx") == 1); }
    }

    public bool VideoIsPlaying
    {
        get { return _videoIsPlaying; }
        set
        {
            // An unchanged value returns before MuffleMusic, so setting the same value again
            // starts no new fade.
            if (_videoIsPlaying == value)
            {
                return;
            }
            
            _videoIsPlaying = value;
            MuffleMusic();
            
            // Starting a video silences a voice in progress; PlayVoice sets the voice volume back
            // to 1 with its next clip.
            if (value && VoiceIsPlaying)
            {
                _voiceSource.volume = 0;
            }
        }
    }

    public bool ContentIsPlaying
    {
        get { return _contentIsPlaying; }
        set { _contentIsPlaying = value; MuffleMusic(); }
    }

    public bool VoiceIsPlaying
    {
        get { return _voiceIsPlaying; }
        set { _voiceIsPlaying = value; MuffleMusic();}
    }
    
    private void Start()
    {
        GenerateSources();
        ApplySavedChanges();
    }

    private void MuffleMusic()
    {
        // Checks the flags in priority order and fades the active source with a second argument of
        // 0, the slot CrossFadeMusic uses for its duration. For example, with video and voice both
        // flagged, the music goes to _videoMuffleVolume.
        if (VideoIsPlaying)
        {
            StartCoroutine(AudioExt.FadeVolume(_videoMuffleVolume, 0, _musicSources[_activeMusicIndex]));
            return;
        }
        if (ContentIsPlaying)
        {
            StartCoroutine(AudioExt.FadeVolume(_contentMuffleVolume, 0, _musicSources[_activeMusicIndex]));
            return;
        }
        if (VoiceIsPlaying)
        {
            StartCoroutine(AudioExt.FadeVolume(_voiceMuffleVolume, 0, _musicSources[_activeMusicIndex]));
            return;
        }
        // With no flag set, the music fades back to full volume unless it is already there.
        if (Math.Abs(_musicSources[_activeMusicIndex].volume - 1f) > float.Epsilon)
        {
            StartCoroutine(AudioExt.FadeVolume(1, 0, _musicSources[_activeMusicIndex]));
        }
    }
    
    /// <summary>
    /// Returns when the clip is already on the active source, so repeated calls don't restart
    /// music. Fades the old source out and the other source in from 0 to the current ducking level
    /// (1 when nothing ducks music) over duration seconds.
    /// </summary>
    public void CrossFadeMusic(AudioClip clip, bool loop, float duration = 2)
    {
        if (_musicSources[_activeMusicIndex] == null || _musicSources[_activeMusicIndex].clip == clip)
        {
            return;
        }
        
        StartCoroutine(AudioExt.FadeVolume(0, duration, _musicSources[_activeMusicIndex]));
        
        // Toggles between the two sources: 0 becomes 1, and 1 becomes (1 + 1) % 2 = 0.
        _activeMusicIndex = (_activeMusicIndex + 1) % _musicSources.Length;
        _musicSources[_activeMusicIndex].loop = loop;
        DoPlayClip(_musicSources[_activeMusicIndex], clip);
        
        // Starting from silence lets the fade below ramp the volume up. A null clip, as
        // MusicPlayer passes, leaves this source stopped, so only the fade-out is heard.
        _musicSources[_activeMusicIndex].volume = 0;

        float targetVolume = VideoIsPlaying ? _videoMuffleVolume
            : ContentIsPlaying ? _contentMuffleVolume
            : VoiceIsPlaying ? _voiceMuffleVolume
            : 1f;
        StartCoroutine(AudioExt.FadeVolume(targetVolume, duration, _musicSources[_activeMusicIndex]));
    }

    public void PlayMusic(AudioClip clip)
    {
       // Uses DoPlayClip without allowSameClip, so a track already on the source is not restarted;
       // volume and ducking are left as they are.
       DoPlayClip(_musicSources[_activeMusicIndex], clip);
    }

    public void PlayVoice(string resourcesName)
    {
        // Looks the clip up under Sounds/ in Resources; a missing clip is only logged.
        AudioClip clip = Resources.Load<AudioClip>(String.Format("Sounds/{0}", resourcesName));
        if (clip) {
            PlayVoice(clip);
        }else
        {
            Debug.LogFormat("Could not find sound in resources: {0}", resourcesName);  
        }
    }

    public void PlayVoice(AudioClip clip)
    {
        if (_voiceSource == null)
        {
            Debug.LogWarning("Nou AudioSource found for the voice");
            return;
        }

        // The previous voice clip's data is released only if it was loaded on demand; preloaded
        // clips keep their data.
        if (_voiceSource.clip != null && !_voiceSource.clip.preloadAudioData) {
            _voiceSource.clip.UnloadAudioData();
        }

        if (!clip.preloadAudioData) {
            // If loading fails, nothing plays and VoiceIsPlaying keeps its previous value.
            if (clip.LoadAudioData())
            {
                DoPlayClip(_voiceSource, clip, true);
                VoiceIsPlaying = true;
                // Killing the pending StopVoice call first means only the latest clip ends the
                // duck: a 3 s clip clears VoiceIsPlaying 3.1 s after it starts.
                DOTween.Kill("StopVoice");
                DOVirtual.DelayedCall(clip.length + .1f, StopVoiceMuffle).SetId("StopVoice");
            }
        }
        else
        {
            DoPlayClip(_voiceSource, clip, true);
            VoiceIsPlaying = true;
            DOTween.Kill("StopVoice");
            DOVirtual.DelayedCall(clip.length + .1f, StopVoiceMuffle).SetId("StopVoice");
        }

        _voiceSource.volume = 1;
    }

    public void StopVoiceMuffle()
    {
        DOTween.Kill("StopVoice");
        VoiceIsPlaying = false;
    }
    
    public void PlaySfx(AudioClip sfxClip, float volumeScale = 1)
    {
        if (_sfxSource == null)
        {
            Debug.LogWarning("Nou AudioSource found for the sfx");
            return;
        }

        if (sfxClip == null)
        {
            return;
        }

        // Clips loaded on demand share one source and replace each other. Preloaded clips use
        // PlayOneShot, so they can overlap and apply volumeScale.
        if (!sfxClip.preloadAudioData) {
            if (_sfxSource.clip != null) {
                // The same on-demand clip, once it has finished, is replayed without loading its
                // data again.
                if (sfxClip == _sfxSource.clip && !_sfxSource.isPlaying)
                {
                    _sfxSource.Play();
                    return;
                }
                if (!_sfxSource.clip.preloadAudioData) {
                    _sfxSource.clip.UnloadAudioData();
                }
            }

            if (sfxClip.LoadAudioData()) {
                DoPlayClip(_sfxSource, sfxClip, true);
            }
        }
        else
        {
            _sfxSource.PlayOneShot(sfxClip, volumeScale);
        }
    }

    private void DoPlayClip(AudioSource audioSource, AudioClip audioClip, bool allowSameClip = false)
    {
        // Skips the call when the clip is already assigned, unless the caller asks to restart it;
        // a null clip leaves the source stopped and empty.
        if (!allowSameClip && audioClip == audioSource.clip)
        {
            return;
        }
        
        audioSource.Stop();
        audioSource.clip = audioClip;
        if (audioSource.clip != null)
        {
            audioSource.Play();
        }
    }

    private void GenerateSources()
    {
        _musicSources = new AudioSource[2];
        for (int i = 0; i < _musicSources.Length; i++)
        {
            _musicSources[i] = CreateAudioSource(_musicAudioMixerGroup);
            // Music sources loop by default; CrossFadeMusic sets the loop flag for each new track.
            _musicSources[i].loop = true;
        }

        _sfxSource = CreateAudioSource(_sfxAudioMixerGroup);
        
        _voiceSource = CreateAudioSource(_voiceAudioMixerGroup);
    }

    private AudioSource CreateAudioSource(AudioMixerGroup audioMixerGroup)
    {
        // Each source lives on a child GameObject named after its mixer group, with playOnAwake
        // off so nothing sounds until a Play call.
        GameObject g = new GameObject(audioMixerGroup.name);
        g.transform.SetParent(transform);
        AudioSource audioSource = g.AddComponent<AudioSource>();
        audioSource.outputAudioMixerGroup = audioMixerGroup;
        audioSource.playOnAwake = false;
        return audioSource;
    }

    private void ApplySavedChanges()
    {
        MuteMusic(PlayerPrefs.GetInt("MutedMusic", 0) == 1);
        MuteSfx(PlayerPrefs.GetInt("MutedSfx", 0) == 1);
        // Without a saved voice choice, voice is muted unless the language code contains "en":
        // "en-US" stays audible and "fr" is muted. MuteVoice then saves the choice, so this
        // default only applies until the key exists.
        if (PlayerPrefs.HasKey("MutedVoice"))
        {
            MuteVoice(PlayerPrefs.GetInt("MutedVoice", 0) == 1);
        }
        else
        {
            MuteVoice(!_languagePreference.CurrentLanguageCode.Contains("en"));
        }
    }

    public void MuteMusic(bool value)
    {
        for(int i = 0; i < _musicSources.Length; i++)
        {
            _musicSources[i].mute = value;
        }
        // Mute settings persist in PlayerPrefs as 1 or 0, the values the Muted getters compare
        // against.
        PlayerPrefs.SetInt("MutedMusic", value ? 1 : 0);
    }

    public void MuteSfx(bool value)
    {
        _sfxSource.mute = value;
        PlayerPrefs.SetInt("MutedSfx", value ? 1 : 0);
    }

    public void MuteVoice(bool value)
    {
        _voiceSource.mute = value;
        PlayerPrefs.SetInt("MutedVoice", value ? 1 : 0);
    }
}
