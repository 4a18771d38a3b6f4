/*
 * Runs the chest page. Show places the chest view, sets up the upgrade options for the chest's
 * level and returns a promise that Hide resolves. The player then opens the chest, upgrades it
 * after a video ad, or upgrades it with spray paint. Each choice disables input, chains the reward
 * controller call and the chest view animations, and ends in Hide. A failed ad is the exception:
 * it re-enables input and leaves the page waiting. Both upgrade paths also launch the slime
 * animations.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using RSG;
using static GalnoRex.EventsResponseVO.Event;
using SeldeTra.RewardsApp.RewardViews;
using Common.RewardOverlay;
using Common.User;
using DG.Tweening;

namespace SeldeTra.RewardsApp
{
	public class OpenChestPageView : MonoBehaviour
	{
		[SerializeField] private RectTransform _chestContainer;
		[SerializeField] private CanvasGroup _canvasGroup;
		[SerializeField] private RectTransform _upgradePanel;
		[SerializeField] private Button _openButton;
		[SerializeField] private Button _adButton;
		[SerializeField] private Button _spraypaintButton;
		[SerializeField] private RectTransform _spraypaintHolder;

		private Promise _openChestPromise;
		private RewardController _rewardController;
		private PlayerController _playerController;
		private RewardCollectionData _chest;
		private ChestRewardView _chestRewardView;
		private SpraypaintRewardView.EventFactory _spraypaintRewardViewFactory;
		private Vector2 _arrowPanelBasePos;

		/// <summary>
		/// Each entry animates one slime; all of them start together when an upgrade begins.
		/// </summary>
		[SerializeField] private UpgradeSlime[] _upgradeSlimes;

		/// <summary>
		/// A slime that jumps from its start position to an idle spot, waits, jumps to an end spot
		/// and hides, firing animator triggers at each takeoff and landing.
		/// </summary>
		[Serializable]
		public class UpgradeSlime
		{
			[SerializeField] private Animator _animator;
			[SerializeField] private float _jumpDuration;
			[SerializeField] private Ease _jumpEasing;
			[SerializeField] private float _jumpPower;
			[SerializeField] private int _jumps;
			[SerializeField] private float _startDelay;
			[SerializeField] private float _idleDuration;
			[SerializeField] private Vector3 _startPosition;
			[SerializeField] private Vector3 _idlePosition;
			[SerializeField] private Vector3 _endPosition;

			public void Start()
			{
				_animator.gameObject.SetActive(true);
				_animator.transform.localPosition = _startPosition;
				// Rewinds any tween whose id is this transform, such as a sequence from an earlier
				// start, before the new sequence is built under the same id.
				DOTween.Rewind(_animator.transform, true);

				var sequence = DOTween.Sequence();
				sequence.SetId(_animator.transform);
				// Total run time is startDelay + 2 × jumpDuration + idleDuration; with 0.2, 0.5
				// and 1 that is 2.2 seconds before the slime hides.
				sequence.AppendInterval(_startDelay);
				sequence.AppendCallback(Jump);
				sequence.Append(_animator.transform.DOLocalJump(_idlePosition, _jumpPower, _jumps, _jumpDuration).SetEase(_jumpEasing));
				sequence.AppendCallback(Land);
				sequence.AppendInterval(_idleDuration);
                sequence.AppendCallback(Jump);
				sequence.Append(_animator.transform.DOLocalJump(_endPosition, _jumpPower, _jumps, _jumpDuration).SetEase(_jumpEasing));
				sequence.AppendCallback(Land);
				sequence.AppendCallback(Hide);
			}

			private void Land()
			{
				_animator.SetTrigger("Land");
			}

			private void Jump()
			{
				_animator.SetTrigger("JumpInPlace");
			}

			private void Hide()
			{
				_animator.gameObject.SetActive(false);
			}
		}

		private AdController _adController;

		[Inject]
		private void Construct(RewardController rewardController, PlayerController playerController, SpraypaintRewardView.EventFactory spraypaintFactory, AdController adController)
		{
			_rewardController = rewardController;
			_playerController = playerController;
			_adController = adController;
			_spraypaintRewardViewFactory = spraypaintFactory;
		}

		public IPromise Show(GameObject reward, RewardCollectionData chest)
		{
			SetInteractable(true);
			_chest = chest;

			// Listeners are added on every Show and removed in Hide, which each path ends with.
			_openButton.onClick.AddListener(OpenChest);
			_adButton.onClick.AddListener(UpgradeChestWithAd);
			_spraypaintButton.onClick.AddListener(UpgradeChestWithSpraypaint);

            // The container holds only the current chest; the new reward view is reparented while
            // keeping its local layout.
            _chestContainer.DestroyAllChildren();
			reward.transform.SetParent(_chestContainer, false);
			SetChestLevel(chest.level);
			_chestRewardView = reward.GetComponent<ChestRewardView>();
			_chestRewardView.Attract();
			_openChestPromise = new Promise();
			return _openChestPromise;
		}

		public void HideUpgradePanel()
		{
			// Any level of 3 or more hides both the upgrade panel and the spraypaint button, and
			// 999 is well past that limit.
			this.SetChestLevel(999);
		}

		private void SetInteractable(bool interactable)
		{
			_canvasGroup.interactable = interactable;
		}


		private void SetChestLevel(int chestLevel)
		{
			_upgradePanel.gameObject.SetActive(chestLevel < 3);

			// Spray paint is counted for the next level. A level-1 chest asks for level-2 paint;
			// with 2 available, the button shows and a level-2, amount-2 spraypaint view is placed
			// in the holder.
			var availableSpraypaint = _playerController.GetSprayPaints(chestLevel + 1);
			var showSpraypaintButton = chestLevel < 3 && availableSpraypaint > 0;
			_spraypaintButton.gameObject.SetActive(showSpraypaintButton);

			if (showSpraypaintButton)
			{
				_spraypaintHolder.DestroyAllChildren();
				var spraypaintView = _spraypaintRewardViewFactory.Create(new RewardCollectionUpgradeData() { level = chestLevel + 1, amount = availableSpraypaint });
				spraypaintView.transform.SetParent(_spraypaintHolder, false);
			}
		}

		private void Hide()
		{
			_openButton.onClick.RemoveListener(OpenChest);
			_adButton.onClick.RemoveListener(UpgradeChestWithAd);
			_spraypaintButton.onClick.RemoveListener(UpgradeChestWithSpraypaint);

			// Resolving lets the caller of Show continue, which in RewardMainView moves on to the
			// next reward.
			_openChestPromise.Resolve();
		}


		private void OpenChest()
		{
			SetInteractable(false);
			// The chest opening animation finishes before the controller records the opened chest,
			// and only then does the page close.
			_chestRewardView
				.OpenChest()
				.Then(() => _rewardController.OpenChest(_chest))
				.Done(Hide);
		}

		private void UpgradeChestWithAd()
		{
			SetInteractable(false);
			_adController.ShowVideoAd(AdController.AdType.Default).Done((succes) =>
			{
				if (succes)
				{
					SetInteractable(false);

					UnleashUpgradeSlimes();
					this._canvasGroup.interactable = false;

					// The upgrade runs in this order: the controller call, then the view's upgrade
					// animation, then the opening animation, then Hide.
					this._rewardController.UpgradeChestWithAd(this._chest)
							.Then(() => this._chestRewardView.UpgradeChest(this._chest))
							.Then(() => this._chestRewardView.OpenChest()).Done(Hide);
				}
				else
				{
					// A failed ad returns input to the player without calling Hide, so the promise
					// stays pending and the listeners stay attached.
					SetInteractable(true);
				}
			});
		}

		private void UpgradeChestWithSpraypaint()
		{
			SetInteractable(false);
			UnleashUpgradeSlimes();

			this._canvasGroup.interactable = false;

			this._rewardController.UpgradeChest(this._chest)
				.Then(() => this._chestRewardView.UpgradeChest(this._chest))
				.Then(() => this._chestRewardView.OpenChest()).Done(Hide);
		}

		private void UnleashUpgradeSlimes()
		{
			foreach (var s in _upgradeSlimes)
			{
				s.Start();
			}
		}
	}
}
