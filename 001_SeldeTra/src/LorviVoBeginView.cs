/*
 * Drives the screen shown before each round. Restart shows the totals and either a start state or
 * a wait-to-continue state, and the pay and ad buttons ask the controller to shorten that wait.
 * OnPlay zooms the camera in and runs the slot machine, then on a tap zooms back out and hands
 * control to gameplay. ShowReward and ShowWaitForGame switch to other pages. Every page switch
 * first calls Disable, so only the page and continue state turned on afterwards stays visible.
 */
using DG.Tweening;
using CalvaVan.Common;
using CalvaVan.Common.Action.ActionActiveItem;
using CalvaVan.Common.Signals;
using CalvaVan.Common.User;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class LorviVoBeginView : MonoBehaviour
{
    [SerializeField]
    LorviVoMinigameController _controller;

    [Header("Camera & UI")]
    [SerializeField]
    Camera _camera;
    [SerializeField]
    BroccoCameraController _cameraController;
    [SerializeField]
    float _cameraZoom = 3.2f;
    [SerializeField]
    float _cameraDefaultZoom = 5f;
    [SerializeField]
    float _moveDuration;
    [SerializeField]
    GameObject _overlayCanvas;
    [SerializeField]
    ParticleSystem _speedParticles;
    [SerializeField]
    LorviVoSlotMachine _slotMachine;

    [Header("Default State")]
    [SerializeField]
    GameObject _defaultContinue;
    [SerializeField]
    Button[] _startButtons;
    [SerializeField]
    GameObject _rewardsBanner;

    [Header("Wait State")]
    [SerializeField]
    GameObject _delayedContinue;
    [SerializeField]
    Button[] _payButtons;
    [SerializeField]
    Button[] _adButtons;
    [SerializeField]
    List<CountDown> _countdowns;
    [SerializeField]
    CountDown _secondsCountdown;
    [SerializeField]
    GameObject _daysCountdown;
    [SerializeField]
    GameObject _soonText;

    [Header("Pages")]
    [SerializeField]
    GameObject _rewardPage;
    [SerializeField]
    GameObject _noGamePage;

    [Header("Top Bar")]
    [SerializeField]
    RectTransform _topBar;
    [SerializeField]
    TMPro.TextMeshProUGUI _distanceText;
    [SerializeField]
    TMPro.TextMeshProUGUI _playsText;
    [SerializeField]
    TMPro.TextMeshProUGUI _durationText;
    [SerializeField]
    TMPro.TextMeshProUGUI _nextGameDigitText;
    [SerializeField]
    TMPro.TextMeshProUGUI _nextGameLabelText;

    AdController _adController;
    Player _player;
    AppPageSignal.Trigger _appPageTrigger;

    /// <summary>
    /// Zero means the start position has not been captured yet. The first OnEnable records the
    /// camera position, and later enables move the camera back to it.
    /// </summary>
    Vector3 _cameraStartPosition = Vector3.zero;

    [Inject]
    void Construct(AdController adController, Player player, AppPageSignal.Trigger appPageTrigger)
    {
        _adController = adController;
        _player = player;
        _appPageTrigger = appPageTrigger;
    }

    /// <summary>
    /// Resets the menu look on every enable: overlay hidden, speed particles stopped and cleared,
    /// camera control back on at default zoom, top bar at its start height.
    /// </summary>
    private void OnEnable()
    {
        _overlayCanvas.SetActive(false);
        _speedParticles.Stop(true);
        _speedParticles.Clear(true);
        _cameraController.enabled = true;
        _camera.orthographicSize = _cameraDefaultZoom;
        _topBar.anchoredPosition = new Vector2(0, -112);
        if (_cameraStartPosition == Vector3.zero)
        {
            _cameraStartPosition = _camera.transform.position;
        }
        else
        {
            _camera.transform.position = _cameraStartPosition;
        }
    }

    /// <summary>
    /// Hides both pages and both continue states, so callers can then turn on just the one they
    /// need.
    /// </summary>
    public void Disable()
    {
        _rewardPage.SetActive(false);
        _noGamePage.SetActive(false);
        _defaultContinue.SetActive(false);
        _delayedContinue.SetActive(false);
    }

    /// <summary>
    /// Applies the current wait duration to every countdown and recomputes the pay price. Ad
    /// buttons are re-enabled here because OnAdPlay disables them.
    /// </summary>
    public void UpdateState()
    {
        var duration = _controller.GetDuration();
        _countdowns.ForEach(c => c.SetCountdown(duration, null));
        UpdatePayButton();
        foreach (var button in _adButtons)
        {
            button.interactable = true;
        }
    }

    public void Restart()
    {
        _cameraController.enabled = true;
        _controller.Sounds.Play(LorviVoSounds.Music.Menu);
        _controller.ShowOverlay(true);
        _topBar.gameObject.SetActive(true);
        _topBar.DOAnchorPosY(-122, 0.3f).SetEase(Ease.OutBounce);
        Disable();
        this.gameObject.SetActive(true);
        _rewardsBanner.SetActive(true);
        _distanceText.text = _controller.GetTotalScore().ToString();
        _playsText.text = _controller.GetTotalPlays().ToString();
        _durationText.text = _controller.GetTimeLeft();
        var duration = _controller.GetDuration();
        // A duration of zero or less means there is no wait, so the plain continue shows. Any
        // positive duration shows the delayed continue with its pay and ad options.
        _defaultContinue.SetActive(duration <= 0);
        _delayedContinue.SetActive(duration > 0);
        UpdateState();
    }

    /// <summary>
    /// Price doubles with each shorten already used: 200 * 2^n, so n = 0 costs 200 and n = 2 costs
    /// 800. Buttons are disabled while the player's credits fall short of it.
    /// </summary>
    private void UpdatePayButton()
    {
        var price = 200 * Mathf.Pow(2, _controller.GetShortenAmount());
        var afforded = _player.PlayerState.credits >= price;
        for (var i = 0; i < _payButtons.Length; i++)
        {
            _payButtons[i].interactable = afforded;
            _payButtons[i].GetComponentInChildren<TMPro.TextMeshProUGUI>().text = string.Format("{0} to shorten", price);
        }
    }

    public void OnPlay()
    {
        // Camera control is switched off so it does not fight the scripted zoom; Restart turns it
        // back on.
        _cameraController.enabled = false;
        _speedParticles.Play();
        _controller.Sounds.Play(LorviVoSounds.Music.Ingame);
        _controller.Sounds.Play(LorviVoSounds.SFX.IntroZoom);
        var sequence = DOTween.Sequence();
        sequence.Append(_camera.transform.DOMoveY(0, _moveDuration).SetEase(Ease.InOutSine));
        // Inserted at time 0 so the zoom runs alongside the vertical move rather than after it.
        sequence.Insert(0, DOTween.To(() => _camera.orthographicSize, x => _camera.orthographicSize = x, _cameraZoom, _moveDuration).SetEase(Ease.InOutSine));
        sequence.OnComplete(() => StartCoroutine(HandleCountdown()));
    }

    /// <summary>
    /// Ad buttons stay disabled until UpdateState runs again. The wait is shortened only if the ad
    /// reports success.
    /// </summary>
    public void OnAdPlay()
    {
        foreach (var button in _adButtons)
        {
            button.interactable = false;
        }
        _adController.ShowVideoAd().Done(succes =>
        {
            if (succes)
            {
                _controller.ShortenWithAd();
            }
        });
    }

    /// <summary>
    /// Pay buttons are disabled at once, so repeated taps cannot call ShortenWithCredits again
    /// before UpdateState refreshes them.
    /// </summary>
    public void OnPayPlay()
    {
        foreach (var button in _payButtons)
        {
            button.interactable = false;
        }
        _controller.ShortenWithCredits();
    }

    public void OnClaimReward()
    {
        _controller.ClaimReward();
        _rewardPage.SetActive(false);
    }

    /// <summary>
    /// Runs after the zoom-in. It reports the page view, waits for the slot machine routine to end,
    /// then waits for a touch or a left click before zooming back out.
    /// </summary>
    private IEnumerator HandleCountdown()
    {
        _appPageTrigger.Fire("ctn:calvavan:game:power up:broccoli bash", AnalyticsSection.games, AnalyticsSubSection.none);
        yield return StartCoroutine(_slotMachine.ScrollToTargetRoutine());

        yield return new WaitUntil(() => Input.touchCount > 0 || Input.GetMouseButtonDown(0));
        var tween = DOTween.To(() => _camera.orthographicSize, x => _camera.orthographicSize = x, _cameraDefaultZoom, 0.5f).SetEase(Ease.InOutSine);
        _camera.transform.DOMoveY(0.8f, 0.3f).SetEase(Ease.OutSine);
        _slotMachine.Hide();
        // Gameplay is enabled only once the zoom-out finishes. After that this view deactivates
        // itself and the top bar slides to its in-game position.
        yield return tween.WaitForCompletion();
        _controller.IsPlayable = true;
        _overlayCanvas.SetActive(true);
        gameObject.SetActive(false);
        _controller.ShowOverlay(false);
        _topBar.DOAnchorPosY(0, 0.3f).SetEase(Ease.InBack);


    }

    public void ShowReward()
    {
        Disable();
        _rewardPage.SetActive(true);
    }

    public void ShowWaitForGame()
    {
        Disable();
        _noGamePage.SetActive(true);
        _rewardsBanner.SetActive(false);
        _soonText.SetActive(false);
        _topBar.DOAnchorPosY(100, 3).OnComplete(() => _topBar.gameObject.SetActive(false));
        var time = _controller.GetSecondsTillNextGame();
        // A result of -1 shows the soon text with no timer.
        if (time == -1)
        {
            _soonText.SetActive(true);
            _secondsCountdown.gameObject.SetActive(false);
            _daysCountdown.SetActive(false);
        }
        else if (time > (60 * 60 * 24)) //More than a day.
        {
            // Counts whole days, rounded down: 200000 seconds is about 2.3 days and shows as "2
            // days".
            var days = Mathf.FloorToInt((float)time / (60 * 60 * 24));
            _nextGameDigitText.text = days.ToString();
            _nextGameLabelText.text = days == 1 ? "day" : "days";
            _secondsCountdown.gameObject.SetActive(false);
            _daysCountdown.SetActive(true);
        }
        else //Starts a small timer
        {
            _secondsCountdown.gameObject.SetActive(true);
            // A day or less left shows a live seconds countdown, with RestartGame passed as its
            // callback.
            _secondsCountdown.SetCountdown(time, _controller.RestartGame);
            _daysCountdown.SetActive(false);
        }
    }
}
