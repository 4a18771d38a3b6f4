/*
 * Plays episode and vlog videos and reports the result through the promise that Play returns. An
 * episode's parts are turned into a linked chain of sequence items, built from the last part back
 * to the first. Each item's completion starts the next one, and each choice item adds the sword id
 * that was picked to _swordChoices. When the chain runs out, the choices are sent to the backend,
 * the viewed signal fires, the player is hidden and _completedPromise is resolved. Both Play
 * overloads overwrite the shared _completedPromise, and a failure at any step fires only the
 * stopped signal.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using GalnoRex;
using RSG;
using Zenject;
using GalnoRex.Content;

namespace SeldeTra.VideoPlayerApp {
  public sealed class VideoController
  {
    [Inject] private VideoPlayer _videoPlayer;

    [Inject] private readonly EpisodeVideoViewedSignal.Trigger _episodeViewedTrigger;
    [Inject] private readonly EpisodeVideoStartedSignal.Trigger _episodeStartedTrigger;
    [Inject] private readonly EpisodeVideoStoppedSignal.Trigger _episodeStoppedTrigger;
    [Inject] private readonly VlogVideoViewedSignal.Trigger _vlogViewedTrigger;
    [Inject] private readonly VlogVideoStartedSignal.Trigger _vlogStartedTrigger;
    [Inject] private readonly VlogVideoStoppedSignal.Trigger _vlogStoppedTrigger;
    [Inject] private readonly BackendService _backendService;
    private Promise _completedPromise;

    /// <summary>
    /// Sword ids in the order the choices were made in the current episode; HandleSequenceCompleted
    /// sends them to StoryCreate once the last item ends.
    /// </summary>
    private List<uint> _swordChoices = new List<uint>();

    public IPromise Play(Common.Content.EpisodeVideo video)
    {
      _completedPromise = new Promise();
      // Cleared on every episode Play so that choices from an earlier episode are not sent with
      // this one.
      _swordChoices.Clear();

      _episodeStartedTrigger.Fire(video);
      // The head of the chain. It is null when the episode has no video or choice parts, so an
      // episode needs at least one such part.
      IVideoSequenceItem seq = CreateSequenceItem(video);
      seq.Start()
        .Catch(exception => {
          HandleVideoStopped(video);
        })
        .Done(args => {

          HandleSequenceCompleted(video, seq, args);
        });
      return _completedPromise;
    }

    public IPromise Play(Common.Content.VlogVideo video)
    {
      _completedPromise = new Promise();

      _vlogStartedTrigger.Fire(video);

      VideoSequenceItem seq = CreateVlog(video);
      seq.Start()
        .Catch(ex => {
          HandleVlogStopped(video);
        })
        .Done(args => {
          HandleVlogComplete(video);
        });

      return _completedPromise;
    }

    private void HandleVlogStopped(Common.Content.VlogVideo video)
    {
      _vlogStoppedTrigger.Fire(video);
    }

    private void HandleVlogComplete(Common.Content.VlogVideo video)
    {
      _backendService.CharacterVideoWatch(video.Id);
      _vlogViewedTrigger.Fire(video);
      _videoPlayer.Hide();
      _completedPromise.Resolve();
    }

    private void HandleVideoStopped(Common.Content.EpisodeVideo video)
    {
      _episodeStoppedTrigger.Fire(video);
    }

    /// <summary>
    /// Recursive. Plain video items complete with null args, and choice items complete with the
    /// chosen sword id. A choice sets its NextItem inside MakeChoice before it resolves, so
    /// NextItem here is already the chosen branch.
    /// </summary>
    private void HandleSequenceCompleted(Common.Content.EpisodeVideo video, IVideoSequenceItem item, [CanBeNull] VideoSequenceArgs videoArgs)
    {
      if (videoArgs != null) {
        _swordChoices.Add(videoArgs.SwordId);
      }

      if (item.HasNextItem) {
        item.NextItem.Start().Catch(exception => {
          HandleVideoStopped(video);
        }).Done(args => {
          HandleSequenceCompleted(video, item.NextItem, args);
        });
      } else {
        _backendService.StoryCreate(video.Id, _swordChoices.ToArray());
        _episodeViewedTrigger.Fire(video);
        _videoPlayer.Hide();
        _completedPromise.Resolve();
      }
    }

    public VideoSequenceItem CreateVlog(Common.Content.VlogVideo vo)
    {
      return new VideoSequenceItem(vo.VideoUrl, _videoPlayer);
    }

    public IVideoSequenceItem CreateSequenceItem(Common.Content.EpisodeVideo vo)
    {
      IVideoSequenceItem result = null;
      // Walks backwards so each new item can point at the part of the chain that is already built.
      // For parts [video A, choice C, video B], B is built first, then C with both branches
      // leading to B, then A→C. Parts of any other type are skipped.
      for (int i = vo.Parts.Count - 1; i >= 0; --i) {
        VideoVO.Part part = vo.Parts[i];
        if (part.type == VideoVO.VideoType.video) {
          result = CreateVideoSequence(part, result);
        }
        else if (part.type == VideoVO.VideoType.choice) {
          result = CreateChoice(part, result);
        }
      }

      return result;
    }

    private VideoSequenceItem CreateVideoSequence(string videoUrl, IVideoSequenceItem nextItem = null)
    {
      return new VideoSequenceItem(videoUrl, _videoPlayer, nextItem);
    }

    private VideoSequenceItem CreateVideoSequence(VideoVO.Part part, IVideoSequenceItem nextItem = null)
    {
      return CreateVideoSequence(part.videoUrl, nextItem);
    }

    /// <summary>
    /// Reads exactly choices[0] and choices[1]. Both branch clips continue into the same nextItem,
    /// and part.videoUrl is the looping clip that is shown while the player picks.
    /// </summary>
    private VideoSequenceChoice CreateChoice(VideoVO.Part part, IVideoSequenceItem nextItem = null)
    {
      VideoVO.Choice choiceA = part.choices[0];
      VideoVO.Choice choiceB = part.choices[1];

      VideoSequenceItem itemA = CreateVideoSequence(choiceA.videoUrl, nextItem);
      VideoSequenceItem itemB = CreateVideoSequence(choiceB.videoUrl, nextItem);

      return new VideoSequenceChoice(choiceA.sword_id, choiceB.sword_id, itemA, itemB, part.videoUrl, _videoPlayer);
    }
  }
}
