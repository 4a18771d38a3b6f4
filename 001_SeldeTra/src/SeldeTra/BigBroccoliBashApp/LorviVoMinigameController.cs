/*
 * Acts as the minigame's hub: it exposes its components to each other and ties each round to a
 * backend community event. Start subscribes to the cooldown signals and calls RestartGame.
 * RestartGame reloads the current event id, resets the round components and time scale, and then
 * chooses the begin view: a reward for other events, the ready state for an active event, or a
 * wait screen for the next one. Other components call back in for totals, time left and cut size,
 * and to report the score through EndGame. They also call in to shorten the cooldown or to claim
 * rewards; claiming reruns RestartGame once every claim resolves.
 */
using System;
using System.Linq;
using Common;
using Common.Content;
using Common.Repositories;
using Common.User;
using HomeOverlay;
using Localization;
using GalnoRex;
using GalnoRex.Content;
using static GalnoRex.MeResponseVO.State;
using GalnoRex.Signals;
using RSG;
using Miteza.Analytics;
using UnityEngine;
using Zenject;

namespace SeldeTra.BigBroccoliBashApp
{
    public class LorviVoMinigameController : MonoBehaviour
    {
        public LorviVoTrunk Trunk => _trunk;
        
        public LorviVoObjectManager ObjectManager => _objectManager;
        
        public LorviVoSwipe Swipe => _swipe;
        
        public LorviVoScore Score => _score;
        
        public LorviVoPowerUpController PowerUpController => _powerUpController;
        
        public LorviVoCombo Combo => _combo;
        
        public LorviVoSlowMo SlowMo => _slowMo;

        public LorviVoEnergy Energy => _energy;
        
        public LorviVoGameOver GameOver => _gameOver;

        public LorviVoSounds Sounds => _sounds;

        [SerializeField]
        private LorviVoTrunk _trunk;

        [SerializeField]
        private LorviVoObjectManager _objectManager;

        [SerializeField]
        private LorviVoSwipe _swipe;

        [SerializeField]
        private LorviVoScore _score;

        [SerializeField]
        private LorviVoPowerUpController _powerUpController;

        [SerializeField]
        private LorviVoCombo _combo;

        [SerializeField]
        private LorviVoSlowMo _slowMo;

        [SerializeField] 
        private LorviVoEnergy _energy;

        [SerializeField]
        private LorviVoGameOver _gameOver;

        [SerializeField] 
        private LorviVoSounds _sounds;

        [SerializeField]
        private LorviVoBeginView _beginView;

        [SerializeField]
        private LorviVoRewards _lorviVoRewards;

        [SerializeField]
        private Animator _prohyasAnimator;

        public Animator ProhyasAnimator => _prohyasAnimator;

        [SerializeField]
        private Animator _vambreAnimator;

        public Animator VambreAnimator => _vambreAnimator;

        [SerializeField]
        private Camera _camera;

        public Camera Camera => _camera;

        /// <summary>
        /// Each restart sets IsPlayable to false and HasTutorial to true.
        /// </summary>
        public bool IsPlayable { get; set; }
        public bool HasTutorial { get; set; }

        private BackendService _backendService;
        private PlayerController _playerController;
        private CommunityGameRepository _communityGameRepository;
        private CooldownController _cooldownController;
        private CooldownReadySignal _cooldownReadySignal;
        private AppPageSignal.Trigger _appPageTrigger;
        private CooldownErrorSignal _cooldownErrorSignal;
        /// <summary>
        /// This flag and _currentGameId are set together in RestartGame. The getters that take no
        /// id return 0 whenever the flag is false.
        /// </summary>
        private bool _hasCurrentGame;
        private uint _currentGameId;
        private SetOverlayVisibleCommand _setOverlayVisibleCommand;
        private Localizer _localizer;

        /// <summary>
        /// Zenject injects these before Start runs, and Start needs the two signals at once.
        /// </summary>
        [Inject]
        private void Construct(BackendService backendService, SetOverlayVisibleCommand setOverlayVisibleCommand, PlayerController playerController, CommunityGameRepository communityGameRepository, CooldownController cooldownController, CooldownReadySignal cooldownReadySignal, AppPageSignal.Trigger appPageTrigger, CooldownErrorSignal cooldownErrorSignal, Localizer localizer)
        {
            _communityGameRepository = communityGameRepository;
            _backendService = backendService;
            _setOverlayVisibleCommand = setOverlayVisibleCommand;
            _playerController = playerController;
            _cooldownController = cooldownController;
            _cooldownReadySignal = cooldownReadySignal;
            _appPageTrigger = appPageTrigger;
            _cooldownErrorSignal = cooldownErrorSignal;
            _localizer = localizer;
        }

        private void Start()
        {
            // These handlers are removed again in OnDestroy, so they do not outlive this
            // component.
            _cooldownReadySignal.Event += UpdateCooldown;
            _cooldownErrorSignal.Event += HandleCooldownError;

            RestartGame();
        }

        private void OnDestroy()
        {
            _cooldownReadySignal.Event -= UpdateCooldown;
            _cooldownErrorSignal.Event -= HandleCooldownError;
        }

