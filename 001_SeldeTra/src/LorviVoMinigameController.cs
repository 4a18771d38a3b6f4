/*
 * Acts as the minigame's hub. It holds the other LorviVo components, exposes them through
 * properties, and links them to the injected backend, player, repository and cooldown services.
 * Zenject calls Construct before Start. Start subscribes to the cooldown signals and calls
 * RestartGame, which resets every component and picks one of three screens: a pending reward, the
 * begin view for an active game, or a wait-for-game view. Totals, plays and durations are looked
 * up in player state by _currentGameId and fall back to 0. EndGame sends the score and returns the
 * promise that the game-over screen waits on.
 */
using System.Linq;
using GalnoRex;
using GalnoRex.Signals;
using CalvaVan.Common;
using CalvaVan.Common.Signals;
using CalvaVan.Common.User;
using CalvaVan.HomeOverlay;
using RSG;
using UnityEngine;
using Zenject;

public class LorviVoMinigameController : MonoBehaviour
{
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

    [SerializeField]
    private Animator _vambreAnimator;

    [SerializeField]
    private Camera _camera;

    private SetOverlayVisibleSignal.Trigger _setOverlayVisibleTrigger;
    private BackendService _backendService;
    private PlayerController _playerController;
    private CommunityGameRepository _communityGameRepository;
    private CooldownController _cooldownController;
    private CooldownReadySignal _cooldownReadySignal;
    private AppPageSignal.Trigger _appPageTrigger;
    private CooldownErrorSignal _cooldownErrorSignal;


    public LorviVoTrunk Trunk
    {
        get
        {
            return _trunk;
        }
    }

    public LorviVoObjectManager ObjectManager
    {
        get
        {
            return _objectManager;
        }
    }

    public LorviVoSwipe Swipe
    {
        get
        {
            return _swipe;
        }
    }

    public LorviVoScore Score
    {
        get
        {
            return _score;
        }
    }

    public LorviVoPowerUpController PowerUpController
    {
        get
        {
            return _powerUpController;
        }
    }

    public LorviVoCombo Combo
    {
        get
        {
            return _combo;
        }
    }

    public LorviVoSlowMo SlowMo
    {
        get
        {
            return _slowMo;
        }
    }

    public LorviVoEnergy Energy
    {
        get
        {
            return _energy;
        }
    }

    public LorviVoGameOver GameOver
    {
        get
        {
            return _gameOver;
        }
    }
    

    public LorviVoSounds Sounds
    {
        get
        {
            return _sounds;
        }
    }

    public Animator ProhyasAnimator
    {
        get
        {
            return _prohyasAnimator;
        }
    }

    public Animator VambreAnimator
    {
        get
        {
            return _vambreAnimator;
        }
    }

    public Camera Camera
    {
        get
        {
            return _camera;
        }
    }
    

    public bool IsPlayable { get; set; }
    public bool HasTutorial { get; set; }

    /// <summary>
    /// _hasCurrentGame guards only the overloads without an id. _currentGameId keeps its last value
    /// when no current game exists, and the cooldown handlers, shortening, EndGame and the reward
    /// checks still use it.
    /// </summary>
    private bool _hasCurrentGame;
    private uint _currentGameId;

    [Inject]
    private void Construct(SetOverlayVisibleSignal.Trigger setOverlayVisibleTrigger, BackendService backendService, PlayerController playerController, CommunityGameRepository communityGameRepository, CooldownController cooldownController, CooldownReadySignal cooldownReadySignal, AppPageSignal.Trigger appPageTrigger, CooldownErrorSignal cooldownErrorSignal)
    {
        _communityGameRepository = communityGameRepository;
        _setOverlayVisibleTrigger = setOverlayVisibleTrigger;
        _backendService = backendService;
        _playerController = playerController;
        _cooldownController = cooldownController;
        _cooldownReadySignal = cooldownReadySignal;
        _appPageTrigger = appPageTrigger;
        _cooldownErrorSignal = cooldownErrorSignal;
    }

    private void Start()
    {
        _cooldownReadySignal.Event += UpdateCooldown;
        _cooldownErrorSignal.Event += HandleCooldownError;

        RestartGame();
    }

    private void OnDestroy()
    {
        // Shows the overlay again on leaving, and unsubscribes so that later signals do not reach
        // this destroyed component.
        _setOverlayVisibleTrigger.Fire(true);
        _cooldownReadySignal.Event -= UpdateCooldown;
        _cooldownErrorSignal.Event -= HandleCooldownError;
    }

    /// <summary>
    /// Cooldown events for any other game id are ignored.
    /// </summary>
    private void UpdateCooldown(uint id)
    {
        if (id == _currentGameId)
        {
            _beginView.Restart();
        }
    }

