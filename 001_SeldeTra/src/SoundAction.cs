/*
 * Plays the clips set up for Start, OnEnable and OnDisable, routing each through SoundManager as
 * an effect, a voice or music. On first activation Unity calls OnEnable before Start, so both the
 * enable clip and the start clip can play.
 */
using System;
using UnityEngine;
using Zenject;

public class SoundAction : MonoBehaviour
{
    [Serializable]
    private enum SoundType
    {
        Sfx,
        Voice,
        Music,
    }
    
    private SoundManager _soundManager;
    
    [SerializeField]
    [Header("Start")]
    private SoundType _startType = SoundType.Voice;
    [SerializeField]
    private AudioClip _startClip;
    
    [SerializeField]
    [Header("OnEnable")]
    private SoundType _enableType = SoundType.Voice;
    [SerializeField]
    private AudioClip _enableClip;
    
    [SerializeField]
    [Header("OnDisable")]
    private SoundType _disableType = SoundType.Voice;
    [SerializeField]
    private AudioClip _disableClip;
    
    [Inject]
    private void Construct(SoundManager soundManager)
    {
        _soundManager = soundManager;
    }

    private void Start()
    {
        PlaySound(_startType, _startClip);
    }

    private void OnEnable()
    {
        PlaySound(_enableType, _enableClip);
    }

    private void OnDisable()
    {
        PlaySound(_disableType, _disableClip);
    }

    private void PlaySound(SoundType type, AudioClip clip)
    {
        // An unset clip means no sound for that event.
        if (clip == null)
            return;
        
        switch (type)
        {
            case SoundType.Sfx:
                _soundManager.PlaySfx(clip);
                break;
            case SoundType.Voice:
                _soundManager.PlayVoice(clip);
                break;
            case SoundType.Music:
                // Music goes through PlayMusic, which swaps the active music source's clip with no
                // cross-fade and ignores a clip already playing there.
                _soundManager.PlayMusic(clip);
                break;
        }
    }
}