        private void UpdateCooldown(uint id)
        {
            // A cooldown ending for any other event id is ignored.
            if (id == _currentGameId)
            {
                _beginView.Restart();
            }
        }

        private void HandleCooldownError(uint id, int duration)
        {
            // A cooldown error for the current event triggers a full restart, which reloads the id
            // and the begin view. The duration argument is not read.
            if (_currentGameId == id)
            {
                RestartGame();
            }
        }

        public void RestartGame()
        {
            var hasGame = _communityGameRepository.GetCurrentGameId();
            _hasCurrentGame = hasGame != null;
            // With no current game no id counts as current, as in a freshly opened app.
            _currentGameId = hasGame ?? 0;

            // Assigning false fires the animators' "Restart" triggers and hides the game-over
            // panel.
            _gameOver.IsGameOver = false;
            
            _appPageTrigger.Fire($"ctn:calvavan:game:game over:broccoli bash", AnalyticsSection.games, AnalyticsSubSection.none);

            LorviVoSorting.Restart();

            _combo.Restart();
            _score.Restart();
            _energy.Restart();
            _swipe.Restart();
            _trunk.Restart();
            _powerUpController.Restart();

            // The time scale goes back to 1 and slow motion is disabled, so a new round starts at
            // normal speed whatever the last one left behind.
            Time.timeScale = 1f;
            _slowMo.enabled = false;

            IsPlayable = false;
            HasTutorial = true;
            // Pending rewards take priority. Any of the player's events other than the current one
            // counts as pending, even before its thresholds are checked.
            if (HasRewardPending())
            {
                //show eligible reward
                if (HasEligibleReward())
                {
                    // HasRewardPending was true, so at least one such event exists here.
                    var eligibleGame = _playerController.GetAllCommunityGames().FirstOrDefault(game => game.id != _currentGameId);
                    _beginView.ShowReward(eligibleGame);
                    if (eligibleGame != null)
                    {
                        var reward = _communityGameRepository.GetGameWithId(eligibleGame.id);
                        _lorviVoRewards.CreateRewards(reward, GetTotalScore(eligibleGame.id),
                            GetTotalPlays(eligibleGame.id));
                    }
                }
                else
                {
                    // When other events exist but none reaches a threshold, they are all completed
                    // at once. ClaimReward then restarts, and this branch no longer applies.
                    ClaimReward();
                }
            }
            else if(_communityGameRepository.HasActiveGame())
            {
                _beginView.Restart();
                _lorviVoRewards.CreateRewards(_communityGameRepository.GetCurrentGame(), GetTotalScore(),GetTotalPlays());
            }
            else
            {
                // With no active event, the wait screen shows. If an upcoming event exists, its
                // rewards are previewed with zero score and zero plays.
                _beginView.ShowWaitForGame();
                var nextGame = _communityGameRepository.GetNextGame();

                if (nextGame != null)
                {
                    _lorviVoRewards.CreateRewards(nextGame, 0, 0);
                }
            }
        }

        /// <summary>
        /// An event qualifies when its plays reach the smallest plays threshold, or its score
        /// reaches the smallest points threshold. For example, with plays thresholds of 5 and 10,
        /// an event with 6 plays qualifies.
        /// </summary>
        private bool HasEligibleReward()
        {
            var games = _playerController.GetAllCommunityGames().Where(game => game.id != _currentGameId);
            foreach (var game in games)
            {
                var reward = _communityGameRepository.GetGameWithId(game.id);
                if (reward.RewardsPlays.Min(info => info.threshold) <= game.plays)
                {
                    return true;
                }

                if (reward.RewardsPoints.Min(info => info.threshold) <= game.score)
                {
                    return true;
                }
            }

            return false;
        }

        private bool HasRewardPending()
        {
            var rewards = _playerController.GetAllCommunityGames().Where(game => game.id != _currentGameId);
            return rewards.Any();
        }

        public void ShowOverlay(bool value)
        {
            _setOverlayVisibleCommand.Execute(value);
        }

        public int GetTotalScore()
        {
            return _hasCurrentGame ? GetTotalScore(_currentGameId) : 0;
        }

        public int GetTotalScore(uint gameId)
        {
            // An id the player has no record for yields 0, as it does in the plays and duration
            // lookups below.
            var communityGame = _playerController.GetCommunityGameOfId(gameId);
            if (communityGame == null)
            {
                return 0;
            }

            return communityGame.score;
        }

        public int GetTotalPlays()
        {
            return _hasCurrentGame ? GetTotalPlays(_currentGameId) : 0;
        }

        public int GetTotalPlays(uint gameId)
        {
            var communityGame = _playerController.GetCommunityGameOfId(gameId);
            if (communityGame == null)
            {
                return 0;
            }
            return communityGame.plays;
        }

        public int GetDuration()
        {
            return _hasCurrentGame ? GetDuration(_currentGameId) : 0;
        }

        public int GetDuration(uint gameId)
        {
            var communityGame = _playerController.GetCommunityGameOfId(gameId);
            if (communityGame == null)
            {
                return 0;
            }

            // The cooldown is looked up by the id stored on the record itself.
            return _cooldownController.GetDuration(communityGame.id);
        }

