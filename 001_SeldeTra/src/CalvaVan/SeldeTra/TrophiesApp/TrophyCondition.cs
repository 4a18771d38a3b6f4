/*
 * Measures how far the player has got towards each trophy and keeps the trophy-only history it
 * needs. Progress depends on the trophy's condition kind. The count comes either from the player
 * controller, the owned swords and the repository, or from saved sets of visited locations, met
 * characters and seen vlogs and videos. That count is divided by the trophy's target and clamped
 * to 0–1. ResetSaves loads the save and must run before any Set method or save-based condition.
 * Each Set method then writes the whole save back to the profile immediately.
 */
using System.Collections.Generic;
using System.Linq;
using Common.User;
using CalvaVan.Common;
using CalvaVan.Common.User;
using CalvaVan.SeldeTra.SwordCollectionApp;
using UnityEngine;
using Zenject;

namespace CalvaVan.SeldeTra.TrophiesApp
{
    public sealed class TrophyCondition
    {
        /// <summary>
        /// Condition kinds handled by the switch in GetConditionProgress.
        /// </summary>
        public enum TrophyType
        {
            collect_swords,
            collect_all_swords_with_tag,
            collect_swords_with_level,
            collect_specific_swords,
            meet_characters,
            meet_specific_characters,
            discover_map_locations,
            discover_specific_map_locations,
            complete_time_games,
            complete_jobs,
            watch_character_videos,
            watch_episodes,
            collect_daily_rewards,
            upgrade_reward_collections
        }

        /// <summary>
        /// Profile key under which the TrophySave is read and written.
        /// </summary>
        private const string _saveIdentifier = "trophySaves.json";

        private readonly PlayerController _playerController;
        private readonly SwordRepository _swordRepository;
        private readonly SwordAppController _swordAppController;
        private readonly ProfileManager _profileManager;

        private TrophySave _save;

        [Inject]
        public TrophyCondition(PlayerController playerController, SwordRepository swordRepository, SwordAppController swordAppController, ProfileManager profileManager)
        {
            _playerController = playerController;
            _swordRepository = swordRepository;
            _swordAppController = swordAppController;
            _profileManager = profileManager;
        }

        public void ResetSaves()
        {
            // Falls back to an empty TrophySave when the profile returns null, so the four sets
            // exist after this call.
            _save = _profileManager.ReadFromProfile<TrophySave>(_saveIdentifier) ?? new TrophySave();
        }

        public void SetLocation(uint id)
        {
            // The HashSet ignores an id that is already present, so visiting the same location
            // twice counts once, although the profile is still written.
            _save.VisitedLocations.Add(id);
            Save();
        }

        public void SetCharacter(uint id)
        {
            _save.CharactersMet.Add(id);
            Save();
        }

        public void SetVlog(uint id)
        {
            _save.VlogsSeen.Add(id);
            Save();
        }

        public void SetVideo(uint id)
        {
            _save.VideosSeen.Add(id);
            Save();
        }

        public float GetProgress(Trophy trophy)
        {
            return GetConditionProgress(trophy);
        }

