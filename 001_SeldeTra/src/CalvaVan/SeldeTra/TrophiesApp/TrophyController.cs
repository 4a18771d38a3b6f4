/*
 * Tracks trophy progress for the logged-in player and unlocks trophies through the backend.
 * Logging in rebuilds the running and completed sets from the repository and the player's unlocked
 * ids, clears the saved condition state, rechecks progress and then subscribes to the game
 * signals; logging out unsubscribes them. Player and content updates recheck every running trophy.
 * Explored locations, viewed characters and watched videos first record their id in the shared
 * TrophyCondition and then recheck only the trophy types they affect. A trophy counts as complete,
 * and TrophyCompleteSignal fires, only after the backend confirms the unlock.
 */
using System.Collections.Generic;
using System.Linq;
using GalnoRex;
using GalnoRex.Signals;
using CalvaVan.Common;
using CalvaVan.Common.Signals;
using CalvaVan.Common.User;
using Zenject;

namespace CalvaVan.SeldeTra.TrophiesApp
{
    public sealed class TrophyController : System.IDisposable, IInitializable
    {
        private readonly TrophyRepository _trophyRepository;
        private readonly PlayerUpdatedSignal _playerUpdatedSignal;
        private readonly ContentUpdatedSignal _contentUpdatedSignal;
        private readonly TrophyCondition _trophyCondition;
        private readonly PlayerController _playerController;
        private readonly BackendService _backendService;
        private readonly LoggedInSignal _loggedInSignal;
        private readonly LoggedOutSignal _loggedOutSignal;
        private readonly MapLocationExploredSignal _mapLocationExploredSignal;
        private readonly CharacterDetailsViewedSignal _characterViewedSignal;
        private readonly TrophyCompleteSignal.Trigger _trophyCompleteTrigger;
        private VlogVideoViewedSignal _vlogVideoViewedSignal;
        private EpisodeVideoViewedSignal _episodeVideoViewedSignal;
        /// <summary>
        /// Trophies whose unlock is confirmed; UnlockTrophy checks this set first, so a confirmed
        /// trophy is not sent to the backend again.
        /// </summary>
        private readonly HashSet<Trophy> _completedTrophies = new HashSet<Trophy>();
        /// <summary>
        /// Trophies still being checked; every progress update walks this set, and a trophy leaves
        /// it as soon as its unlock request is sent.
        /// </summary>
        private readonly HashSet<Trophy> _runningTrophies = new HashSet<Trophy>();

        [Inject]
        public TrophyController(TrophyRepository trophyRepository,
            PlayerUpdatedSignal playerUpdatedSignal,
            ContentUpdatedSignal contentUpdatedSignal,
            TrophyCompleteSignal.Trigger trophyCompleteTrigger,
            TrophyCondition trophyCondition,
            PlayerController playerController,
            BackendService backendService,
            LoggedInSignal loggedInSignal,
            LoggedOutSignal loggedOutSignal,
            MapLocationExploredSignal mapLocationExploredSignal,
            CharacterDetailsViewedSignal characterViewedSignal,
            VlogVideoViewedSignal vlogVideoViewedSignal,
            EpisodeVideoViewedSignal episodeVideoViewedSignal)
        {
            _trophyRepository = trophyRepository;
            _playerUpdatedSignal = playerUpdatedSignal;
            _contentUpdatedSignal = contentUpdatedSignal;
            _trophyCompleteTrigger = trophyCompleteTrigger;
            _trophyCondition = trophyCondition;
            _playerController = playerController;
            _backendService = backendService;
            _loggedInSignal = loggedInSignal;
            _loggedOutSignal = loggedOutSignal;
            _mapLocationExploredSignal = mapLocationExploredSignal;
            _characterViewedSignal = characterViewedSignal;
            _vlogVideoViewedSignal = vlogVideoViewedSignal;
            _episodeVideoViewedSignal = episodeVideoViewedSignal;
        }

        /// <summary>
        /// Only login and logout are watched for the controller's whole lifetime; the progress
        /// signals are attached per session in StartListeningToEvents.
        /// </summary>
        public void Initialize()
        {
            _loggedInSignal.Event += StartListeningToEvents;
            _loggedOutSignal.Event += StopListeningToEvents;
        }

        public void Dispose()
        {
            _loggedInSignal.Event -= StartListeningToEvents;
            _loggedOutSignal.Event -= StopListeningToEvents;
            // Also detaches the progress handlers, in case the controller is disposed while a
            // player is still logged in.
            StopListeningToEvents();
        }

        private void StopListeningToEvents()
        {
            _playerUpdatedSignal.Event -= UpdateTrophies;
            _contentUpdatedSignal.Event -= UpdateTrophies;
            _mapLocationExploredSignal.Event -= HandleMapLocationExplored;
            _characterViewedSignal.Event -= HandleCharacterViewed;
            _vlogVideoViewedSignal.Event -= HandleVlogViewed;
            _episodeVideoViewedSignal.Event -= HandleVideoViewed;
        }

