/*
 * Runs the daily reward pick: wobbles fall in, the player taps one, every slot is filled with a
 * reward view, and the slot matching the chosen wobble moves to the center to be claimed. Start
 * may play an ad before Show loads the player's reward and step. PickReward then fills the slots,
 * hides the wobbles and reveals the rewards through chained promises. The pick-again button plays
 * another ad and, if it succeeds, reverses the animation so the player can choose again. The claim
 * button fires the selection signal, grants the reward and relaunches the start screen.
 */
using Common.RewardOverlay;
using Localization;
using GalnoRex;
using GalnoRex.Content;
using SeldeTra.RewardsApp.RewardViews;
using CalvaVan.UI;
using RSG;
using RSG.Promises;
using System;
using System.Linq;
using Common.Repositories;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace SeldeTra.DailyRewardApp
{
	public class DailyRewardMainView : MonoBehaviour
	{
		[SerializeField]
		private SeldeTraSettings _appSettings;
        [SerializeField]
        private DailyRewardProgress _dailyRewardProgress;

        [SerializeField, Space(20)]
		private Wobble[] _wobbles;

		[SerializeField]
		private DailyRewardSlot[] _rewardSlots;

		[SerializeField]
		private Transform _rewardParent;

		[SerializeField]
		private CanvasGroup _rewardCanvasGroup;

		[SerializeField]
		private PageGroup _pageGroup;

		[SerializeField]
		private Page _choosePage;

		[SerializeField]
		private Page _claimPage;

		[SerializeField]
		private Button _claimButton;

		[SerializeField]
		private Button _pickAgainButton;

		[SerializeField]
		private GameObject _fingerTap;

        [SerializeField, Header("Sound")]
        private SoundGroup _startSound;

        private AppController _controller;
        private Common.User.PlayerController _playerController;
        private Common.RewardOverlay.RewardController _rewardController;
        private DailyRewardRepository _repository;
        private SoundManager _soundManager;

        /// <summary>
        /// PickReward sets this, and HideSlimes, ShowRewards and CollectDailyReward read it, so
        /// those only make sense after a pick.
        /// </summary>
        private Wobble _selectedWobble;

        [SerializeField]
		private GameObject _bubblePrefab;
		private Animator _selectedBubble;

		private Common.Content.DailyReward _dailyReward;
		/// <summary>
		/// The player's current streak step, at least 1; it offsets which reward slots can be
		/// drawn.
		/// </summary>
		private int _step;

		private Common.Download.ImageDownloadSpinner _imageDownloadSpinner;
		private DailyRewardRewardFactory _rewardViewFactory;
		private IPromiseTimer _promiseTimer;
		private AdController _adController;


		private DailyRewardSelectedSignal.Trigger _dailyRewardTrigger;
        private SwordRepository _swordRepository;


		[Inject]
		private void Construct(AppController controller, IPromiseTimer promiseTimer, Common.User.PlayerController playerController, Common.RewardOverlay.RewardController rewardController, DailyRewardRewardFactory rewardViewFactory,
			DailyRewardRepository repository, AdController adController, SoundManager soundManager, DailyRewardSelectedSignal.Trigger dailyRewardTrigger, SwordRepository swordRepository)
		{
			_controller = controller;
			_promiseTimer = promiseTimer;
			_playerController = playerController;
			_rewardController = rewardController;
			_rewardViewFactory = rewardViewFactory;
			_repository = repository;
		    _adController = adController;
		    _soundManager = soundManager;
		    _dailyRewardTrigger = dailyRewardTrigger;
            _swordRepository = swordRepository;

            // Listeners are added at injection time, so both buttons respond as soon as Construct
            // has run.
            _claimButton.onClick.AddListener(CollectDailyReward);
		    _pickAgainButton.onClick.AddListener(RejectDailyReward);
		}

        private void Start()
        {
            // Only show the ad if it's a sponsorevent
            if (_swordRepository.GetActiveSponsorshipSwords().Any())
            {
                // Show runs once the ad promise completes, whatever result it passes in.
                _adController.ShowVideoAd(AdController.AdType.LoadingSword).Done(s => Show());
            }
            else
            {
                Show();
            }
        }

        private void Show()
        {
            _dailyReward = _repository.GetDailyReward(_playerController.GetDailyRewardId());
            // The clamp keeps a step of 0 from making the slot range in PickReward start at -1.
            _step = Mathf.Max(1, _playerController.GetDailyRewardStep());

            // Without a reward the wobbles stay non-interactive, so nothing can be picked.
            if (_dailyReward != null)
            {
                SetSlimesInteractable(true);
            }

            _soundManager.PlaySfx(_startSound.GetClip());
        }

		public void PickReward(Wobble selectedWobble)
		{
			DestroyRewards();

			// Takes one consecutive slot index per wobble, starting at step - 1, then reorders
			// them with Shuffle. With three wobbles and step 3 the candidates are 2, 3 and 4. The
			// reward's Slots must hold at least step - 1 plus the wobble count entries, or the
			// lookup below goes out of range.
			var rewards = Enumerable.Range(_step - 1, _wobbles.Length).ToList();
			rewards.Shuffle();

			for (int i = 0; i < _wobbles.Length; i++)
			{
				var index = rewards[i];
				var rewardVo = _dailyReward.Slots[index].reward;

				var contentView = _rewardViewFactory.GetContentView(rewardVo);

				contentView.transform.SetParent(_rewardSlots[i].transform, false);
				var bubble = Instantiate(_bubblePrefab, _rewardSlots[i].transform.position, _rewardSlots[i].transform.rotation);
				bubble.transform.SetParent(_rewardSlots[i].transform, true);

				// Only the chosen wobble's bubble animator is kept, for the pop when claiming.
				if (_wobbles[i] == selectedWobble)
					_selectedBubble = bubble.GetComponent<Animator>();

				// Each wobble remembers which reward slot it revealed, so the claim can find that
				// reward again.
				_wobbles[i].RewardItemIndex = index;
			}

			// Must be set before HideSlimes, which waits for this wobble to reach its target.
			_selectedWobble = selectedWobble;

			SetSlimesInteractable(false);

			HideSlimes().Then(() => ShowRewards()).Done();
		}

		private void SetSlimesInteractable(bool interactable)
		{
			foreach (var wobble in _wobbles)
			{
				wobble.Interactable = interactable;
			}
			_rewardCanvasGroup.interactable = interactable;
		}
		
		private IPromise ShowRewards()
		{
			_pageGroup.SetCurrentPage(_claimPage);
			// All slots animate at once: the one paired by index with the chosen wobble moves to
			// the center and all others fly out; the promise resolves when every slot has
			// finished.
			var promise = Promise.All(_rewardSlots.Select((s, i) => _selectedWobble == _wobbles[i] ? s.TweenToCenter() : s.TweenOut()));
			promise.Done();

			return promise;
		}

		private IPromise HideRewards()
		{
			_pageGroup.SetCurrentPage(_choosePage);
			var promise = Promise.All(_rewardSlots.Select(s => s.TweenToSlot()));
			promise.Done();

			return promise;
		}

		private void DestroyRewards()
		{
			_rewardSlots.Each(s => s.transform.DestroyAllChildren());
		}

		private IPromise ShowSlimes()
		{
			var sequence = DOTween.Sequence();
			var delay = 0f;
			for (int i = 0; i < _wobbles.Length; i++)
			{
				delay += 0.05f;
				var wobble = _wobbles[i];
				sequence.InsertCallback(delay, () => wobble.TweenPosition());
			}
			sequence.Play();

			// Completion is judged by the last wobble only, because it gets the longest delay.
			return _promiseTimer.WaitUntil(d => _wobbles[_wobbles.Length - 1].IsOnDefaultPos);
		}

		private IPromise HideSlimes()
		{
			var sequence = DOTween.Sequence();
			var delay = 0f;
			for (int i = 0; i < _wobbles.Length; i++)
			{
				delay += 0.1f;

				// Unselected wobbles start 0.1 s apart in order, while the chosen one waits 0.1
				// times the wobble count. With three wobbles and the second chosen, the starts are
				// 0.1, 0.3 and 0.3 s, so the chosen one never starts before the others.
				var showDelay = _selectedWobble == _wobbles[i] ? 0.1f * _wobbles.Length : delay;

				var wobble = _wobbles[i];
				sequence.InsertCallback(showDelay, () => wobble.TweenPosition());
			}
			sequence.Play();

			return _promiseTimer.WaitUntil(d => _selectedWobble.IsOnTargetPos);
		}

		private void RejectDailyReward()
		{
			// The button is disabled before the ad plays; an ad that reports failure changes
			// nothing else.
			_pickAgainButton.interactable = false;
			_adController.ShowVideoAd(AdController.AdType.Default).Done(
				succes =>
				{
					if (succes)
						OnShownAd();
				}
				);
		}

		private void OnShownAd()
		{
			// Rewards are destroyed and wobbles re-enabled only after the slots are back in place
			// and the last wobble has landed.
			Promise.All(HideRewards(), ShowSlimes()).Done(() =>
			{
				DestroyRewards();
				SetSlimesInteractable(true);
			});
		}

		private void CollectDailyReward()
		{
			_fingerTap.SetActive(false);
			// Disabling the claim button straight away blocks further taps while the grant runs.
			_claimButton.interactable = false;

			if (_selectedBubble != null)
				_selectedBubble.SetTrigger("Pop");

			_pageGroup.HideAll();

			// Finds the chosen reward by the slot index that PickReward stored, not by wobble
			// order.
			var rewardItem = _dailyReward.Slots[_selectedWobble.RewardItemIndex];
			_dailyRewardTrigger.Fire(rewardItem.reward.type.ToString());
			// The start screen relaunches only after the grant resolves and its overlay has
			// closed, with useDailyReward passed as false.
			_rewardController.GetDailyReward(rewardItem, _dailyReward.Id)
				.Then(() => _rewardController.WaitUntilOverlayIsClosed())
				.Done(() => _controller.LaunchStartQuavaVio(useDailyReward: false));
		}
	}
}
