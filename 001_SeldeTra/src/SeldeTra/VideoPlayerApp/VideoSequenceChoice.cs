/*
 * A two-way branch in a video sequence. Start asks the player to show the looping choice clip and
 * returns a promise that stays pending. MakeChoice, called with the picked sword, points NextItem
 * at the matching option's branch and resolves with that sword id. It then clears the promise, so
 * further calls do nothing until Start runs again.
 */
using System.Linq;
using RSG;
using UnityEngine;

namespace SeldeTra.VideoPlayerApp {
  public class VideoSequenceChoice : IVideoSequenceItem
  {
    private Promise<VideoSequenceArgs> _completionPromise;

    private readonly Option[] _options;

    private VideoPlayer _videoPlayer;

    private string _videoUrl;

    public VideoSequenceChoice(uint swordIdA, uint swordidB, IVideoSequenceItem itemA, IVideoSequenceItem itemB, string videoUrl, VideoPlayer videoPlayer)
    {
      _videoUrl = videoUrl;
      _options = new[] {
        new Option(swordIdA, itemA),
        new Option(swordidB, itemB),
      };
      _videoPlayer = videoPlayer;
    }

    public Option OptionA { get { return _options[0]; } }
    public Option OptionB { get { return _options[1]; } }

    /// <summary>
    /// Always true: a choice always continues into one of its branches, although NextItem stays
    /// null until MakeChoice runs.
    /// </summary>
    public bool HasNextItem { get { return true; } }
    public IVideoSequenceItem NextItem { get; private set; }
    public string VideoUrl { get { return _videoUrl; } }

    public IPromise<VideoSequenceArgs> Start()
    {
      _completionPromise = new Promise<VideoSequenceArgs>();
      _videoPlayer.ShowChoice(this);
      return _completionPromise;
    }

    public void MakeChoice(Common.Content.Sword sword)
    {
      if (_completionPromise == null) {
        return;
      }

      // First throws if neither option has this sword id, so only the two offered swords are
      // accepted.
      NextItem = _options.First(c => c.SwordId == sword.Id).NextItem;
      _completionPromise.Resolve(new VideoSequenceArgs {
        SwordId = sword.Id,
      });
      _completionPromise = null;
    }

    public override string ToString()
    {
      return string.Format("Choice {0} or {1}", OptionA.SwordId, OptionB.SwordId);
    }

    public sealed class Option
    {
      public readonly uint SwordId;
      public readonly IVideoSequenceItem NextItem;

      public Option(uint swordId, IVideoSequenceItem nextItem)
      {
        SwordId = swordId;
        NextItem = nextItem;
      }
    }
  }
}