        private void StartListeningToEvents()
        {
            // Lists and condition saves are reset before the first UpdateTrophies, so progress is
            // computed from the new session's data, and handlers are attached last so no signal
            // arrives before the sets are built.
            ResetList();
            _trophyCondition.ResetSaves();
            UpdateTrophies();

            _playerUpdatedSignal.Event += UpdateTrophies;
            _contentUpdatedSignal.Event += UpdateTrophies;
            _mapLocationExploredSignal.Event += HandleMapLocationExplored;
            _characterViewedSignal.Event += HandleCharacterViewed;
            _vlogVideoViewedSignal.Event += HandleVlogViewed;
            _episodeVideoViewedSignal.Event += HandleVideoViewed;
        }

        private void ResetList()
        {
            _runningTrophies.Clear();
            _completedTrophies.Clear();
            // SetTrophyLists only fills the sets when both are empty, which the two Clear calls
            // above ensure.
            SetTrophyLists();
        }

        private void HandleVideoViewed(EpisodeVideo episodeVideo)
        {
            _trophyCondition.SetVideo(episodeVideo.Id);
            // Where is lazy, so the filter runs while UpdateRunningTrophies enumerates the live
            // running set.
            UpdateRunningTrophies(_runningTrophies.Where(IsVideoTrophy));
        }

        private void HandleVlogViewed(VlogVideo vlogVideo)
        {
            _trophyCondition.SetVlog(vlogVideo.Id);
            UpdateRunningTrophies(_runningTrophies.Where(IsVlogTrophy));
        }

        private void HandleCharacterViewed(Character character)
        {
            _trophyCondition.SetCharacter(character.Id);
            UpdateRunningTrophies(_runningTrophies.Where(IsMeetCharacterTrophy));
        }

        private void HandleMapLocationExplored(MapLocation location)
        {
            _trophyCondition.SetLocation(location.Id);
            UpdateRunningTrophies(_runningTrophies.Where(IsMapTrophy));
        }
             
        private bool IsMeetCharacterTrophy(Trophy trophy)
        {
            return trophy.Condition == TrophyCondition.TrophyType.meet_characters || trophy.Condition == TrophyCondition.TrophyType.meet_specific_characters;
        }

        private bool IsMapTrophy(Trophy trophy)
        {
            return trophy.Condition == TrophyCondition.TrophyType.discover_map_locations || trophy.Condition == TrophyCondition.TrophyType.discover_specific_map_locations;
        }

        private bool IsVlogTrophy(Trophy trophy)
        {
            return trophy.Condition == TrophyCondition.TrophyType.watch_character_videos;
        }

        private bool IsVideoTrophy(Trophy trophy)
        {
            return trophy.Condition == TrophyCondition.TrophyType.watch_episodes;
        }

        /// <summary>
        /// Matches the signal's uint parameter; the id is ignored and all running trophies are
        /// rechecked.
        /// </summary>
        private void UpdateTrophies(uint id)
        {
            UpdateTrophies();
        }

        private void UpdateTrophies()
        {
            UpdateRunningTrophies(_runningTrophies);
        }

        /// <summary>
        /// For each trophy, progress at or above 1.0 unlocks it and anything lower is stored on it,
        /// e.g. 0.4 is saved with SetProgress(0.4) while 1.0 calls UnlockTrophy.
        /// </summary>
        private void UpdateRunningTrophies(IEnumerable<Trophy> trophies)
        {
            foreach (var trophy in trophies)
            {
                var progress = _trophyCondition.GetProgress(trophy);
                if (progress >= 1.0f)
                {
                    UnlockTrophy(trophy);
                    // UnlockTrophy removes the trophy from _runningTrophies while it is being
                    // enumerated, and continuing a HashSet enumerator after a change throws, so
                    // the loop stops here; trophies after it are checked on the next update.
                    return;
                }

                trophy.SetProgress(progress);
            }
        }

        private void SetTrophyLists()
        {
            // Filled from the repository only when both sets are empty.
            if (_runningTrophies.Count == 0 && _completedTrophies.Count == 0)
            {
                var trophies = _trophyRepository.GetAllTrophies();
                foreach (var trophy in trophies)
                {
                    // Already-unlocked trophies are pinned to full progress and never enter the
                    // running set.
                    if (_playerController.IsTrophyUnlocked(trophy.Id))
                    {
                        trophy.SetProgress(1.0f);
                        _completedTrophies.Add(trophy);
                    }
                    else
                    {
                        _runningTrophies.Add(trophy);
                    }
                }
            }
        }

        private void UnlockTrophy(Trophy trophy)
        {
            if (_completedTrophies.Contains(trophy))
            {
                return;
            }

            if (_runningTrophies.Contains(trophy))
            {
                // Removed before the request, so later updates skip it while the backend call is
                // pending; until the request resolves it is in neither set, and only a new login
                // rebuilds them.
                _runningTrophies.Remove(trophy);
            }

            // Only after the backend resolves is the trophy marked complete and the signal fired,
            // which TrophyMessageShower turns into a notification.
            _backendService.UnlockTrophy(trophy.Id).Done(delegate {
                _completedTrophies.Add(trophy);
                trophy.SetProgress(1.0f);
                _trophyCompleteTrigger.Fire(trophy);
            });
        }
    }
}
