/*
 * Icon locker that stays locked unless the detected country is among those where the game with the
 * serialized slug is available. On Start it asks the country detector asynchronously. It then sets
 * the availability flag, switches the label between the available and coming-soon texts, and
 * raises LockedStateChanged so LockableIcon re-checks.
 */
using System;
using System.Linq;
using UnityEngine;
using GalnoRex.Content;
using Localization;
using Common.Repositories;
using TMPro;
using Zenject;

namespace SeldeTra.LaunchpadApp
{
    public class SyqAvailabilityLock : MonoBehaviour, IIconLocker
    {
        [SerializeField]
        private TMP_Text _labelText;

        [SerializeField]
        private string _slug;

        [Inject]
        private readonly ICountryDetector _countryDetector;

        [Inject]
        private readonly Localizer _localizer;

        [Inject]
        private readonly GamesRepository _gamesRepository;

        private bool _syqAvailable;

        /// <summary>
        /// Starts with an empty handler, so raising the event needs no null check.
        /// </summary>
        public event Action LockedStateChanged = () => { };

        void Start()
        {
            _countryDetector.DetectCountry().Done((countryCode =>
            {
                var game = _gamesRepository.GetGameWithSlug(_slug);
                _syqAvailable = game != null && game.AvailableInCountries.Contains(countryCode);
                _labelText.text = _localizer[_syqAvailable ? "syq_icon_label" : "syq_icon_comingsoon"];
                LockedStateChanged();
            }));
        }

        public bool IsLocked()
        {
            return !_syqAvailable;
        }
    }
}
