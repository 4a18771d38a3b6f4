/*
 * Play and pause buttons for a video player. Button listeners and the state-change handler are
 * attached on enable and detached on disable. The play button's visibility is recomputed on
 * enable, on app focus or pause changes, and whenever the player reports a state change.
 */
using UnityEngine;
using SeldeTra.VideoPlayerApp;
using UnityEngine.UI;

public class VideoControlsView : MonoBehaviour
{
	[SerializeField] private VideoPlayer _videoPlayer;
	[SerializeField] private Button _pauseButton;
	[SerializeField] private Button _playButton;

	private void OnEnable()
	{
		_pauseButton.onClick.AddListener(HandlePausePressed);
		_playButton.onClick.AddListener(HandlePlayPressed);
		_videoPlayer.VideoStateChanged += HandleVideoStateChanged;
		UpdateState();
	}

	private void OnDisable()
	{
		_pauseButton.onClick.RemoveListener(HandlePausePressed);
		_playButton.onClick.RemoveListener(HandlePlayPressed);
		_videoPlayer.VideoStateChanged -= HandleVideoStateChanged;
	}

	private void OnApplicationFocus(bool hasFocus)
	{
		UpdateState();
	}

	private void OnApplicationPause(bool isPaused)
	{
		UpdateState();
	}

	private void HandlePausePressed()
	{
		_videoPlayer.TogglePause();
	}

	private void HandlePlayPressed()
	{
		_videoPlayer.ResumePlaying();
	}

	private void HandleVideoStateChanged()
	{
		UpdateState();
	}

	private void UpdateState()
	{
		// The play button is shown only when the video is paused and playable; this view never
		// hides the pause button.
		_playButton.gameObject.SetActive(_videoPlayer.IsPaused() && _videoPlayer.CanPlay());
	}
}