    private void HandleCooldownError(uint id, int duration)
    {
        if (_currentGameId == id)
        {
            RestartGame();
        }
    }

    public void RestartGame()
    {
        uint? gameId = _communityGameRepository.GetCurrentGameId();
        _hasCurrentGame = gameId != null;
        
        if (gameId != null)
        {
            _currentGameId = gameId.Value;
        }

        Debug.Log(_currentGameId);

        // Setting this to false hides the game-over panel and fires Restart on both animators.
        GameOver.IsGameOver = false;
        _appPageTrigger.Fire("briretec:calvavan:game:game over:broccoli bash", AnalyticsSection.games, AnalyticsSubSection.none);

        LorviVoSorting.Restart();

        _combo.Restart();
        _score.Restart();
        _energy.Restart();
        _swipe.Restart();
        _trunk.Restart();
        _powerUpController.Restart();

        // Resets the time scale in case slow motion left it changed, and disables the slow-motion
        // component.
        Time.timeScale = 1;
        _slowMo.enabled = false;
    
        IsPlayable = false;
        HasTutorial = true;

        // A reward is pending when the player has any game entry other than the current one. If
        // one of those entries reached a threshold, the reward view is shown. Otherwise
        // ClaimReward completes the entries on the backend and then calls RestartGame again.
        if (HasRewardPending())
        {
            if (HasEligibleReward())
            {
                _beginView.ShowReward();

                // Only the first other game feeds the reward view, even when several are pending.
                MeResponseVO.State.CommunityGame gameVO = _playerController.GetAllCommunityGames().FirstOrDefault(game => game.id != _currentGameId);

                if (gameVO != null)
                {
                    _lorviVoRewards.CreateRewards(_communityGameRepository.GetGameWithId(gameVO.id), GetTotalScore(gameVO.id), GetTotalPlays(gameVO.id));    
                }
            }
            else
            {
                ClaimReward();
            }
        }
        else if (_communityGameRepository.HasActiveGame())
        {
            _beginView.Restart();
            _lorviVoRewards.CreateRewards(_communityGameRepository.GetCurrentGame(), GetTotalScore(), GetTotalPlays());
        }
        else
        {
            _beginView.ShowWaitForGame();

            CommunityGame nextGame = _communityGameRepository.GetNextGame();

            if (nextGame != null)
            {
                _lorviVoRewards.CreateRewards(nextGame, 0, 0);
            }
        }
    }

    private bool HasEligibleReward()
    {
        var games = _playerController.GetAllCommunityGames().Where(game => game.id != _currentGameId);

        foreach (MeResponseVO.State.CommunityGame gameVO in games)
        {
            CommunityGame game = _communityGameRepository.GetGameWithId(gameVO.id);

            // A game is eligible once its plays or its score reach the lowest threshold in the
            // matching list. For example, a lowest play threshold of 5 with 6 plays returns true.
            if (game.RewardsPlays.Min(info => info.threshold) <= gameVO.plays)
            {
                return true;
            }

            if (game.RewardsPoints.Min(info => info.threshold) <= gameVO.score)
            {
                return true;
            }
        }

        return false;
    }


    private bool HasRewardPending()
    {
        var games = _playerController.GetAllCommunityGames().Where(game => game.id != _currentGameId);
        return games.Any();
    }

    public void ShowOverlay(bool value)
    {
        _setOverlayVisibleTrigger.Fire(value);
    }

    public int GetTotalScore()
    {
        // The overloads without an id use the current game and return 0 when there is none; the
        // per-id overloads return 0 when the player has no entry for that id.
        return _hasCurrentGame ? GetTotalScore(_currentGameId) : 0;
    }

    public int GetTotalScore(uint gameId)
    {
        MeResponseVO.State.CommunityGame gameVo = _playerController.GetCommunityGameOfId(gameId);

        if (gameVo == null)
        {
            return 0;
        }

        return gameVo.score;
    }

    public int GetTotalPlays()
    {
        return _hasCurrentGame ? GetTotalPlays(_currentGameId) : 0;
    }

    public int GetTotalPlays(uint gameId)
    {
        MeResponseVO.State.CommunityGame gameVo = _playerController.GetCommunityGameOfId(gameId);

        if (gameVo == null)
        {
            return 0;
        }

        return gameVo.plays;
    }

    public int GetDuration()
    {
        return _hasCurrentGame ? GetDuration(_currentGameId) : 0;
    }

    public int GetDuration(uint gameId)
    {
        MeResponseVO.State.CommunityGame gameVo = _playerController.GetCommunityGameOfId(gameId);

        if (gameVo == null)
        {
            return 0;
        }

        // The duration comes from the cooldown controller, keyed by the entry's id.
        return _cooldownController.GetDuration(gameVo.id);
    }

