/*
 * Shows one episode row in a scrolling list: title, description, downloaded thumbnail, one reward
 * icon per reward combination, and a locked or unlocked layout. UpdateState rebuilds all of that
 * from the injected EpisodeVideo. It runs at construction, on every enable, and on every
 * PlayerUpdatedSignal, so the row follows the player's unlock state. Because cells are recycled,
 * enabling a row collapses its description and disabling it destroys the thumbnail texture.
 * Tapping expands the description with a tween, and playing goes through the episode and hides the
 * VideoPlayer when that finishes.
 */
using DG.Tweening;
using EnhancedUI.EnhancedScroller;
using GalnoRex.Content;
using CalvaVan.Common;
using CalvaVan.Common.Signals;
using CalvaVan.Common.User;
using CalvaVan.UI;
using CalvaVan.Utils;
using FenveVia.Temple.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CalvaVan.SeldeTra.VideosApp
{
	public class EpisodeListItemView : EnhancedScrollerCellView
	{
		[SerializeField] private LayoutElement _contentElement;
		[SerializeField] private LayoutElement _textElement;
		[SerializeField] private TMP_Text _titleText;
		[SerializeField] private TMP_Text _descriptionText;
		[SerializeField] private UIFlipEffect _descriptionButtonIcon;
		[SerializeField] private RawImage _thumbnail;
		[SerializeField] private Image _lockedIcon;
		[SerializeField] private GameObject _progressBar;

		private EpisodeVideo _episodeVideo;
		private EpisodeReward.Factory _episodeRewardFactory;
		private VideoPlayer _videoPlayer;
		private PlayerController _playerController;
		private ImageDownloadSpinner _imageDownloader;
		private PlayerUpdatedSignal _playerUpdatedSignal;
		private ContentUpdatedSignal _contentUpdatedSignal;

		public class Factory : Factory<EpisodeVideo, EpisodeListItemView>
		{
		}

		/// <summary>
		/// The open and close tweens both use this duration, in seconds.
		/// </summary>
		private readonly float _closeDuration = 0.6f;
		/// <summary>
		/// Collapsed description height; the expanded height is built on top of it.
		/// </summary>
		private readonly float _defaultTextHeight = 100f;
		private readonly float _bottomPadding = 30f;
		/// <summary>
		/// Row heights for locked and unlocked episodes. EpisodesListView.GetCellViewSize
		/// hard-codes the same 350 and 500, so the two must be changed together.
		/// </summary>
		private float _lockedSize = 350f;
		private float _unlockedSize = 500f;

		/// <summary>
		/// Zenject passes the EpisodeVideo given to Factory.Create in as the first argument.
		/// UpdateState runs here at once, so the row is filled before it is first shown.
		/// </summary>
		[Inject]
		private void Construct(EpisodeVideo episodeVideo, VideoPlayer videoPlayer, ImageDownloadSpinner imageDownloader,
			PlayerController playerController, EpisodeReward.Factory episodeRewardFactory, PlayerUpdatedSignal playerUpdatedSignal)
		{
			_episodeVideo = episodeVideo;
			_videoPlayer = videoPlayer;
			_playerController = playerController;
			_episodeRewardFactory = episodeRewardFactory;
			_imageDownloader = imageDownloader;
			UpdateState();
			_playerUpdatedSignal = playerUpdatedSignal;
		}

		private void Start()
		{
			// Subscribed in Start and removed in OnDestroy, so a row that is recycled rather than
			// destroyed stays subscribed.
			_playerUpdatedSignal.Event += UpdateState;
		}

		private void OnEnable()
		{
			// Resets the description to collapsed and the arrow to unflipped, so a recycled row
			// never keeps the previous episode's open state.
			_textElement.preferredHeight = _defaultTextHeight;
			_descriptionButtonIcon.FlipHorizontal = false;
			UpdateState();
		}

		private void OnDisable()
		{
			// Destroys the texture the downloader put into the RawImage and clears the reference,
			// so each row holds at most one downloaded texture while it is active.
			Destroy(_thumbnail.texture);
			_thumbnail.texture = null;
		}

		private void OnDestroy()
		{
			_playerUpdatedSignal.Event -= UpdateState;
		}

		/// <summary>
		/// The icon's flip flag doubles as the open/closed state. Locked rows ignore the tap, and
		/// their description button is hidden by LockVideo anyway.
		/// </summary>
		public void ToggleDescription()
		{
			if (_lockedIcon.gameObject.activeSelf)
				return;

			_descriptionButtonIcon.FlipHorizontal = !_descriptionButtonIcon.FlipHorizontal;

			if (_descriptionButtonIcon.FlipHorizontal)
			{
				OpenDescription();
			}
			else
			{
				CloseDescription();
			}
		}

		public void PlayEpisode()
		{
			// Playback is refused for any episode the player has not unlocked.
			var playerIsNotLoggedIn = !_playerController.IsItemUnlocked(_episodeVideo);

			if (playerIsNotLoggedIn)
				return;

			_episodeVideo
				.Play()
				.Done(() => _videoPlayer.Hide());
		}

		private void LockVideo(bool locked = true)
		{
			// Sets the content height, hides the lock icon when unlocked, and shows the
			// description button and reward bar only when unlocked.
			_contentElement.preferredHeight = locked ? _lockedSize : _unlockedSize;
			_lockedIcon.gameObject.SetActive(locked);
			_descriptionButtonIcon.gameObject.SetActive(!locked);
			_progressBar.SetActive(!locked);
		}

		private void CloseDescription()
		{
			_textElement
				.DOPreferredSize(new Vector2(-1f, _defaultTextHeight), _closeDuration)
				.SetEase(Ease.OutBack)
				.SetId(this);
		}

		private void OpenDescription()
		{
			// For example, a description whose preferred height is 220 opens to 100 + 220 + 30 =
			// 350.
			var textHeight = _defaultTextHeight + _descriptionText.preferredHeight + _bottomPadding;

			_textElement
				.DOPreferredSize(new Vector2(-1f, textHeight), _closeDuration)
				.SetEase(Ease.OutBack)
				.SetId(this);
		}

		private void SetRewards()
		{
			// Clears the old reward icons first, because UpdateState runs repeatedly and would
			// otherwise stack duplicates.
			_progressBar.transform.DestroyAllChildren();

			foreach (var combination in _episodeVideo.RewardCombinations)
			{
				var reward = _episodeRewardFactory.Create(_episodeVideo.Id, combination);
				reward.transform.SetParent(_progressBar.transform, false);
			}
		}

		private void UpdateState()
		{
			// Guards against a row that was built without an episode.
			if (_episodeVideo == null)
			{
				return;
			}
			
			_titleText.text = _episodeVideo.Title;
			_descriptionText.text = _episodeVideo.Description;
			_imageDownloader.DownloadTo(_episodeVideo.ThumbnailUrl, _thumbnail);
			SetRewards();
			var playerIsNotLoggedIn = !_playerController.IsItemUnlocked(_episodeVideo);
			LockVideo(playerIsNotLoggedIn);
		}
	}
}
