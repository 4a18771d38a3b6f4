/*
 * Runs the daily reward screen. Tapping a slime deals shuffled rewards from a window of the day's
 * reward slots onto the slot objects, the slimes jump away, and the chosen slot tweens to the
 * center. Pick-again costs a video ad; after a successful ad the slots return home, the slimes
 * come back and the reward views are destroyed. Claiming pops the chosen bubble, fires a signal,
 * grants the reward, waits for its overlay to close and then calls LaunchStartQuavaVio(false).
 * _step, _dailyReward, _selectedWobble and each wobble's RewardItemIndex carry state from picking
 * to claiming.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using GalnoRex;
using SeldeTra.RewardOverlay;
using CalvaVan.Common;
using CalvaVan.Common.Signals;
using CalvaVan.Common.User;
using CalvaVan.UI;
using CalvaVan.Utils;
using RSG;
using RSG.Promises;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CalvaVan.SeldeTra.DailyReward
{
	public class DailyRewardMainView : MonoBehaviour
	{
		[SerializeField] private SeldeTraSettings _appSettings;
		[SerializeField] private DailyRewardProgress _dailyRewardProgress;
		[SerializeField, Space(20)] private Wobble[] _wobbles;
		[SerializeField] private DailyRewardSlot[] _rewardSlots;
		[SerializeField] private Transform _rewardParent;
		[SerializeField] private CanvasGroup _rewardCanvasGroup;
		[SerializeField] private PageGroup _pageGroup;
		[SerializeField] private Page _choosePage;
		[SerializeField] private Page _claimPage;
		[SerializeField] private Button _claimButton;
		[SerializeField] private Button _pickAgainButton;
		[SerializeField] private GameObject _fingerTap;
		[SerializeField, Header("Sound")] private SoundGroup _startSound;
		private AppController _controller;
		private PlayerController _playerController;
		private RewardController _rewardController;
		private DailyRewardRepository _repository;
		private SoundManager _soundManager;
		[System.Obsolete] private List<Item> _items;
		[System.Obsolete] private List<GameObject> _rewardItems;
		private Wobble _selectedWobble;
		[SerializeField] private GameObject _bubblePrefab;
		private Animator _selectedBubble;
		private CalvaVan.Common.DailyReward _dailyReward;
		private int _step;
		private ImageDownloadSpinner _imageDownloadSpinner;
		private DailyRewardRewardFactory _rewardViewFactory;
		private IPromiseTimer _promiseTimer;
		private AdController _adController;
		private DailyRewardSelectedSignal.Trigger _dailyRewardTrigger;

		[Inject]
		private void Construct(AppController controller, IPromiseTimer promiseTimer,
			PlayerController playerController, RewardController rewardController,
			DailyRewardRewardFactory rewardViewFactory, DailyRewardRepository repository,
			AdController adController, SoundManager soundManager,
			DailyRewardSelectedSignal.Trigger dailyRewardTrigger)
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
			// The claim and pick-again buttons are wired at injection time and drive the collect
			// and reject paths.
			_claimButton.onClick.AddListener(CollectDailyReward);
			_pickAgainButton.onClick.AddListener(RejectDailyReward);
		}

		private void Start()
		{
			_dailyReward = _repository.GetDailyReward(_playerController.GetDailyRewardId());
			// Clamped to at least 1 because PickReward starts at slot index _step - 1, so a stored
			// step of 0 also starts at slot 0.
			_step = Mathf.Max(1, _playerController.GetDailyRewardStep());
			Debug.LogFormat("••• set step to: {0} ({1})", _step,_playerController.GetDailyRewardStep());
			if (_dailyReward != null)
			{
				SetSlimesInteractable(true);
			}
			_soundManager.PlaySfx(_startSound.GetClip(), 1f);
		}

		public void PickReward(Wobble selectedWobble)
		{
			DestroyRewards();

			// Takes one consecutive slot index per wobble, starting at _step - 1. For example,
			// step 3 with 3 wobbles gives 2, 3 and 4, which are shuffled so each slot gets one.
			// The reward list must hold at least _step - 1 + wobble count entries.
			var indexList = Enumerable.Range(_step - 1, _wobbles.Length).ToList();
			indexList.Shuffle();
			
			Debug.LogFormat("••• step: {0} {1}  [slot count: {2}]", _step, indexList.ToNiceString(), _dailyReward.Slots.Count);
			
			for (int i = 0; i < _wobbles.Length; i++)
			{
				//Get the random reward
				var j = indexList[i];
				var reward = _dailyReward.Slots[j].reward;
				var rewardGo = _rewardViewFactory.GetContentView(reward);
				rewardGo.transform.SetParent(_rewardSlots[i].transform, false);

				var bubble =
					Instantiate(_bubblePrefab, _rewardSlots[i].transform.position, _rewardSlots[i].transform.rotation) as
						GameObject;
				// Created at the slot's world pose and parented while keeping world position, so
				// the bubble sits over the slot.
				bubble.transform.SetParent(_rewardSlots[i].transform, true);
				if (_wobbles[i] == selectedWobble)
				{
					// Only the tapped wobble's bubble animator is kept, and that is the one
					// CollectDailyReward pops.
					_selectedBubble = bubble.GetComponent<Animator>();
				}

				// Records which reward slot this wobble was dealt; CollectDailyReward reads it
				// from the selected wobble to know what to grant.
				_wobbles[i].RewardItemIndex = j;
			}

			_selectedWobble = selectedWobble;
			SetSlimesInteractable(false);
					
			// Rewards appear only after the selected slime reports being at its target position.
			HideSlimes()
				.Then(ShowRewards)
				.Done();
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
			// Slot i pairs with wobble i: the chosen one's slot moves to the center and all others
			// slide out. The promise resolves once every slot tween completes.
			var promise = Promise.All(_rewardSlots.Select((s, i) =>
					_selectedWobble == _wobbles[i]
						? s.TweenToCenter()
						: s.TweenOut())
				);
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

			float time = 0;
			for (int i = 0; i < _wobbles.Length; i++)
			{
				time += .05f;
				var wobble = _wobbles[i];
				sequence.InsertCallback(time, () => wobble.TweenPosition());
			}
			sequence.Play();
			// Slimes are triggered 0.05 s apart, and completion is judged only by the last wobble
			// being back at its default position.
			return _promiseTimer.WaitUntil(d => _wobbles.Last().IsOnDefaultPos);
		}

		private IPromise HideSlimes()
		{
			var sequence = DOTween.Sequence();
			
			float time = 0;
			for (int i = 0; i < _wobbles.Length; i++)
			{
				time += .1f;
				// The selected slime fires at 0.1 × count seconds, no earlier than any other. With
				// 3 wobbles the others fire at 0.1, 0.2 and 0.3, and the selected one fires at
				// 0.3.
				var actualTime = _selectedWobble == _wobbles[i] ? .1f * _wobbles.Length : time;
				var wobble = _wobbles[i];
				sequence.InsertCallback(actualTime, () => wobble.TweenPosition());
			}
			sequence.Play();
			
			// TweenPosition only triggers the Jump animation, so this polls until the selected
			// wobble is within range of its target.
			return _promiseTimer.WaitUntil(d => _selectedWobble.IsOnTargetPos);
		}

		private void RejectDailyReward()
		{
			// Disabled before the ad so it cannot be tapped twice; nothing in this class enables
			// it again.
			_pickAgainButton.interactable = false;
			_adController.ShowVideoAd()
				.Done(
					succes =>
					{
						// A failed or skipped ad leaves the dealt rewards in place.
						if (succes)
							OnShownAd();
					});
		}

		private void OnShownAd()
		{
			Promise.All(HideRewards(), ShowSlimes()).Done(() =>
			{
				// Reward views are removed only after the slots are home and the slimes are back,
				// then picking is enabled again.
				DestroyRewards();
				SetSlimesInteractable(true);
			});
		}

		private void CollectDailyReward()
		{
			_fingerTap.SetActive(false);

			if (_selectedBubble != null)
			{
				_selectedBubble.SetTrigger("Pop");
			}
			
			_pageGroup.HideAll(null);

			var targetIndex = _selectedWobble.RewardItemIndex;

			var reward = _dailyReward.Slots[targetIndex];
			// The signal carries the reward type's name as a string.
			_dailyRewardTrigger.Fire(reward.reward.type.ToString());

			_rewardController.GetDailyReward(reward, _dailyReward.Id)
				.Then(() => _rewardController.WaitUntilOverlayIsClosed())
				.Done(() => _controller.LaunchStartQuavaVio(false));
		}
	}
}
