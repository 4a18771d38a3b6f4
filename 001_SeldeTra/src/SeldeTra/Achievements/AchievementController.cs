/*
 * Tracks which achievements the player has completed and unlocks new ones when an episode is
 * detected. Achievements are split into a running set and a completed set, using the repository
 * and the player's unlock state. The sets are built lazily on first need and rebuilt on login and
 * logout. A detected episode is matched against running achievements earned by type "acr" with
 * that episode id. A match is sent to the backend; on completion it moves to the completed set and
 * AchievementCompleteSignal fires. Dispose detaches the three handlers attached in the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Repositories;
using Common.Signals;
using Common.User;
using SeldeTra.EpisodeListenerApp;
using GalnoRex;
using GalnoRex.Signals;
using UnityEngine;
using Zenject;
using Common.Content;

namespace SeldeTra.Achievements
{
    public sealed class AchievementController : IDisposable
    {
        private readonly PlayerController _playerController;
        private readonly AchievementRepository _achievementRepository;
        private readonly BackendService _backendService;
        private readonly AchievementCompleteSignal.Trigger _achievementCompleteTrigger;

        private readonly EpisodeDetectedSignal _episodeDetectedSignal;
        private readonly LoggedInSignal _loggedInSignal;
        private LoggedOutSignal _loggedOutSignal;

        private readonly HashSet<Achievement> _completedAchievements = new HashSet<Achievement>();
        private readonly HashSet<Achievement> _runningAchievements = new HashSet<Achievement>();

        [Inject]
        public AchievementController(PlayerController playerController, AchievementRepository achievementRepository,
            BackendService backendService, AchievementCompleteSignal.Trigger achievementCompleteTrigger,
            EpisodeDetectedSignal episodeDetectedSignal, LoggedInSignal loggedInSignal, LoggedOutSignal loggedOutSignal)
        {
            _playerController = playerController;
            _achievementRepository = achievementRepository;
            _backendService = backendService;
            _achievementCompleteTrigger = achievementCompleteTrigger;
            _episodeDetectedSignal = episodeDetectedSignal;
            _loggedInSignal = loggedInSignal;
            _loggedOutSignal = loggedOutSignal;

            _episodeDetectedSignal.Event += EpisodeDetected;
            _loggedInSignal.Event += OnLogin;
            _loggedOutSignal.Event += OnLogout;
        }

        public void Dispose()
        {
            _episodeDetectedSignal.Event -= EpisodeDetected;
            _loggedInSignal.Event -= OnLogin;
            _loggedOutSignal.Event -= OnLogout;
        }

        /// <summary>
        /// Returns a deferred LINQ query over the live completed set, so enumerating it later
        /// reflects unlocks made in between.
        /// </summary>
        public IEnumerable<Achievement> GetUnlockedAchievementsOfSword(uint id)
        {
            SetAchievementLists();
            return _completedAchievements.Where(achievement => achievement.SwordId == id);
        }

        private void OnLogin()
        {
            ClearLists();
        }

        private void OnLogout()
        {
            ClearLists();
        }


        private void EpisodeDetected(AcrEpisode acrEpisode)
        {
            SetAchievementLists();
            var unlockedAchievement = GetAchievementWithArcEpisode(acrEpisode.Id);
            if (unlockedAchievement != null)
            {
                UnlockAchievement(unlockedAchievement);
            }
        }

        /// <summary>
        /// Both sets are emptied first because SetAchievementLists only fills them when both are
        /// empty. The rebuild then uses the player's unlock state at the moment of the signal.
        /// </summary>
        private void ClearLists()
        {
            _runningAchievements.Clear();
            _completedAchievements.Clear();
            SetAchievementLists();
        }

        /// <summary>
        /// Searches only running achievements, so an episode tied to an already completed
        /// achievement yields null.
        /// </summary>
        private Achievement GetAchievementWithArcEpisode(uint id)
        {
            return _runningAchievements.FirstOrDefault(achievement =>
                achievement.EarnMethod.type == "acr" && achievement.EarnMethod.episode_id == id);
        }

        /// <summary>
        /// Returns early for completed achievements. Otherwise the set changes and the completion
        /// signal happen only inside the backend callback, so nothing changes locally until the
        /// unlock call resolves.
        /// </summary>
        private void UnlockAchievement(Achievement achievement)
        {
            SetAchievementLists();

            if (_completedAchievements.Contains(achievement))
            {
                return;
            }

            _backendService.UnlockAchievement(achievement.Id)
                .Done(vo =>
                {
                    if (_runningAchievements.Contains(achievement))
                    {
                        _runningAchievements.Remove(achievement);
                    }

                    if (!_completedAchievements.Contains(achievement))
                    {
                        _completedAchievements.Add(achievement);
                    }

                    _achievementCompleteTrigger.Fire(achievement);
                });
        }

        private void SetAchievementLists()
        {
            // Lazy initialisation keyed on both sets being empty; each achievement lands in
            // exactly one set. If the repository returns none, this load repeats on every call.
            if (_runningAchievements.Count == 0 && _completedAchievements.Count == 0)
            {
                var achievements = _achievementRepository.GetAllAchievements();
                foreach (var achievement in achievements)
                {
                    if (_playerController.IsAchievementUnlocked(achievement.Id))
                    {
                        _completedAchievements.Add(achievement);
                    }
                    else
                    {
                        _runningAchievements.Add(achievement);
                    }
                }
            }
        }
    }
}
