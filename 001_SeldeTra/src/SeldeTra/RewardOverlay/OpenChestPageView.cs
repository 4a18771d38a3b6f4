/*
 * Shows one chest reward with three ways forward: open it as it is, upgrade it after a video ad,
 * or upgrade it by spending spray paint. Show parents the given reward object, wires the three
 * buttons and returns a promise. Each button path locks the page, then runs the RewardController
 * backend call and the chest animations in a fixed order. Hide then unwires the buttons and
 * resolves that promise. On the upgrade paths the nested UpgradeSlime plays a timed jump
 * animation.
 */
using System;
using System.Linq;
using DG.Tweening;
using GalnoRex.EventsResponseVO.Event;
using CalvaVan.Common.User;
using RSG;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace SeldeTra.RewardOverlay {
	public class OpenChestPageView : MonoBehaviour {

		[SerializeField] private RectTransform _chestContainer;
		[SerializeField] private CanvasGroup _canvasGroup;

		[SerializeField] private RectTransform _upgradePanel;
		[SerializeField] private Button _openButton;
		[SerializeField] private Button _adButton;
		[SerializeField] private Button _spraypaintButton;
		[SerializeField] private RectTransform _spraypaintHolder;

		/// <summary>
		/// Created anew by each Show and resolved only by Hide, so the caller of Show waits on it
		/// until the chest has been opened.
		/// </summary>
		private Promise _openChestPromise;

		private RewardController _rewardController;
		private PlayerController _playerController;
		private RewardCollectionData _chest;

		private ChestRewardView _chestRewardView;

		private SpraypaintRewardView.EventFactory _spraypaintRewardViewFactory;
		private Vector2 _arrowPanelBasePos;
		private AdController _adController;

		[Inject]
		void Construct(RewardController rewardController, PlayerController playerController,
			SpraypaintRewardView.EventFactory spraypaintFactory, AdController adController) {
			_rewardController = rewardController;
			_playerController = playerController;
			_adController = adController;

			_spraypaintRewardViewFactory = spraypaintFactory;
		}

		/// <summary>
		/// The listeners added here are removed only in Hide, so each Show should be followed by a
		/// Hide before the next Show; otherwise one click would run its handler once per extra
		/// Show.
		/// </summary>
		public IPromise Show(GameObject reward, RewardCollectionData chest) {
			SetInteractable(true);
			_chest = chest;

			_openButton.onClick.AddListener(OpenChest);
			_adButton.onClick.AddListener(UpgradeChestWithAd);
			_spraypaintButton.onClick.AddListener(UpgradeChestWithSpraypaint);

			_chestContainer.DestroyAllChildren();
			reward.transform.SetParent(_chestContainer, false);

			SetChestLevel(_chest.level);

			_chestRewardView = reward.GetComponent<ChestRewardView>();

			_chestRewardView.Attract();

			_openChestPromise = new Promise();

			return _openChestPromise;
		}

		[SerializeField] private UpgradeSlime[] _upgradeSlimes;

		[Serializable]
		public class UpgradeSlime {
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

			/// <summary>
			/// Puts the slime back at its start position and rewinds tweens tied to its transform
			/// before building a new sequence that uses the same transform as its id.
			/// </summary>
			public void Start() {
				_animator.gameObject.SetActive(true);

				_animator.transform.localPosition = _startPosition;
				_animator.transform.DORewind(true);

				var id = _animator.transform;
				// Timeline: wait the start delay, jump to the idle position, land, idle, jump to
				// the end position, land, hide. With a 0.2 s delay, 0.5 s jumps and 1 s idle, the
				// slime vanishes after 0.2 + 0.5 + 1 + 0.5 = 2.2 s.
				DOTween.Sequence()
					.SetId(id)
					.AppendInterval(_startDelay)
					.AppendCallback(Jump)
					.Append(_animator.transform.DOLocalJump(_idlePosition, _jumpPower, _jumps, _jumpDuration).SetEase(_jumpEasing))
					.AppendCallback(Land)
					.AppendInterval(_idleDuration)
					.AppendCallback(Jump)
					.Append(_animator.transform.DOLocalJump(_endPosition, _jumpPower, _jumps, _jumpDuration).SetEase(_jumpEasing))
					.AppendCallback(Land)
					.AppendCallback(Hide);
			}

			void Land() {
				_animator.SetTrigger("Land");
			}

			void Jump() {
				_animator.SetTrigger("JumpInPlace");
			}

			void Hide() {
				_animator.gameObject.SetActive(false);
			}
		}

		void SetInteractable(bool interactable) {
			_canvasGroup.interactable = interactable;
		}

		void SetChestLevel(int chestLevel) {
			// Upgrades stop at level 3: a level-2 chest still shows the upgrade panel, a level-3
			// chest does not.
			_upgradePanel.gameObject.SetActive(chestLevel < 3);

			// The spray paint needed is the one for the next level, so a level-1 chest looks up
			// level-2 spray paints; the button shows only when at least one is owned.
			var available = _playerController.GetSprayPaints(chestLevel + 1);
			var isUpgradable = (chestLevel < 3) && (available > 0);
			_spraypaintButton.gameObject.SetActive(isUpgradable);

			if (isUpgradable) {
				_spraypaintHolder.DestroyAllChildren();
				var spraypainter = _spraypaintRewardViewFactory.Create(new RewardCollectionUpgradeData() {
					level = chestLevel + 1,
					amount = available
				});
				spraypainter.transform.SetParent(_spraypaintHolder, false);
			}
		}

		void Hide() {
			_openButton.onClick.RemoveListener(OpenChest);
			_adButton.onClick.RemoveListener(UpgradeChestWithAd);
			_spraypaintButton.onClick.RemoveListener(UpgradeChestWithSpraypaint);

			_openChestPromise.Resolve();
		}

		void OpenChest() {
			SetInteractable(false);

			// The open animation runs first; the backend open call starts only after it completes,
			// and Hide follows the backend call.
			_chestRewardView.OpenChest()
				.Then(() => _rewardController.OpenChest(_chest))
				.Done(Hide);
		}

		void UpgradeChestWithAd() {
			// Both upgrade buttons are locked while the ad plays; if the ad reports no success,
			// the ad button is enabled again so it can be retried.
			_adButton.interactable = false;
			_spraypaintButton.interactable = false;

			_adController.ShowVideoAd()
				.Done((succes) => {
					if (succes) {
						SetInteractable(false);
						UnleashUpgradeSlimes();
						_canvasGroup.interactable = false;
						// Backend upgrade first, then the upgrade animation with the same chest
						// data, then the open animation; the page promise resolves only after all
						// three.
						_rewardController.UpgradeChestWithAd(_chest)
							.Then(() => _chestRewardView.UpgradeChest(_chest))
							.Then(() => _chestRewardView.OpenChest())
							.Done(() => {
								Hide();
							});
					} else {
						_adButton.interactable = true;
					}
				});
		}

		void UpgradeChestWithSpraypaint() {
			SetInteractable(false);
			UnleashUpgradeSlimes();
			_canvasGroup.interactable = false;
			_rewardController.UpgradeChest(_chest)
				.Then(() => _chestRewardView.UpgradeChest(_chest))
				.Then(() => _chestRewardView.OpenChest())
				.Done(() => {
					Hide();
				});
		}

		void UnleashUpgradeSlimes() {
			// All slimes start at once; their own start delays stagger them.
			foreach (var upgradeSlime in _upgradeSlimes) {
				upgradeSlime.Start();
			}
		}

		public void HideUpgradePanel() {
			// 999 is above the level-3 limit, so the upgrade panel and spray paint button stay
			// hidden for this chest.
			SetChestLevel(999); // never continue upgrading chest
		}
	}
}
