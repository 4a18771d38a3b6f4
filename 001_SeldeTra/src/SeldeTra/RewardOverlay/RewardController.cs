/*
 * Gathers rewards from backend signals into a queue of actions and plays them one by one in an
 * overlay scene that is loaded additively on demand. Reward signals are hooked up when the app
 * starts and removed on logout. Each handler queues an action that raises one of the public On*
 * events, and queuing also starts loading the overlay. StartShowingRewards and later
 * TriggerNextReward calls take the first action and run it once the scene has loaded. When the
 * queue is empty, the overlay promise resolves and the scene is unloaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using GalnoRex;
using GalnoRex.Content;
using static GalnoRex.EventsResponseVO.Event;
using GalnoRex.Signals;
using CalvaVan.Utils;
using Common.Signals;
using Common.User;
using RSG;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace Common.RewardOverlay {
	public class RewardController : IDisposable {
		private readonly SceneLoader _sceneLoader;
		private readonly BackendService _backendService;
		private readonly PlayerController _playerController;
		private readonly Player _player;
		private readonly AppSettings _appSettings;
		private readonly ProfileManager _profileManager;
		/// <summary>
		/// Profile entry listing the banked swords that have already been queued, so they are not
		/// queued again.
		/// </summary>
		private const string BankedSwordsShownProfileId = "bankedswordsshown.json";

		/// <summary>
		/// Pending from the first queued reward until CloseRewardOverlay resolves it;
		/// WaitUntilOverlayIsClosed hands it out.
		/// </summary>
		private Promise _rewardOverlayPromise = null;
		/// <summary>
		/// The overlay scene load; while it is pending it is reused, so concurrent requests share
		/// one load.
		/// </summary>
		private Promise _sceneLoadPromise = null;

		private LinkedList<RewardAction> _rewardStream = new LinkedList<RewardAction>();
		/// <summary>
		/// Node after which the next reward is inserted; null means insert at the front of the
		/// queue.
		/// </summary>
		private LinkedListNode<RewardAction> _rewardStreamCursor = null;

		/// <summary>
		/// Each event starts with an empty handler, so it can be raised without a null check.
		/// </summary>
		public event Action<CreditsData> OnCredits = (a) => { };
		public event Action<ContentItemUnlockData> OnContentItem = (a) => { };
		public event Action<SwordUnlockData> OnSwordUnlock = (a) => { };
		public event Action<RewardCollectionData> OnChest = (a) => { };
		public event Action<RewardCollectionUpgradeData> OnSpraypaint = (a) => { };
		public event Action<MeResponseVO.State.Sword> OnBankedSwordUnlock = (a) => { };

		private readonly CreditsEventSignal _creditsEventSignal;
		private readonly BigDailyRewardEventSignal _bigDailyRewardSignal;
		private readonly AppDidStartSignal _appDidStartSignal;
		private readonly LoggedOutSignal _loggedOutSignal;

		private readonly RewardCollectionSignal _rewardCollectionSignal;
		private readonly ContentItemUnlockEventSignal _contentItemUnlockEventSignal;
		private readonly RewardCollectionUpgradeSignal _rewardCollectionUpgradeSignal;
		private readonly SwordUnlockEventSignal _swordUnlockEventSignal;

		/// <summary>
		/// Number of active suppressions; while it is above zero, rewards are dropped instead of
		/// queued.
		/// </summary>
		private int _suppressQueueStack = 0;

		/// <summary>
		/// The idea is to use the RewardController as a single point for opening the RewardOverlay scene and start iterating over the queued rewards
		/// OpenRewardOverlay starts loading the overlay scene first time or uses an already loading promise when the scene was open
		/// QueueReward is a public method for adding a reward to the stream
		/// Some backendResponses return rewards, but they will just use the signals to add them, since al runtime created rewards come with a push notification, basically.
		/// This RewardController acts like a Mediator, connecting runtime rewards to the reward overlay, reducing the need for an extra push-notification call after this scene is loaded
		/// </summary>
		[Inject]
		public RewardController(SceneLoader sceneLoader, BackendService backendService, PlayerController playerController,
			Player player, AppSettings appSettings, ProfileManager profileManager,
			RewardCollectionSignal rewardCollectionSignal, RewardCollectionUpgradeSignal rewardCollectionUpgradeSignal,
			SwordUnlockEventSignal swordUnlockEventSignal, ContentItemUnlockEventSignal contentItemUnlockEventSignal,
			CreditsEventSignal creditsEventSignal,
			BigDailyRewardEventSignal bigDailyRewardSignal, AppDidStartSignal appDidStartSignal,
			LoggedOutSignal loggedOutSignal
		) {
			_sceneLoader = sceneLoader;
			_backendService = backendService;
			_playerController = playerController;
			_player = player;
			_appSettings = appSettings;
			_profileManager = profileManager;

			_rewardCollectionSignal = rewardCollectionSignal;
			_rewardCollectionUpgradeSignal = rewardCollectionUpgradeSignal;
			_swordUnlockEventSignal = swordUnlockEventSignal;
			_contentItemUnlockEventSignal = contentItemUnlockEventSignal;
			_creditsEventSignal = creditsEventSignal;
			_bigDailyRewardSignal = bigDailyRewardSignal;
			_appDidStartSignal = appDidStartSignal;
			_loggedOutSignal = loggedOutSignal;

			// Only the app-start and logout signals are hooked here; the reward signals are hooked
			// once the app starts.
			_appDidStartSignal.Event += StartListeningToRewardEvents;
			_loggedOutSignal.Event += StopListeningToRewardEvents;

			MoveStreamCursorToStart();
		}

		public void Dispose() {
			_appDidStartSignal.Event -= StartListeningToRewardEvents;
			_loggedOutSignal.Event -= StopListeningToRewardEvents;

			StopListeningToRewardEvents();
		}

		void StopListeningToRewardEvents() {
			_creditsEventSignal.Event -= HandleCreditsEvent;
			_swordUnlockEventSignal.Event -= HandleSwordUnlockEvent;
			_contentItemUnlockEventSignal.Event -= HandleContentItemUnlockEvent;
			_rewardCollectionSignal.Event -= HandleRewardCollectionEvent;
			_rewardCollectionUpgradeSignal.Event -= HandleRewardCollectionUpgradeEvent;
			_bigDailyRewardSignal.Event -= HandleBigDailyRewardEvent;
		}

		void StartListeningToRewardEvents() {
			_creditsEventSignal.Event += HandleCreditsEvent;
			_swordUnlockEventSignal.Event += HandleSwordUnlockEvent;
			_contentItemUnlockEventSignal.Event += HandleContentItemUnlockEvent;
			_rewardCollectionSignal.Event += HandleRewardCollectionEvent;
			_rewardCollectionUpgradeSignal.Event += HandleRewardCollectionUpgradeEvent;
			_bigDailyRewardSignal.Event += HandleBigDailyRewardEvent;

			// After subscribing, pending chests and unseen banked swords are queued as well, so
			// rewards earned before this point still appear.
			ShowPendingChests();
			ShowBankedSwords();
		}

		public void StartShowingRewards() {
			Debug.LogFormat("<color=#ff0>ShowFirstReward()</color>");
			EnsureRewardPromise();
			TriggerNextReward();
		}

		public bool TriggerNextReward() {
			// Returns true when an action was taken off the queue; that action runs only after the
			// overlay scene has loaded. With an empty queue the overlay closes and false is
			// returned.
			if (_rewardStream.Any()) {
				var rewardAction = _rewardStream.First();
				_rewardStream.RemoveFirst();
				OpenRewardOverlay()
					.Done(() => {
						rewardAction();
					});
				return true;
			}

			CloseRewardOverlay();
			return false;
		}

		[PublicAPI]
		public IPromise WaitUntilOverlayIsClosed() {
			// When no overlay is open, the caller gets an already resolved promise.
			return _rewardOverlayPromise ?? Promise.Resolved();
		}

		public void MoveStreamCursorToStart() {
			_rewardStreamCursor = null;
		}

		public void MoveStreamCursorToEnd() {
			_rewardStreamCursor = _rewardStream.Last;
		}

		public IPromise OpenChest(RewardCollectionData chestData) {
			return OpenChestImpl(chestData);
		}

		public IPromise UpgradeChest(RewardCollectionData chestData) {
			// Only levels 1 and 2 can be upgraded, and only when the player owns spray paint for
			// the next level; otherwise nothing is sent. A level-2 chest upgrades to 3.
			if ((chestData.level >= 3) || (chestData.level <= 0) ||
			    (_playerController.GetSprayPaints(chestData.level + 1) == 0)) {
				return Promise.Resolved();
			}
			int upgradeToLevel = Mathf.Clamp(chestData.level + 1, 1, 3);
			return OpenChestImpl(chestData, upgradeToLevel);
		}

		public IPromise UpgradeChestWithAd(RewardCollectionData chestData) {
			if ((chestData.level >= 3) || (chestData.level <= 0)) {
				return Promise.Resolved();
			}

			// Rewards signalled during the ad-reward backend call are dropped rather than queued;
			// the failure path ends the suppression, and the success path ends it before calling
			// UpgradeChest.
			SuppressRewardQueuing();
			return _backendService.GetRewardCollectionUpgradeFromAd(chestData.level + 1).Catch((Exception ex) => {
				ResumeRewardQueuing();
			}).Then((vo) => {
				ResumeRewardQueuing();
				return UpgradeChest(chestData);
			});
		}

		public IPromise GetDailyReward(DailyRewardVO.Slot slot, uint dailyRewardId) {
			// The backend result is discarded; callers only learn that the request completed.
			return _backendService.DailyRewardGet(dailyRewardId, slot.slotNumber).Then((vo) => Promise.Resolved());
		}

		private IPromise OpenChestImpl(RewardCollectionData chestData, int? upgradedLevel = null) {
			// The cursor is cleared before the backend call, so rewards signalled while the chest
			// opens go to the front of the queue. It is moved to the last node afterwards, so
			// later rewards are appended. Example: with [A, B] queued, chest rewards X and Y give
			// [X, Y, A, B], and a later Z gives [X, Y, A, B, Z].
			MoveStreamCursorToStart();
			return _backendService
				.RewardCollectionOpen(chestData.rewardCollectionId, chestData.level, upgradedLevel).Then((vo) => {
					MoveStreamCursorToEnd();
					return Promise.Resolved();
				});
		}

		/// <summary>
		/// Create a Promise if none exists
		/// </summary>
		private void EnsureRewardPromise() {
			_rewardOverlayPromise = _rewardOverlayPromise ?? new Promise();
		}

		private void ShowPendingChests() {
			if (!_playerController.GetPendingChests().Any()) {
				return;
			}

			// Each pending chest goes through the same handler as a signalled chest, so a chest
			// with amount 2 queues two actions.
			foreach (var chest in _playerController.GetPendingChests()) {
				var chestData = new RewardCollectionData() {
					rewardCollectionId = chest.id, amount = chest.amount, level = chest.level
				};

				HandleRewardCollectionEvent(chestData);
			}

			OpenRewardOverlay();
		}

		/// <summary>
		/// Swords the server banked for a command run outside the app, the sources BankedRewardView names.
		/// Each banking (sword, command and xp) is queued once: those queued are kept in the player's profile.
		/// </summary>
		private void ShowBankedSwords() {
			// Each banked sword is keyed by id, command and xp joined with spaces, so the same
			// sword banked again with a different xp counts as new.
			var shown = _profileManager.ReadFromProfile<List<string>>(BankedSwordsShownProfileId) ?? new List<string>();
			var banked = _player.PlayerState.swords.Where(s => (s.cmd == "episode-identify" || s.cmd == "sword-external-unlock")
				&& !shown.Contains(s.id + " " + s.cmd + " " + s.xp)).ToList();
			if (!banked.Any()) {
				return;
			}

			foreach (var sword in banked) {
				shown.Add(sword.id + " " + sword.cmd + " " + sword.xp);
				QueueRewardAction(() => {
					OnBankedSwordUnlock(sword);
				});
			}

			// The keys are saved as soon as the actions are queued, not when they are shown.
			_profileManager.WriteToProfile(shown, BankedSwordsShownProfileId);
			OpenRewardOverlay();
		}

		private void CloseRewardOverlay() {
			if (_rewardOverlayPromise == null) {
				return;
			}

			// The promise is resolved before the fields are cleared, so waiters continue; the next
			// queued reward then creates a new overlay promise and a new scene load.
			_rewardOverlayPromise.Resolve();
			MoveStreamCursorToStart();
			_sceneLoadPromise = null;
			_rewardOverlayPromise = null;

			SceneManager.UnloadScene(_appSettings.RewardScene);
		}

		/// <summary>
		/// Start loading the scene
		/// </summary>
		private IPromise OpenRewardOverlay() {
			EnsureRewardPromise();


			//If the scene is currently being loaded. then return the promise that is still in progress
			if (_sceneLoadPromise != null && _sceneLoadPromise.CurState == PromiseState.Pending) {
				return _sceneLoadPromise;
			}

			_sceneLoadPromise = new Promise();

			_sceneLoadPromise.Done();

			//If the overlay scene is already loaded, then resolve the scenePromise
			if (SceneManager.GetSceneByName(_appSettings.RewardScene).isLoaded) {
				_sceneLoadPromise.Resolve();
			} else {
				_sceneLoader.LoadScene(_appSettings.RewardScene, LoadSceneMode.Additive).Done(() => {
					_sceneLoadPromise.Resolve();
				});
			}

			return _sceneLoadPromise;
		}

		private void SuppressRewardQueuing() {
			_suppressQueueStack++;
		}

		private void ResumeRewardQueuing() {
			_suppressQueueStack--;
			// The count is kept at zero or above, so an extra resume cannot make it negative.
			_suppressQueueStack = Mathf.Max(0, _suppressQueueStack);
		}

#region event-handlers

		private void HandleCreditsEvent(CreditsData credits) {
			if (credits.amount <= 0) {
				return;
			}

			QueueRewardAction(() => {
				OnCredits(credits);
			});
		}

		private void HandleContentItemUnlockEvent(ContentItemUnlockData unlockData) {
			if (unlockData.amount <= 0) {
				return;
			}

			QueueRewardAction(() => {
				OnContentItem(unlockData);
			});
		}

		private void HandleSwordUnlockEvent(SwordUnlockData swordData) {
			if (swordData.amount <= 0) {
				return;
			}

			QueueRewardAction(() => {
				OnSwordUnlock(swordData);
			});
		}

		private void HandleRewardCollectionEvent(RewardCollectionData chestData) {
			// An amount of zero or less queues nothing; an amount of 3 queues three actions that
			// each raise OnChest with the same data.
			if (chestData.amount <= 0) {
				return;
			}

			for (int i = 0; i < chestData.amount; i++) {
				QueueRewardAction(() => {
					OnChest(chestData);
				});
			}
		}

		private void HandleRewardCollectionUpgradeEvent(RewardCollectionUpgradeData upgradeData) {
			if (upgradeData.amount <= 0) {
				return;
			}

			QueueRewardAction(() => {
				OnSpraypaint(upgradeData);
			});
		}

		private void HandleBigDailyRewardEvent(BigDailyRewardData dailyRewardData) {
			//this signal only exists to create a promise for UnlockDailyRewardSlotCommand to syncronize on
		}

#endregion

		private void QueueRewardAction(RewardAction rewardAction) {
			if (_suppressQueueStack > 0) {
				Debug.LogFormat("Suppressed: {0}", rewardAction);
				return;
			}

			// Inserts after the cursor while its node is still in the list, otherwise at the
			// front, and then moves the cursor to the new node so a burst keeps its arrival order.
			// If TriggerNextReward has removed the cursor's node, its List is null and the insert
			// falls back to the front.
			_rewardStreamCursor = _rewardStreamCursor != null && _rewardStreamCursor.List != null
				? _rewardStream.AddAfter(_rewardStreamCursor, rewardAction)
				: _rewardStream.AddFirst(rewardAction);

			// Every queued reward also makes sure the overlay is loaded or loading.
			OpenRewardOverlay().Done();
		}

		private delegate void RewardAction();
	}
}
