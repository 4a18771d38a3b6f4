/*
 * An asset holding a set of clips that hands out one per GetClip call, either cycling through them
 * in order or picking one at random; it returns null when the set is empty.
 */
using System;
using UnityEngine;

[CreateAssetMenu]
public class SoundGroup : ScriptableObject
{
    [SerializeField]
    private AudioClip[] _clips;

    /// <summary>
    /// Not serialized, so the linear cursor starts at 0 and is shared by every user of this asset.
    /// </summary>
    private int _playIndex;

    [SerializeField]
    private PlayStyle _playStyle = PlayStyle.Random;

    public AudioClip GetClip()
    {
        if (_clips.Length == 0)
        {
            return null;
        }
        return _playStyle == PlayStyle.Linear ? GetLinearClip() : GetRandomClip();
        
    }

    private AudioClip GetLinearClip()
    {
        if (_clips[_playIndex] == null) {            
            Debug.LogErrorFormat("index {0} of the clips in {1} is null and cannot play", _playIndex, name);
            return null;
        }

        AudioClip c = _clips[_playIndex];
        // Wraps to the start: with 3 clips, index 2 becomes Repeat(3, 3) = 0.
        _playIndex = (int) Mathf.Repeat(_playIndex + 1, _clips.Length);
        return c;
    }

    private AudioClip GetRandomClip()
    {
        return _clips.PickElement();
    }
}
