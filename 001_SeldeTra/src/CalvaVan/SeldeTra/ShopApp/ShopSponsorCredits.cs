/*
 * Lets the player watch a video ad for free credits and then locks the offer behind a cooldown.
 * All cooldown calls use the fixed id 1, and ready or error signals for other ids are ignored.
 * Start restores a running cooldown as a countdown. After an ad finishes, the view requests a
 * random credit amount from the backend and then starts a new cooldown of _duration seconds.
 * SetCountState switches between the button and the countdown, and both signal handlers are
 * removed in OnDestroy.
 */
using Common;
using CalvaVan.Utils;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace SeldeTra.ShopApp
{
    public class ShopSponsorCredits : MonoBehaviour
    {
        /// <summary>
        /// Cooldown key shared with CooldownController and the signal handlers; only signals that
        /// carry this id affect this view.
        /// </summary>
        private const uint _id = 1;
        [SerializeField]
        private Button _button;
        [SerializeField]
        private CountDown _countDown;
        private CooldownController _cooldownController;
        private AdController _adController;

        private CooldownReadySignal _cooldownReadySignal;

        [SerializeField, Tooltip("cooldown in seconds")]
        private int _duration = 3600;

        [SerializeField]
        private Vector2 _minMaxAmount = new Vector2(150, 250);
        private GalnoRex.BackendService _backendService;
        private GalnoRex.Signals.CooldownErrorSignal _cooldownErrorSignal;

        [Inject]
        private void Construct(
            CooldownController cooldownController,
            AdController adController,
            CooldownReadySignal cooldownReadySignal,
            GalnoRex.BackendService backendService,
            GalnoRex.Signals.CooldownErrorSignal cooldownErrorSignal)
        {
            _cooldownController = cooldownController;
            _adController = adController;
            _cooldownReadySignal = cooldownReadySignal;
            _cooldownReadySignal.Event += CooldownReady;

            _backendService = backendService;

            _cooldownErrorSignal = cooldownErrorSignal;
        }

        private void Start()
        {
            _cooldownErrorSignal.Event += HandleCooldownError;

            int duration = _cooldownController.GetDuration(_id);
            // A positive duration from the controller is treated as a running cooldown, so the
            // countdown is shown instead of the button. Otherwise the button keeps its scene
            // state.
            if (duration > 0)
            {
                SetCountState(true);
                _countDown.SetCountdown(duration);
            }
        }

        private void OnDestroy()
        {
            _cooldownReadySignal.Event -= CooldownReady;
            _cooldownErrorSignal.Event -= HandleCooldownError;
        }

        public void OnFreeGemsClick()
        {
            // Disabled while the ad plays so it can't be pressed twice. It is re-enabled here only
            // when the ad result is false.
            _button.interactable = false;
            _adController.ShowVideoAd().Done(resolved =>
            {
                if (resolved)
                {
                    OnVideoAdSucces();
                }
                else
                {
                    _button.interactable = true;
                }
            });
        }

        private void CooldownReady(uint id)
        {
            if (id != _id)
            {
                return;
            }
            SetCountState(false);
        }

        private void HandleCooldownError(uint id, int duration)
        {
            if (id != _id)
            {
                return;
            }
            SetCountState(true);
            _countDown.SetCountdown(duration);
        }

        private void SetCountState(bool value)
        {
            // True shows the countdown and hides the button; false does the opposite and makes the
            // button clickable again.
            _button.gameObject.SetActive(!value);
            _button.interactable = !value;
            _countDown.gameObject.SetActive(value);
        }

        private void OnVideoAdSucces()
        {
            // Hidden before the backend call. The button comes back only when a CooldownReady
            // signal for id 1 reaches SetCountState(false).
            _button.gameObject.SetActive(false);

            // Requests the amount produced by RandomRange on _minMaxAmount, floored to an int. The
            // cooldown and countdown start only inside the completion callback.
            _backendService.GetCreditsFromAd(Mathf.FloorToInt(_minMaxAmount.RandomRange())).Done(vo =>
            {
                _cooldownController.SetCooldown(_id, _duration);
                _countDown.gameObject.SetActive(true);
                _countDown.SetCountdown(_duration);
            });

        }

    }
}
