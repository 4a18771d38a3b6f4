/*
 * A single clip in a linked video chain. Start plays the URL and resolves with null args, so the
 * controller records no sword for it. A rejection from VideoPlayer.Hide passes through to the
 * caller's Catch.
 */
using RSG;

namespace SeldeTra.VideoPlayerApp {
  public class VideoSequenceItem : IVideoSequenceItem
  {
    private string _videoUrl;
    private VideoPlayer _videoPlayer;

    public VideoSequenceItem(string videoUrl, VideoPlayer videoPlayer, IVideoSequenceItem nextItem = null) {
      _videoUrl = videoUrl;
      _videoPlayer = videoPlayer;
      NextItem = nextItem;
    }

    public bool HasNextItem { get { return NextItem != null; } }
    public IVideoSequenceItem NextItem { get; private set; }

    public IPromise<VideoSequenceArgs> Start() {
      return _videoPlayer.Play(_videoUrl).Then(() => {
        return Promise<VideoSequenceArgs>.Resolved(null);
      });
    }

    public override string ToString()
    {
      return string.Format("Video {0} => {1}", _videoUrl, NextItem);
    }
  }
}
