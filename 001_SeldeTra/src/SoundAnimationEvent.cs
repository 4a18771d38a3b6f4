/*
 * Sends a single clip or a SoundGroup's next clip to SoundManager's effects source, and only logs
 * when no SoundManager is present.
 */
using UnityEngine;
using Zenject;

public class SoundAnimationEvent : MonoBehaviour
{
    private SoundManager _soundManager;
    
    /// <summary>
    /// Lets other code supply the manager when Zenject injection has not provided one.
    /// </summary>
    public SoundManager SoundManager
    {
        set { _soundManager = value; }
    }

    [Inject]
    private void Construct(SoundManager soundManager)
    {
        _soundManager = soundManager;
    }

    public void PlaySound(AudioClip clip)
    {
        if (_soundManager == null)
        {
            Debug.Log("Failed to play audio: SoundManager is null");
        }
        else
        {
            _soundManager.PlaySfx(clip);   
        }
    }

    public void PlaySoundGroup(SoundGroup g)
    {
        if (_soundManager == null)
        {
            Debug.Log("Failed to play audio: SoundManager is null");
        }
        else
        {
            _soundManager.PlaySfx(g.GetClip());
        }
    }
}
