/*
 * Decides when trophies are unlocked and keeps their displayed progress current while a player is
 * logged in. On login it splits the repository's trophies into completed and running sets, reloads
 * the saved progress in TrophyCondition, and evaluates every running trophy. It then listens to
 * player and content updates and to location, character, vlog and episode events; each event is
 * first recorded in TrophyCondition, then only the matching running trophies are re-evaluated. A
 * trophy that reaches full progress is unlocked through the backend, and on success it is moved to
 * completed and announced through the trophy-complete trigger.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Common.Content;
using Common.Repositories;
using Common.Signals;
using Common.User;

using GalnoRex;
using GalnoRex.Content;
using GalnoRex.Signals;

using Zenject;
using TrophyType = GalnoRex.Content.ContentItem.TrophyType;

namespace SeldeTra.TrophiesApp
{
    public sealed class TrophyController : IDisposable, IInitializable
    {
        private readonly TrophyRepository _trophyRepository;
        private readonly PlayerUpdatedSignal _playerUpdatedSignal;
        private readonly ContentUpdatedSignal _contentUpdatedSignal;
        private readonly TrophyCompleteSignal.Trigger _trophyCompleteTrigger;
        private readonly TrophyCondition _trophyCondition;
        private readonly PlayerController _playerController;
        private readonly BackendService _backendService;

        private readonly LoggedInSignal _loggedInSignal;
        private readonly LoggedOutSignal _loggedOutSignal;
        private readonly MapLocationExploredSignal _mapLocationExploredSignal;
        private readonly CharacterDetailsViewedSignal _characterViewedSignal;
        private readonly VlogVideoViewedSignal _vlogVideoViewedSignal;
        private readonly EpisodeVideoViewedSignal _episodeVideoViewedSignal;

        /// <summary>
        /// Together with _runningTrophies, this partitions the repository's trophies: completed
        /// ones are unlocked for the player or confirmed by the backend, and running ones are still
        /// being evaluated.
        /// </summary>
        private readonly HashSet<Trophy> _completedTrophies = new HashSet<Trophy>();
        private readonly HashSet<Trophy> _runningTrophies = new HashSet<Trophy>();

        [Inject]
        public TrophyController(TrophyRepository trophyRepository, PlayerUpdatedSignal playerUpdatedSignal, ContentUpdatedSignal contentUpdatedSignal, TrophyCompleteSignal.Trigger trophyCompleteTrigger,
            TrophyCondition trophyCondition, PlayerController playerController, BackendService backendService, LoggedInSignal loggedInSignal, LoggedOutSignal loggedOutSignal,
            MapLocationExploredSignal mapLocationExploredSignal, CharacterDetailsViewedSignal characterViewedSignal,
            VlogVideoViewedSignal vlogVideoViewedSignal, EpisodeVideoViewedSignal episodeVideoViewedSignal)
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

        public void Initialize()
        {
            // Gameplay subscriptions exist only between login and logout, and these two handlers
            // switch them on and off.
            _loggedInSignal.Event += StartListeningToEvents;
            _loggedOutSignal.Event += StopListeningToEvents;
        }

        public void Dispose()
        {
            _loggedInSignal.Event -= StartListeningToEvents;
            _loggedOutSignal.Event -= StopListeningToEvents;
            // Also removes the gameplay handlers in case disposal happens while a player is still
            // logged in.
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
            // Order matters: the lists are rebuilt for the new player and the saves reloaded
            // before the first evaluation, because save-based conditions read the save object.
            ResetList();
            _trophyCondition.ResetSaves();
            UpdateTrophies();

            // Subscribed only after the initial pass, so no event is evaluated against stale lists
            // or an unloaded save.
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

            SetTrophyLists();
        }

        private void HandleVideoViewed(EpisodeVideo episodeVideo)
        {
            _trophyCondition.SetVideo(episodeVideo.Id);
            // Only trophies whose condition reads the set just updated are re-evaluated; the other
            // three handlers follow the same pattern.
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
            return trophy.Condition == TrophyType.meet_characters || trophy.Condition == TrophyType.meet_specific_characters;
        }

        private bool IsMapTrophy(Trophy trophy)
        {
            return trophy.Condition == TrophyType.discover_map_locations || trophy.Condition == TrophyType.discover_specific_map_locations;
        }

        private bool IsVlogTrophy(Trophy trophy)
        {
            return trophy.Condition == TrophyType.watch_character_videos;
        }

        private bool IsVideoTrophy(Trophy trophy)
        {
            return trophy.Condition == TrophyType.watch_episodes;
        }

        /// <summary>
        /// Overload with an id parameter so it can be attached to signals that pass an id; the id
        /// is ignored and every running trophy is re-evaluated.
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
        /// Returning right after an unlock is required: UnlockTrophy removes the trophy from
        /// _runningTrophies, which this loop is enumerating directly or through a Where, and the
        /// enumerator would throw on the next step. Trophies after it keep their old progress until
        /// the next update.
        /// </summary>
        private void UpdateRunningTrophies(IEnumerable<Trophy> trophies)
        {
            foreach (var trophy in trophies)
            {
                var progress = _trophyCondition.GetProgress(trophy);
                
                if (progress >= 1f)
                {
                    UnlockTrophy(trophy);
                    return;
                }
                else
                {
                    trophy.SetProgress(progress);
                }
            }
        }

        private void SetTrophyLists()
        {
            // ResetList clears both sets first, so in practice this rebuild runs on every login.
            if (_runningTrophies.Count == 0 && _completedTrophies.Count == 0)
            {
                var trophies = _trophyRepository.GetAllTrophies();
                foreach (var trophy in trophies)
                {
                    if (_playerController.IsTrophyUnlocked(trophy.Id))
                    {
                        // Trophies the player already holds are shown as full without being
                        // evaluated again.
                        trophy.SetProgress(1f);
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
            // Guards against unlocking twice, and removes the trophy from the running set before
            // the backend call so later passes skip it.
            if (_completedTrophies.Contains(trophy)) { return; }
            if (_runningTrophies.Contains(trophy)) { _runningTrophies.Remove(trophy); }

            // Until the backend call succeeds, the trophy is in neither set. It is marked
            // completed and the signal is fired only in the success callback.
            _backendService.UnlockTrophy(trophy.Id)
                .Done(vo =>
                {
                    _completedTrophies.Add(trophy);
                    trophy.SetProgress(1f);
                    _trophyCompleteTrigger.Fire(trophy);
                });
        }
    }
}
