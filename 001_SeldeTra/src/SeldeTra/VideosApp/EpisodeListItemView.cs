/*
 * A scroller cell for one injected episode. UpdateState fills in the title, description,
 * thumbnail, reward icons and lock state. It runs on Start, on every enable and whenever the
 * player updated signal fires. PlayEpisode starts the video only when the player has unlocked the
 * episode, and ToggleDescription expands or collapses the text by tweening its preferred height.
 */
using System;
using DG.Tweening;
using EnhancedUI.EnhancedScroller;
using GalnoRex.Content;
using SeldeTra.VideoPlayerApp;
using FenveVia.Temple.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Common.Content;
using Common.Download;
using Common.User;

namespace SeldeTra.VideosApp {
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

    [Inject] private EpisodeReward.Factory _episodeRewardFactory;
    [Inject] private VideoController _videoController;
    [Inject] private EpisodeVideo _episodeVideo;
    [Inject] private PlayerController _playerController;
    [Inject] private ImageDownloadSpinner _imageDownloader;
    [Inject] private PlayerUpdatedSignal _playerUpdatedSignal;

    /// <summary>
    /// Also used as the duration of the open tween.
    /// </summary>
    private readonly float _closeDuration = 0.6f;
    private readonly float _defaultTextHeight = 100f;
    private readonly float _bottomPadding = 30f;
    /// <summary>
    /// These sizes must stay equal to the cell sizes in EpisodesListView.GetCellViewSize, or the
    /// cell and the scroller slot will differ.
    /// </summary>
    private float _lockedSize = 350.0f;
    private float _unlockedSize = 500.0f;

    private void Start()
    {
      UpdateState();
      _playerUpdatedSignal.Event += UpdateState;
    }

    private void OnEnable()
    {
      _textElement.preferredHeight = _defaultTextHeight;
      // Resets to the collapsed state, because a recycled cell may have been left with its
      // description open.
      _descriptionButtonIcon.FlipHorizontal = false;
      UpdateState();
    }

    private void OnDisable()
    {
      // Frees the downloaded thumbnail while the cell is hidden. UpdateState in OnEnable downloads
      // it again.
      UnityEngine.Object.Destroy(_thumbnail.texture);
      _thumbnail.texture = null;
    }

    private void OnDestroy()
    {
      _playerUpdatedSignal.Event -= UpdateState;
    }

    public void ToggleDescription()
    {
      // A locked episode has no description toggle, so clicks are ignored.
      if (_lockedIcon.gameObject.activeSelf) {
        return;
      }

      _descriptionButtonIcon.FlipHorizontal = !_descriptionButtonIcon.FlipHorizontal;

      if (_descriptionButtonIcon.FlipHorizontal) {
        OpenDescription();
      } else {
        CloseDescription();
      }
    }

    public void PlayEpisode()
    {
      bool isLocked = !_playerController.IsItemUnlocked(_episodeVideo);
      if (isLocked) {
        return;
      }
      _videoController.Play(_episodeVideo).Done();
    }


    private void LockVideo(bool locked = true)
    {
      _contentElement.preferredHeight = locked ? _lockedSize : _unlockedSize;
      _lockedIcon.gameObject.SetActive(locked);
      _descriptionButtonIcon.gameObject.SetActive(!locked);
      _progressBar.SetActive(!locked);
    }

    private void CloseDescription()
    {
      // The -1 width leaves the preferred width unset, and only the height is animated.
      _textElement.DOPreferredSize(new Vector2(-1, _defaultTextHeight), _closeDuration)
      .SetEase(Ease.OutBack).SetId(this);
    }

    private void OpenDescription()
    {
      // The default height plus the text's full height plus padding. For example, 100 + 240 + 30 =
      // 370.
      float targetPosition = _defaultTextHeight + _descriptionText.preferredHeight + _bottomPadding;
      _textElement.DOPreferredSize(new Vector2(-1, targetPosition), _closeDuration)
      .SetEase(Ease.OutBack).SetId(this);
    }

    private void SetRewards()
    {
      // Removes the old icons first, so repeated UpdateState calls do not stack duplicates.
      _progressBar.transform.DestroyAllChildren();
      foreach (VideoVO.RewardCombination rewardCombination in _episodeVideo.RewardCombinations) {
        EpisodeReward reward = _episodeRewardFactory.Create(_episodeVideo.Id, rewardCombination);
        reward.transform.SetParent(_progressBar.transform, false);
      }
    }

    private void UpdateState()
    {
      // Stops here until an episode has been injected.
      if (_episodeVideo == null) {
        return;
      }
      _titleText.text = _episodeVideo.Title;
      _descriptionText.text = _episodeVideo.Description;
      _imageDownloader.DownloadTo(_episodeVideo.ThumbnailUrl, _thumbnail);
      SetRewards();

      bool isLocked = !_playerController.IsItemUnlocked(_episodeVideo);
      LockVideo(isLocked);
    }

    public class Factory : Factory<EpisodeVideo, EpisodeListItemView> { }
  }
}