        /// <summary>
        /// Whole days are shown only above one day; below two days the whole hours left are shown,
        /// so 1 day 5 hours shows as 29 hours.
        /// </summary>
        public string GetTimeLeft()
        {
            var currentGame = _communityGameRepository.GetCurrentGame();
            if (currentGame == null)
            {
                // With no current event, the zero-days text is used.
                return _localizer["broccolibash_unlocks_in_zero_days"];
            }

            // EndDate is nullable, so the difference is null when no end date is set.
            var timeLeft = currentGame.EndDate - DateTimeOffset.UtcNow;
            if (timeLeft != null)
            {
                // Days is truncated, so 2 days 20 hours gives 2 and uses the days text.
                int days = timeLeft.Value.Days;
                if (days > 1)
                {
                    return _localizer["broccolibash_unlocks_in_days"].WithParam("days", days);
                }

                // TotalHours is truncated: 1 h 50 min gives 1 and the one-hour text. Under an
                // hour, or after the end (negative), gives "soon".
                int hours = (int) timeLeft.Value.TotalHours;
                if (hours > 1)
                {
                    return _localizer["broccolibash_unlocks_in_hours"].WithParam("hours", hours);
                }

                if (hours == 1)
                {
                    return _localizer["broccolibash_unlocks_in_one_hour"];
                }

                return _localizer["broccolibash_unlocks_soon"];
            }

            return _localizer["broccolibash_unlocks_in_zero_days"];
        }

        public int GetSecondsTillNextGame()
        {
            var nextGame = _communityGameRepository.GetNextGame();
            if (nextGame == null)
            {
                // -1 stands for "no next event". It is also returned when the next event has no
                // start date.
                return -1;
            }

            var timeLeft = nextGame.StartDate - DateTimeOffset.UtcNow;
            if (timeLeft != null)
            {
                // Seconds are rounded up, so 10.2 s left returns 11.
                return (int) Math.Ceiling(timeLeft.Value.TotalSeconds);
            }

            return -1;
        }

        public int GetShortenAmount()
        {
            // With no current event, the id here is 0.
            var communityGame = _playerController.GetCommunityGameOfId(_currentGameId);
            return communityGame == null ? 0 : communityGame.timesShortened;
        }

        public int GetCutsize()
        {
            var currentGame = _communityGameRepository.GetCurrentGame();
            if (currentGame == null)
            {
                return 0;
            }
            float totalTime = Convert.ToSingle((currentGame.EndDate - currentGame.StartDate).Value.TotalSeconds);
            float timeLeft = Convert.ToSingle((currentGame.EndDate - DateTimeOffset.UtcNow).Value.TotalSeconds);
            // This is the share of the event's span that has already elapsed, floored. For
            // example, a 100-hour event with 30 hours left gives 100 - 30 = 70.
            return Mathf.FloorToInt(100 - (timeLeft / totalTime * 100));
        }

        /// <summary>
        /// Reports the round score only while the current event has not ended; otherwise resolves
        /// at once. If the backend call rejects, it resolves too, so the game-over stats still show.
        /// </summary>
        public IPromise EndGame()
        {
            var promise = new Promise();

            var currentGame = _communityGameRepository.GetCurrentGame();
            // The score is sent only when an end date is set and still lies in the future.
            if (currentGame != null && currentGame.EndDate != null && currentGame.EndDate.Value > DateTimeOffset.UtcNow)
            {
                _backendService.CommunityGameStart(currentGame.Id, _score.CurrentScore)
                    .Done(vo =>
                          {
                              promise.Resolve();
                          }, ex => promise.Resolve());
            }
            else
            {
                promise.Resolve();
            }

            return promise;
        }

        public void ShortenWithAd()
        {
            // Nothing is sent unless the current event's cooldown duration is above 1. On success,
            // the begin view refreshes.
            if (GetDuration() > 1)
            {
                _backendService.CommunityGameShortenWithAd(_currentGameId)
                    .Done(vo =>
                          {
                              _beginView.UpdateState();
                          });
            }
        }

        public void ShortenWithCredits()
        {
            if (GetDuration() > 1)
            {
                _backendService.CommunityGameShortenWithCredits(_currentGameId)
                    .Done(vo =>
                          {
                              var communityGame = _playerController.GetCommunityGameOfId(_currentGameId);
                              // The local shortened count is raised so that GetShortenAmount
                              // reflects the change without a new fetch.
                              communityGame.timesShortened++;
                              _beginView.UpdateState();
                          });
            }
        }

        public void ClaimReward()
        {
            // One completion request is sent for each of the player's events other than the
            // current one.
            var rewards = _playerController.GetAllCommunityGames()
                .Where(game => game.id != _currentGameId)
                .Select(game => _backendService.CommunityGameComplete(game.id));
            // RestartGame runs only after every completion resolves, and it then finds no pending
            // events.
            Promise<EventsResponseVO>.All(rewards).Done(vos => RestartGame());
        }
    }
}
