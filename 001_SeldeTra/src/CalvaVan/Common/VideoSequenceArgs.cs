/*
 * Holds a single sword id, passed as the argument of a video sequence.
 */
namespace SeldeTra.VideoPlayerApp
{
    public class VideoSequenceArgs
    {
        public uint SwordId;
    }
}
