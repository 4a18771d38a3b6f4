/*
 * Exposes read-only title, description and thumbnail URL strings for a video.
 */
namespace SeldeTra.VideoPlayerApp
{
    public interface IVideoDescription
    {
        string Title { get; }
        string Description { get; }
        string ThumbnailUrl { get; }
    }
}
