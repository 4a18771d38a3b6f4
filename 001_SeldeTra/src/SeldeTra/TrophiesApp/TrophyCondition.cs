/*
 * Tracks what the player has seen and computes how far each trophy's condition is met, as a
 * fraction from 0 to 1. Visited locations, met characters, watched vlogs and watched videos are
 * kept as id sets in a TrophySave that is read from and written to the player's profile. Sword,
 * job, time-game and daily-reward counts come from the player and sword controllers instead.
 * ResetSaves must run before any Set method or save-based progress query, because the save object
 * is only created there.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Content;
using Common.Repositories;
using Common.User;
using GalnoRex.Content;
using Zenject;
using TrophyType = GalnoRex.Content.ContentItem.TrophyType;


namespace SeldeTra.TrophiesApp
{
    public sealed class TrophyCondition
    {
        /// <summary>
        /// Profile file name shared by ResetSaves (read) and Save (write), so both always address
        /// the same stored save.
        /// </summary>
        private const string _saveIdentifier = "trophySaves.json";

        private readonly PlayerController _playerController;
        private readonly SwordRepository _swordRepository;
        private readonly CalvaVan.SeldeTra.SwordCollectionApp.SwordAppController _swordAppController;
        private readonly ProfileManager _profileManager;

        /// <summary>
        /// Null until ResetSaves runs; the Set methods and the save-based cases in
        /// GetConditionProgress dereference it.
        /// </summary>
        private TrophySave _save;


        [Inject]
        public TrophyCondition(PlayerController playerController, SwordRepository swordRepository, CalvaVan.SeldeTra.SwordCollectionApp.SwordAppController swordAppController, ProfileManager profileManager)
        {
            _playerController = playerController;
            _swordRepository = swordRepository;
            _swordAppController = swordAppController;
            _profileManager = profileManager;
        }


        public void ResetSaves()
        {
            // A profile with no stored save yields a fresh TrophySave whose four sets start empty.
            _save = _profileManager.ReadFromProfile<TrophySave>(_saveIdentifier) ?? new TrophySave();
        }

        public void SetLocation(uint id)
        {
            // The sets are HashSets, so adding an id a second time leaves the counts unchanged,
            // though the save is still written again.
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

        /// <summary>
        /// Returns exactly what GetConditionProgress returns for the same trophy.
        /// </summary>
        public float GetProgress(Trophy trophy)
        {
            return GetConditionProgress(trophy);
        }

        public float GetConditionProgress(Trophy trophy)
        {
            // Because result is a float, every division below is floating-point. For example, 3
            // owned swords against a Count of 5 gives 0.6, while 7 gives 1.4, which Clamp01 caps
            // at 1.
            var result = 0f;
            switch (trophy.Condition)
            {
                case TrophyType.collect_swords:
                    result = _swordAppController.GetOwnedSwords().Count();
                    return UnityEngine.Mathf.Clamp01(result / trophy.Count);

                case TrophyType.collect_all_swords_with_tag:

                    // A sword qualifies if it shares at least one tag with the trophy, and the
                    // denominator is every qualifying sword, so the trophy needs all of them
                    // unlocked. The query is deferred and runs once for each Count call.
                    var swordsWithTag = _swordRepository.GetAllSwords().Where(s => s.Tags.Intersect(trophy.Tags).Any());
                    result = swordsWithTag.Count(sword => _playerController.IsItemUnlocked(sword));

                    return UnityEngine.Mathf.Clamp01(result / swordsWithTag.Count());

                case TrophyType.collect_swords_with_level:

                    // Only owned swords whose player level is at least the trophy's Level count
                    // toward the trophy's Count.
                    result = _swordAppController.GetOwnedSwords().Count(s => _playerController.GetLevelOfSword(s.Id) >= trophy.Level);

                    return UnityEngine.Mathf.Clamp01(result / trophy.Count);

                case TrophyType.collect_specific_swords:

                    // Each listed sword id is resolved through the repository and checked for
                    // unlock, and the denominator is the list's length.
                    result = trophy.Swords.Count(s => _playerController.IsItemUnlocked(_swordRepository.GetSwordById(s)));

                    return UnityEngine.Mathf.Clamp01(result / trophy.Swords.Count);

                case TrophyType.meet_characters:

                    result = _save.CharactersMet.Count;
                    return UnityEngine.Mathf.Clamp01(result / trophy.Count);

                case TrophyType.meet_specific_characters:

                    // Iterates the trophy's own character list, so met characters outside that
                    // list add nothing.
                    result = trophy.Characters.Count(id => _save.CharactersMet.Contains(id));
                    return UnityEngine.Mathf.Clamp01(result / trophy.Characters.Count);

                case TrophyType.discover_map_locations:

                    result = _save.VisitedLocations.Count;
                    return UnityEngine.Mathf.Clamp01(result / trophy.Count);

                case TrophyType.discover_specific_map_locations:

                    // Iterates the visited set and keeps only ids in the trophy's list, so each
                    // location counts once.
                    result = _save.VisitedLocations.Count(id => trophy.MapLocations.Contains(id));
                    return UnityEngine.Mathf.Clamp01(result / trophy.MapLocations.Count);

                case TrophyType.complete_time_games:

                    result = _playerController.GetCompletedTimeGames().Count();
                    return UnityEngine.Mathf.Clamp01(result / trophy.Count);

                case TrophyType.complete_jobs:

                    result = _playerController.GetCompletedJobs().Count();
                    return UnityEngine.Mathf.Clamp01(result / trophy.Count);

                case TrophyType.watch_character_videos:

                    result = _save.VlogsSeen.Count;
                    return UnityEngine.Mathf.Clamp01(result / trophy.Count);

                case TrophyType.watch_episodes:

                    result = _save.VideosSeen.Count;
                    return UnityEngine.Mathf.Clamp01(result / trophy.Count);

                case TrophyType.collect_daily_rewards:

                    result = _playerController.GetDailyRewardCount();
                    return UnityEngine.Mathf.Clamp01(result / trophy.Count);
                
                case TrophyType.upgrade_reward_collections:
                return 0;
                
                default:
                    // Logs an unrecognised condition and reports no progress rather than throwing.
                    UnityEngine.Debug.LogFormat("TrophyCondition {0} not found", trophy.Condition);
                    return 0f;
            }
        }

        private void Save()
        {
            // Writes the whole save on every change, so each Set call persists immediately.
            _profileManager.WriteToProfile(_save, _saveIdentifier);
        }
    }

    /// <summary>
    /// Serializable container for the four id sets. The constructor fills them so that a new save
    /// never holds null sets.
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