    /// <summary>
    /// Text for time left, e.g. 3 days, else 5 hours or 1 hour. Under two days the whole time is
    /// given in hours, and under an hour gives "soon", so exactly one day shows as hours.
    /// </summary>
    public string GetTimeLeft()
    {
        CommunityGame gameVo = _communityGameRepository.GetCurrentGame();

        if (gameVo == null)
        {
           return "0 days";
        }

        // EndDate is nullable, so the difference is null when there is no end date, and that case
        // falls through to "0 days".
        System.TimeSpan? time = gameVo.EndDate - System.DateTimeOffset.UtcNow;

        if (time != null)
        {
            int days = time.Value.Days;
            
            if (days > 1)
            {
                return string.Format("{0} days", days);
            }
            
            // For example, 1 day and 5 hours left gives Days 1, which is not above 1, so
            // TotalHours gives "29 hours". A past end date yields a negative span and returns
            // "soon".
            int hours = (int)time.Value.TotalHours;

            if (hours > 1)
            {
                return string.Format("{0} hours", hours);
            }

            if (hours == 1)
            {
                return "1 hour";
            }

            return "soon";
        }

        return "0 days";
    }

    public int GetSecondsTillNextGame()
    {
        CommunityGame game = _communityGameRepository.GetNextGame();
        if (game == null)
        {
            // A result of -1 means there is no next game or it has no start date; a start date
            // already passed gives a negative count.
            return -1;
        }

        System.TimeSpan? span = game.StartDate - System.DateTimeOffset.UtcNow;
        return span != null ? (int)span.Value.TotalSeconds : -1;
    }

    public int GetShortenAmount()
    {
        MeResponseVO.State.CommunityGame gameVo = _playerController.GetCommunityGameOfId(_currentGameId);
        return gameVo == null ? 0 : gameVo.timesShortened;
    }

    public int GetCutsize()
    {
        CommunityGame gameVo = _communityGameRepository.GetCurrentGame();

        if (gameVo == null)
        {
            return 0;
        }

        float maxSeconds = System.Convert.ToSingle((gameVo.EndDate - gameVo.StartDate).Value.TotalSeconds);
        float timeLeft = System.Convert.ToSingle((gameVo.EndDate - System.DateTimeOffset.UtcNow).Value.TotalSeconds);

        // For example, a 10-day game with 2.5 days left gives 100 - 25 = 75. After the end date,
        // timeLeft is negative and the result goes above 100.
        return Mathf.FloorToInt(100 - ((timeLeft / maxSeconds) * 100));
    }

    public IPromise EndGame()
    {
        Promise p = new Promise();

        CommunityGame gameVo = _communityGameRepository.GetCurrentGame();
        
        // The score is sent only while the current game's end date is still in the future;
        // otherwise the promise resolves at once.
        if (gameVo != null && gameVo.EndDate != null && gameVo.EndDate > System.DateTimeOffset.UtcNow)
        {
            // The promise resolves on success and on failure alike, so the game-over screen always
            // continues; errors are only logged.
            _backendService.CommunityGameStart(_currentGameId, _score.CurrentScore).Done(vo => { p.Resolve(); }, ex => { Debug.LogException(ex); p.Resolve(); });
        }
        else
        {
            p.Resolve();
        }

        return p;
    }

    public void ShortenWithAd()
    {
        // Shortening is requested only while the cooldown duration is above 1, in whatever unit
        // the cooldown controller reports.
        if (GetDuration() > 1)
        {
            _backendService.CommunityGameShortenWithAd(_currentGameId).Done(vo =>
            {
                _beginView.UpdateState();
            });
        }
    }

    public void ShortenWithCredits()
    {
        if (GetDuration() > 1)
        {
            _backendService.CommunityGameShortenWithCredits(_currentGameId).Done(vo =>
            {
                MeResponseVO.State.CommunityGame gameVo = _playerController.GetCommunityGameOfId(_currentGameId);
                // GetShortenAmount reads this local count, so it is raised after a successful
                // credit purchase; the ad path leaves the count unchanged.
                gameVo.timesShortened++;
                _beginView.UpdateState();
            });
        }
    }

    public void ClaimReward()
    {
        // Select is lazy, so the backend complete calls begin only when Promise.All enumerates
        // them, one for each game other than the current one.
        var promises = _playerController.GetAllCommunityGames().Where(game => game.id != _currentGameId).Select(game => _backendService.CommunityGameComplete(game.id));
        Promise<EventsResponseVO>.All(promises).Done(vos => { RestartGame(); });
    }
}
