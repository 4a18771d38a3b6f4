/*
 * Plays full-screen video through an AVPro MediaPlayer and reports progress through events and a
 * promise. Play and ShowChoice turn relative names into upload URLs from the backend config, show
 * the player and open the video. Play gives a non-looping video and a promise that resolves when
 * it finishes. ShowChoice loops and switches to the sword-choice page once playback starts. Hide
 * rejects a pending play promise, stops and closes the video, restores portrait orientation and
 * normal sleep, and deactivates the object. Since OnDisable also calls Hide, deactivating the
 * object by any path ends playback.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zenject;
using RSG;
using RenderHeads.Media.AVProVideo;
using CalvaVan.UI;
using CalvaVan.Common;
using Object = UnityEngine.Object;

public class VideoPlayer : MonoBehaviour
{
	[SerializeField] private PageGroup _pageGroup;
	[SerializeField] private Page _videoPage;
	[SerializeField] private Page _swordChoicePage;
	[SerializeField] private SwordChoiceView _swordChoiceView;
	[SerializeField] private MediaPlayer _mediaPlayer;
	[SerializeField] private DisplayUGUI _videoDisplay;

	/// <summary>
	/// The events start with empty delegates, so they can be invoked without checking for
	/// subscribers.
	/// </summary>
	public event Action VideoStartedPlaying = delegate { };
	public event Action VideoStoppedPlaying = delegate { };
	public event Action VideoStateChanged = delegate { };

	/// <summary>
	/// Only the most recent Play call's promise is kept; a new Play replaces the reference.
	/// </summary>
	private Promise _playPromise;
	private SoundManager _soundManager;
	private GalnoRex.BackendService _backendService;
	private IPromiseTimer _promiseTimer;

	[Inject]
	public void Construct(SoundManager soundManager, GalnoRex.BackendService backendService, IPromiseTimer promiseTimer)
	{
		_soundManager = soundManager;
		_backendService = backendService;
		_promiseTimer = promiseTimer;
	}

	private void OnEnable()
	{
		_mediaPlayer.Events.AddListener(HandleMediaPlayerEvents);
		// Tells the sound manager a video is active; OnDisable clears this again.
		_soundManager.VideoIsPlaying = true;
	}

	private void OnDisable()
	{
		_mediaPlayer.Events.RemoveListener(HandleMediaPlayerEvents);
		_soundManager.VideoIsPlaying = false;
		Hide();
	}

	private void Update()
	{
	}

	public bool IsPlaying()
	{
		// These queries return false while the MediaPlayer has no Control, rather than
		// dereferencing it.
		return _mediaPlayer.Control == null ? false : _mediaPlayer.Control.IsPlaying();
	}

	public bool CanPlay()
	{
		return _mediaPlayer.Control == null ? false : _mediaPlayer.Control.CanPlay();
	}

	public bool IsPaused()
	{
		return _mediaPlayer.Control == null ? false : _mediaPlayer.Control.IsPaused();
	}

	public bool IsBusy()
	{
		// True while buffering, when the player cannot play yet, or when it is neither playing nor
		// paused (for example after opening and before starting). VideoStateView shows its busy
		// overlay from this.
		return _mediaPlayer.Control == null
			? false
			: _mediaPlayer.Control.IsBuffering() || !_mediaPlayer.Control.CanPlay() ||
			  (!_mediaPlayer.Control.IsPlaying() && !_mediaPlayer.Control.IsPaused());
	}

	public IPromise Play(string fileOrUrl)
	{
		_playPromise = new Promise();

		// A rejection from Hide is routed to HandleVideoCancelled.
		_playPromise.Catch(ex => HandleVideoCancelled());
		_playPromise.Done();

		_backendService.GetBackendConfig().Done(cfg =>
		{
			// Absolute URLs are used as given. Anything else, such as "ep1.mp4", becomes
			// base_url_uploads + "video/ep1.mp4".
			var url = Uri.IsWellFormedUriString(fileOrUrl, UriKind.Absolute)
				? fileOrUrl
				: cfg.url.base_url_uploads + "video/" + fileOrUrl;

			Show();
			_pageGroup.SetCurrentPage(_videoPage);
			// Opening the file does not start it. HandleMediaPlayerEvents calls Play when
			// MetaDataReady arrives.
			_mediaPlayer.OpenVideoFromFile(MediaPlayer.FileLocation.AbsolutePathOrURL, url);
			_mediaPlayer.Control.SetLooping(false);
		});

		return _playPromise;
	}

	public void TogglePause()
	{
		// Does nothing until the media can play. Otherwise it switches between paused and playing,
		// and raises VideoStateChanged after each switch.
		if (!_mediaPlayer.Control.CanPlay())
			return;

		if (_mediaPlayer.Control.IsPaused())
		{
			_mediaPlayer.Control.Play();
			VideoStateChanged();
		}
		else
		{
			_mediaPlayer.Control.Pause();
			VideoStateChanged();
		}
	}

	public void ResumePlaying()
	{
		if (!_mediaPlayer.Control.CanPlay())
			return;

		if (!_mediaPlayer.Control.IsPlaying())
		{
			_mediaPlayer.Control.Play();
			VideoStateChanged();
		}
	}

	public void ShowChoice(VideoSequenceChoice choice)
	{
		_backendService.GetBackendConfig().Done(cfg =>
		{
			var url = Uri.IsWellFormedUriString(choice.VideoUrl, UriKind.Absolute)
				? choice.VideoUrl
				: cfg.url.base_url_uploads + "video/" + choice.VideoUrl;

			Show();
			_swordChoiceView.SetChoice(choice);

			// The choice page is shown only once the looping video is actually playing, so it
			// never opens over a blank display. The wait is set up before the video is opened.
			WaitUntilPlaying().Done(() =>
			{
				_pageGroup.SetCurrentPage(_swordChoicePage);
			});

			_mediaPlayer.OpenVideoFromFile(MediaPlayer.FileLocation.AbsolutePathOrURL, url);
			_mediaPlayer.Control.SetLooping(true);
		});
	}

	public void Show()
	{
		_soundManager.VideoIsPlaying = true;
		UnityEngine.Screen.sleepTimeout = SleepTimeout.NeverSleep;
		UnityEngine.Screen.orientation = ScreenOrientation.Landscape;

		// Screen settings are applied on every call, but the object is activated only if it is not
		// already active.
		if (gameObject.activeInHierarchy)
			return;

		gameObject.SetActive(true);
	}

	public void Hide()
	{
		// Rejecting while still pending makes a cancelled video settle Play's promise as a failure
		// instead of leaving it open forever.
		if (_playPromise != null && _playPromise.CurState == PromiseState.Pending)
		{
			_playPromise.Reject(new Exception("Cancelled video playback"));
		}

		_mediaPlayer.Control.Stop();
		_mediaPlayer.Control.Rewind();
		_mediaPlayer.Control.CloseVideo();
		UnityEngine.Screen.sleepTimeout = SleepTimeout.SystemSetting;
		UnityEngine.Screen.orientation = ScreenOrientation.Portrait;

		// Deactivating triggers OnDisable, which calls Hide again. By then the promise is no
		// longer pending, so that second call only repeats the stop, close and screen settings.
		gameObject.SetActive(false);
	}

	public void SkipCurrentVideo()
	{
		var time = _mediaPlayer.Control.GetCurrentTimeMs();
		var fullDuration = _mediaPlayer.Info.GetDurationMs();
		// Jumps 90% of the way through the remaining time. Example: at 10000 ms of a 60000 ms
		// video, newTime = 0.9 × 50000 = 45000, so it seeks to 55000 and 5000 ms remain.
		var newTime = 0.90f * (fullDuration - time);
		_mediaPlayer.Control.Seek(newTime + time);
	}

	private void HandleMediaPlayerEvents(MediaPlayer player, MediaPlayerEvent.EventType eventType,
		ErrorCode error)
	{
		// Any event that comes without an error raises VideoStateChanged, before the event type is
		// handled.
		if (error == ErrorCode.None)
		{
			VideoStateChanged();
		}

		switch (eventType)
		{
			case MediaPlayerEvent.EventType.ReadyToPlay:
				break;
			case MediaPlayerEvent.EventType.MetaDataReady:
				// Starts playback automatically once metadata is available, unless it is already
				// playing.
				if (!player.Control.IsPlaying())
				{
					player.gameObject.SetActive(true);
					player.Play();
				}

				break;
			case MediaPlayerEvent.EventType.Started:
				VideoStartedPlaying();
				break;
			case MediaPlayerEvent.EventType.Closing:
				VideoStoppedPlaying();
				break;
			case MediaPlayerEvent.EventType.FirstFrameReady:
				// The display is made visible only when the first frame is ready and cleared when
				// playback finishes, so no stale or empty frame is shown.
				_videoDisplay.color = Color.white;
				break;
			case MediaPlayerEvent.EventType.FinishedPlaying:
				_videoDisplay.color = Color.clear;
				HandleVideoFinishedPlaying(player);
				break;
			case MediaPlayerEvent.EventType.Error:
				break;
			default:
				// Event types with no case here are logged as errors.
				Debug.LogErrorFormat("[MediaPlayer] eventType '{0}' not found", eventType);
				break;
		}
	}

	private void HandleVideoFinishedPlaying(MediaPlayer player)
	{
		player.CloseVideo();

		// The promise is resolved only while it is still pending, so a playback already cancelled
		// by Hide stays rejected.
		if (_playPromise.CurState == PromiseState.Pending)
		{
			_playPromise.Resolve();
		}
	}

	private void HandleVideoCancelled()
	{
	}

	private IPromise WaitUntilPlaying()
	{
		// The promise timer checks this condition repeatedly and settles once the media can play
		// and is playing.
		var promise = _promiseTimer.WaitUntil(data =>
			_mediaPlayer.Control.CanPlay() && _mediaPlayer.Control.IsPlaying());

		promise.Done();

		return promise;
	}
}
