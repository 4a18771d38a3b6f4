/*
 * A shop entry that grants a free sword after a rewarded video ad, limited by a cooldown tracked
 * under id 2. Its button plays an ad; on success the carousel is filled with the injected swords.
 * The picked index is then sent to the backend, after which the cooldown starts and a countdown is
 * shown. Cooldown signals switch back to the button when the cooldown ends, or to the countdown
 * when the backend reports one still running.
 */
using GalnoRex.Signals;
using Common;
using Common.Content;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace SeldeTra.ShopApp
{
    public class ShopRandomSword : MonoBehaviour
    {
        const uint _id = 2;

        [SerializeField]
        Button _button;
        [SerializeField]
        CountDown _countDown;
        [SerializeField, Tooltip("cooldown in seconds")]
        int _duration = 86400;

        CooldownController _cooldownController;
        AdController _adController;
        CooldownReadySignal _cooldownReadySignal;
        GalnoRex.BackendService _backendService;

        ShopRandomSwordCarousel _carousel;
        System.Collections.Generic.IEnumerable<Sword> _swords;
        CooldownErrorSignal _cooldownErrorSignal;

        [Inject]
        void Construct(System.Collections.Generic.IEnumerable<Sword> swords, CooldownController cooldownController, AdController adController, CooldownReadySignal cooldownReadySignal, GalnoRex.BackendService backendService, ShopRandomSwordCarousel carousel, CooldownErrorSignal cooldownErrorSignal)
        {
            _cooldownController = cooldownController;
            _adController = adController;
            _cooldownReadySignal = cooldownReadySignal;
            _cooldownErrorSignal = cooldownErrorSignal;
            // Handlers are attached at injection and removed in OnDestroy, so the signals stop
            // reaching this object once it is destroyed.
            _cooldownReadySignal.Event += CooldownReady;
            _cooldownErrorSignal.Event += HandleCooldownError;

            _backendService = backendService;
            _carousel = carousel;
            _swords = swords;
        }

        void Start()
        {
            // If cooldown time is still left, for example when the shop reopens mid-cooldown, the
            // countdown replaces the button right away.
            var duration = _cooldownController.GetDuration(_id);
            if (duration > 0)
            {
                SetCountState(true);
                _countDown.SetCountdown(duration);             
            }
        }

        void OnDestroy()
        {
            _cooldownReadySignal.Event -= CooldownReady;
            _cooldownErrorSignal.Event -= HandleCooldownError;
        }

        public void OnFreeSwordClick()
        {
            // The button is disabled while the ad runs, which blocks repeated clicks; an ad that
            // resolves false turns it back on.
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

        void CooldownReady(uint id)
        {
            if (id == _id)
            {
                SetCountState(false);
            }
        }

        void HandleCooldownError(uint id, int duration)
        {
            if (id == _id)
            {
                SetCountState(true);
                _countDown.SetCountdown(duration);
            }
        }

        void SetCountState(bool value)
        {
            // true shows only the countdown; false shows the button and makes it clickable again.
            _button.gameObject.SetActive(!value);
            _button.interactable = !value;
            _countDown.gameObject.SetActive(value);
        }

        void OnVideoAdSucces()
        {
            _button.gameObject.SetActive(false);
            _carousel.Initialize(_swords);
            // The listener is removed before adding, so repeated ads call OnSwordSelected once
            // per pick.
            _carousel.OnSwordSelected.RemoveListener(OnSwordSelected);
            _carousel.OnSwordSelected.AddListener(OnSwordSelected);
        }

        void OnSwordSelected(int index)
        {
            // index is treated as a position in the order in which the injected sequence
            // enumerates.
            var swordArray = _swords.ToArray();
            _backendService.GetSwordFromAd(swordArray[index].Id).Done((vo) =>
            {
                // The cooldown and countdown start only after the backend call for the sword
                // resolves.
                _cooldownController.SetCooldown(_id, _duration);
                _countDown.gameObject.SetActive(true);
                _countDown.SetCountdown(_duration);
            });
        }

        public class Factory : Factory<System.Collections.Generic.IEnumerable<Sword>, ShopRandomSword>
        {
        }
    }
}
