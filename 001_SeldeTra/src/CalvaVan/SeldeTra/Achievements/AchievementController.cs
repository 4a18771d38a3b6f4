/*
 * Tracks which achievements the player has completed, and unlocks one when a detected episode
 * matches how it is earned. Achievements are split into running and completed sets, which
 * SetAchievementLists fills from the repository and player state whenever both are empty; login
 * and logout clear and refill them. On detection, a running achievement with earn type "acr" and
 * that episode id is sent to the backend. When the call resolves, the achievement moves to the
 * completed set and the completion signal fires. Dispose removes the three subscriptions made in
 * the constructor.
 */
using System;
using System.Linq;
using GalnoRex;
using CalvaVan.Common;
using GalnoRex.Signals;
using CalvaVan.Common.Signals;
using CalvaVan.Common.User;
using CalvaVan.SeldeTra.EpisodeListenerApp;
using RSG;
using System.Collections;
using System.Collections.Generic;
using Zenject;

namespace CalvaVan.SeldeTra.Achievements
{
    public sealed class AchievementController
        : IDisposable
    {
        private readonly PlayerController _playerController;
        private readonly AchievementRepository _achievementRepository;
        private readonly BackendService _backendService;
        private readonly AchievementCompleteSignal.Trigger _achievementCompleteTrigger;
        private readonly EpisodeDetectedSignal _episodeDetectedSignal;
        private readonly LoggedInSignal _loggedInSignal;
        private LoggedOutSignal _loggedOutSignal;

        /// <summary>
        /// A loaded achievement sits in exactly one of these sets until a backend unlock moves it
        /// to completed.
        /// </summary>
        private readonly HashSet<Achievement>                       _completedAchievements = new HashSet<Achievement>();
        private readonly HashSet<Achievement>                       _runningAchievements = new HashSet<Achievement>();

        [Inject]
        public AchievementController(
            PlayerController playerController,
            AchievementRepository achievementRepository,
            BackendService backendService,
            AchievementCompleteSignal.Trigger achievementCompleteTrigger,
            EpisodeDetectedSignal episodeDetectedSignal,
            LoggedInSignal loggedInSignal,
            LoggedOutSignal loggedOutSignal)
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
        /// The Where is deferred, so it reads the completed set when the caller enumerates the
        /// result, not when this method returns.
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
            var achievement = GetAchievementWithArcEpisode(acrEpisode.Id);
            if (achievement != null)
            {
                UnlockAchievement(achievement);
            }
        }

        private void ClearLists()
        {
            _runningAchievements.Clear();
            _completedAchievements.Clear();
            SetAchievementLists();
        }

        /// <summary>
        /// HashSet order is undefined, so if several achievements match, which one is returned is
        /// unspecified; null means no match.
        /// </summary>
        private Achievement GetAchievementWithArcEpisode(uint id)
        {
            return _runningAchievements.FirstOrDefault(achievement => achievement.EarnMethod.type == "acr" && achievement.EarnMethod.episode_id == id);
        }

        private void UnlockAchievement(Achievement achievement)
        {
            SetAchievementLists();

            if (_completedAchievements.Contains(achievement))
            {
                return;
            }

            // The sets change and the signal fires only inside the resolve callback, after the
            // backend call returns.
            _backendService.UnlockAchievement(achievement.Id).Done(vo =>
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

        /// <summary>
        /// If the repository returns no achievements, both sets stay empty and the repository is
        /// queried again on every call.
        /// </summary>
        private void SetAchievementLists()
        {
            if(_runningAchievements.Count == 0 && _completedAchievements.Count == 0)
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
