/*
 * Wraps an AVPro MediaPlayer in a promise-based player. Play fetches the backend config to resolve
 * relative paths, opens the clip and returns a promise. The FinishedPlaying event resolves that
 * promise, and Hide rejects it if it is still pending. ShowChoice opens a looping clip and
 * switches to the sword choice page once the clip is playing. Show and Hide switch the screen
 * sleep, orientation and active state, and OnDisable calls Hide, so deactivating the object
 * cancels playback. Media player events are passed on as VideoStateChanged, VideoStartedPlaying
 * and VideoStoppedPlaying.
 */
using System;
using DG.Tweening;
using JetBrains.Annotations;
using GalnoRex;
using FenveVia.Temple;
using CalvaVan.UI;
using RenderHeads.Media.AVProVideo;
using RSG;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Zenject;
using DisplayUGUI = RenderHeads.Media.AVProVideo.DisplayUGUI;

namespace SeldeTra.VideoPlayerApp {

  public class VideoPlayer : MonoBehaviour
  {
    /// <summary>
    /// Each event starts with an empty delegate, so it can be invoked without a null check.
    /// </summary>
    public event Action VideoStartedPlaying = () => { };
    public event Action VideoStoppedPlaying = () => { };
    public event Action VideoStateChanged = () => { };

    [SerializeField] private PageGroup _pageGroup;
    [SerializeField] private Page _videoPage;
    [SerializeField] private Page _swordChoicePage;
    [SerializeField] private SwordChoiceView _swordChoiceView;
    [SerializeField] private MediaPlayer _mediaPlayer;
    [SerializeField] private DisplayUGUI _videoDisplay;

    /// <summary>
    /// Holds only the promise of the latest Play call. HandleVideoFinishedPlaying resolves it, and
    /// Hide rejects it.
    /// </summary>
    private Promise _playPromise;
    private SoundManager _soundManager;
    private BackendService _backendService;

    private IPromiseTimer _promiseTimer;

    [Inject]
    public void Construct(SoundManager soundManager, BackendService backendService, IPromiseTimer promiseTimer)
    {
      _soundManager = soundManager;
      _backendService = backendService;
      _promiseTimer = promiseTimer;
    }

    private void OnEnable ()
    {
      _mediaPlayer.Events.AddListener(HandleMediaPlayerEvents);
      _soundManager.VideoIsPlaying = true;
    }

    private void OnDisable ()
    {
      _mediaPlayer.Events.RemoveListener(HandleMediaPlayerEvents);
      _soundManager.VideoIsPlaying = false;
      Hide();
    }

    public bool IsPlaying()
    {
      return _mediaPlayer.Control != null && _mediaPlayer.Control.IsPlaying();
    }

    public bool CanPlay()
    {
      return _mediaPlayer.Control != null && _mediaPlayer.Control.CanPlay();
    }

    public bool IsPaused()
    {
      return _mediaPlayer.Control != null && _mediaPlayer.Control.IsPaused();
    }

    /// <summary>
    /// True while the player is buffering, cannot play yet, or is neither playing nor paused. False
    /// when there is no Control.
    /// </summary>
    public bool IsBusy()
    {
      return _mediaPlayer.Control != null && (
        _mediaPlayer.Control.IsBuffering() ||
        !_mediaPlayer.Control.CanPlay() ||
        (!_mediaPlayer.Control.IsPlaying() && !_mediaPlayer.Control.IsPaused())
      );
    }

    public IPromise Play(string fileOrUrl)
    {
      _playPromise = new Promise();

      // A handler is attached so that the rejection from Hide is handled, and Done ends the chain.
      _playPromise.Catch(ex => {
        HandleVideoCancelled();
      }).Done();

      _backendService.GetBackendConfig().Done(cfg => {
        // An absolute URL is used as it is. A name such as "clip.mp4" becomes base_url_uploads +
        // "video/clip.mp4". ShowChoice uses base_url_video instead and adds no "video/" folder.
        string resolvedUri = Uri.IsWellFormedUriString(fileOrUrl, UriKind.Absolute) ? fileOrUrl : cfg.Urls.base_url_uploads + "video/" + fileOrUrl;

        Show();

        _pageGroup.SetCurrentPage(_videoPage);

        _mediaPlayer.OpenVideoFromFile(
          MediaPlayer.FileLocation.AbsolutePathOrURL,
          resolvedUri,
          true);

        // Looping is set after opening, because OpenVideoFromFile is what gives Control a fresh
        // clip. A single clip must end so that FinishedPlaying can resolve the promise.
        _mediaPlayer.Control.SetLooping(false);
      });

      return _playPromise;
    }

    public void TogglePause()
    {
      if (!_mediaPlayer.Control.CanPlay()) {
        return;
      }

      if (_mediaPlayer.Control.IsPaused()) {
        _mediaPlayer.Control.Play();
        VideoStateChanged();
      } else {
        _mediaPlayer.Control.Pause();
        VideoStateChanged();
      }
    }

