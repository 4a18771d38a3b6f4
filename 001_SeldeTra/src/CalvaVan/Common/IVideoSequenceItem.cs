/*
 * One step of a chain that starts through a promise and may link to a next item.
 */
using RSG;
using UnityEngine;

namespace SeldeTra.VideoPlayerApp
{
    public interface IVideoSequenceItem
    {
        IPromise<VideoSequenceArgs> Start();
        bool HasNextItem { get; }
        IVideoSequenceItem NextItem { get; }
    }
}