        /// <summary>
        /// Finds a count for the trophy's condition, divides it by the trophy's target and clamps
        /// the result to 0–1. Because progress is a float, the division is not integer division: 3
        /// owned swords against a Count of 5 give 0.6, and 7 give 1.4, which clamps to 1. With a
        /// target of zero, any positive count divides to infinity and clamps to 1.
        /// </summary>
        public float GetConditionProgress(Trophy trophy)
        {
            float progress = 0;

            switch (trophy.Condition)
            {
                case TrophyType.collect_swords:
                    progress = _swordAppController.GetOwnedSwords().Count();

                    return Mathf.Clamp01(progress / trophy.Count);

                case TrophyType.collect_all_swords_with_tag:
                    // A sword qualifies if it shares at least one tag with the trophy. The target
                    // is the number of such swords, not trophy.Count.
                    IEnumerable<Sword> swordsWithTagx =
                        _swordRepository.GetAllSwords().Where(s => s.Tags.Intersect(trophy.Tags).Any());

                    // This is a deferred LINQ query, so it is enumerated here and again for the
                    // divisor.
                    progress = swordsWithTagx.Count(sword => _playerController.IsItemUnlocked(sword));

                    return Mathf.Clamp01(progress / swordsWithTagx.Count());

                case TrophyType.collect_swords_with_level:
                    // Counts only owned swords whose level is at least trophy.Level. For example,
                    // levels 1, 3 and 4 against Level 3 give 2.
                    progress = _swordAppController.GetOwnedSwords().Count(s => _playerController.GetLevelOfSword(s.Id) >= trophy.Level);

                    return Mathf.Clamp01(progress / trophy.Count);

                case TrophyType.collect_specific_swords:
                    // Each listed id is looked up in the repository and checked for being
                    // unlocked; the target is the length of the list.
                    progress = trophy.Swords.Count(s => _playerController.IsItemUnlocked(_swordRepository.GetSwordById(s)));

                    return Mathf.Clamp01(progress / trophy.Swords.Count);

                case TrophyType.meet_characters:
                    progress = _save.CharactersMet.Count;

                    return Mathf.Clamp01(progress / trophy.Count);

                case TrophyType.meet_specific_characters:
                    // Counts the trophy's characters that are already in the met set.
                    progress = trophy.Characters.Count(id => _save.CharactersMet.Contains(id));

                    return Mathf.Clamp01(progress / trophy.Characters.Count);

                case TrophyType.discover_map_locations:
                    progress = _save.VisitedLocations.Count;

                    return Mathf.Clamp01(progress / trophy.Count);

                case TrophyType.discover_specific_map_locations:
                    // Counts only visited locations that appear in the trophy's list, so other
                    // locations add nothing.
                    progress = _save.VisitedLocations.Count(id => trophy.MapLocations.Contains(id));

                    return Mathf.Clamp01(progress / trophy.MapLocations.Count);

                case TrophyType.complete_time_games:
                    progress = _playerController.GetCompletedTimeGames().Count();

                    return Mathf.Clamp01(progress / trophy.Count);

                case TrophyType.complete_jobs:
                    progress = _playerController.GetCompletedJobs().Count();

                    return Mathf.Clamp01(progress / trophy.Count);

                case TrophyType.watch_character_videos:
                    progress = _save.VlogsSeen.Count;

                    return Mathf.Clamp01(progress / trophy.Count);

                case TrophyType.watch_episodes:
                    progress = _save.VideosSeen.Count;

                    return Mathf.Clamp01(progress / trophy.Count);

                case TrophyType.collect_daily_rewards:
                    progress = _playerController.GetDailyRewardCount();

                    return Mathf.Clamp01(progress / trophy.Count);

                case TrophyType.upgrade_reward_collections:
                    // This kind has no progress measure and reports 0.
                    return 0;

                default:
                    // Unknown kinds are logged and fall through to 0 progress.
                    Debug.LogFormat("TrophyCondition {0} not found", trophy.Condition);
                    break;
            }

            return 0;
        }

        private void Save()
        {
            _profileManager.WriteToProfile(_save, _saveIdentifier);
        }
    }

    /// <summary>
    /// Serializable save container. The constructor creates empty sets, so a new save can be added
    /// to immediately.
    /// </summary>
    [System.Serializable]
    class TrophySave
    {
        public TrophySave()
        {
            VisitedLocations = new HashSet<uint>();
            CharactersMet = new HashSet<uint>();
            VlogsSeen = new HashSet<uint>();
            VideosSeen = new HashSet<uint>();
        }

        public HashSet<uint> VisitedLocations { get; set; }
        public HashSet<uint> CharactersMet { get; set; }
        public HashSet<uint> VlogsSeen { get; set; }
        public HashSet<uint> VideosSeen { get; set; }
    }
}