    public void ResumePlaying()
    {
      if (!_mediaPlayer.Control.CanPlay()) {
        return;
      }

      if (!_mediaPlayer.Control.IsPlaying()) {
        _mediaPlayer.Control.Play();
        VideoStateChanged();
      }
    }

    public void ShowChoice(VideoSequenceChoice choice)
    {
      _backendService.GetBackendConfig().Done(cfg => {
        string resolvedUri = Uri.IsWellFormedUriString(choice.VideoUrl, UriKind.Absolute) ? choice.VideoUrl : cfg.Urls.base_url_video + choice.VideoUrl;

        Show();
      
        _swordChoiceView.SetChoice(choice);

        // Registered before the clip opens, so the choice page replaces the video page only once
        // the choice clip is actually playing.
        WaitUntilPlaying().Done(() => {
          _pageGroup.SetCurrentPage(_swordChoicePage);
        });
        _mediaPlayer.OpenVideoFromFile(
          MediaPlayer.FileLocation.AbsolutePathOrURL,
          resolvedUri,
          true);

        // The choice clip loops until MakeChoice resolves the sequence, so it never fires the
        // FinishedPlaying path that ends a Play.
        _mediaPlayer.Control.SetLooping(true);
      });

    }

    public void Show()
    {
        _soundManager.VideoIsPlaying = true;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Screen.orientation = ScreenOrientation.LandscapeLeft;
        if (gameObject.activeInHierarchy) {
          return;
        }
        gameObject.SetActive(true);
    }

    public void Hide()
    {
      // Only a pending promise is rejected, so a play that has already resolved stays resolved.
      if (_playPromise != null && _playPromise.CurState == PromiseState.Pending) {
        _playPromise.Reject(new Exception("Cancelled video playback"));
      }

      _mediaPlayer.Control.Stop();
      _mediaPlayer.Control.Rewind();
      _mediaPlayer.Control.CloseVideo();
      Screen.sleepTimeout = SleepTimeout.SystemSetting;
      Screen.orientation = ScreenOrientation.Portrait;
      gameObject.SetActive(false);
    }

    public void SkipCurrentVideo()
    {
      float timeMs = _mediaPlayer.Control.GetCurrentTimeMs();
      // Seeks to 90% of the remaining time so that the clip still ends on its own and
      // FinishedPlaying fires. With a duration of 10000 ms at 2000 ms, it seeks to 2000 + 0.9 ×
      // 8000 = 9200 ms.
      float timeTillEnd = 0.9f*(_mediaPlayer.Info.GetDurationMs() - timeMs);
      _mediaPlayer.Control.Seek(timeTillEnd + timeMs);
    }

    private void HandleMediaPlayerEvents(MediaPlayer player, MediaPlayerEvent.EventType eventType, ErrorCode error)
    {
      // Every event that carries no error also counts as a state change, which lets listeners poll
      // IsPlaying and the other state methods.
      if (error == ErrorCode.None) {
        VideoStateChanged();
      }

      switch (eventType) {
        case MediaPlayerEvent.EventType.MetaDataReady:
          break;
        // Starts playback as soon as a clip is ready, because nothing else calls Play on the
        // MediaPlayer.
        case MediaPlayerEvent.EventType.ReadyToPlay:
          if (player.Control.IsPlaying() == false) {
            player.gameObject.SetActive(true);
            player.Play();
          }
          break;
        case MediaPlayerEvent.EventType.Started:
          VideoStartedPlaying();
          break;
        case MediaPlayerEvent.EventType.FirstFrameReady:
          VideoStoppedPlaying();
          break;
        case MediaPlayerEvent.EventType.FinishedPlaying:
          // Renders the last frame and makes the display opaque before closing. The Closing event
          // makes the display clear again.
          player.Player.Render();
          _videoDisplay.color = Color.white;
          HandleVideoFinishedPlaying(player);
          break;
        case MediaPlayerEvent.EventType.Closing:
          _videoDisplay.color = Color.clear;
          break;
        case MediaPlayerEvent.EventType.Error:
          break;
        default:
          Debug.LogErrorFormat("[MediaPlayer] eventType '{0}' not found", eventType);
          break;
      }
    }

    /// <summary>
    /// Closes the clip and then resolves the play promise, but only if Hide has not already
    /// rejected it.
    /// </summary>
    private void HandleVideoFinishedPlaying(MediaPlayer player)
    {
      player.CloseVideo();
      if (_playPromise.CurState == PromiseState.Pending) {
        _playPromise.Resolve();
      }
    }

    private void HandleVideoCancelled()
    {
    }

    /// <summary>
    /// Polls through the promise timer until the player both can play and is playing.
    /// </summary>
    private IPromise WaitUntilPlaying()
    {
      IPromise promise = _promiseTimer.WaitUntil(data => {
        return _mediaPlayer.Control.CanPlay() && _mediaPlayer.Control.IsPlaying();
      });
      promise.Done();
      return promise;
    }
  }
}
