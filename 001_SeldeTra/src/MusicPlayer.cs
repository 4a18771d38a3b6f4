/*
 * Cross-fades the shared SoundManager to this object's clip on Awake. On destroy, when
 * _killMusicOnAppExit is set, it fades to no clip instead.
 */
using UnityEngine;
using Zenject;

public class MusicPlayer : MonoBehaviour
{
    [SerializeField]
    private AudioClip _music;
        
    private SoundManager _soundManager;
    
    [SerializeField]
    private bool _killMusicOnAppExit = true;

    [SerializeField]
    private bool _loop = true;

    [Inject]
    private void Construct(SoundManager soundManager)
    {
        _soundManager = soundManager;
    }

    private void Awake()
    {
        _soundManager.CrossFadeMusic(_music, _loop);
    }

    private void OnDestroy()
    {
        if (_killMusicOnAppExit)
        {
            // A null clip leaves the new music source stopped while the old one fades out.
            _soundManager.CrossFadeMusic(null, true);
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.DrawIcon(transform.position, "MusicPlayer Icon.png");
    }
}
