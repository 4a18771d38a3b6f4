using System;
using RSG;
using UnityEngine;
using Zenject;

namespace Common
{
    /// <summary>
    /// Holds the start until the player has accepted the terms and conditions. Acceptance is kept
    /// as a PlayerPrefs key: any stored value counts as accepted.
    /// </summary>
    public class TermsAndPrivacyController
    {
        [Serializable]
        public class Settings
        {
            /// <summary>
            /// A new key asks every player to accept again (e.g. after the terms changed).
            /// </summary>
            public string AcceptedTermsKey = "calvavan.readTermsAndConditions";
        }

        private readonly Settings _settings;
        private Promise _termsAndConditionsPromise;

        [Inject]
        public TermsAndPrivacyController(Settings settings)
        {
            _settings = settings;
        }

        /// <summary>
        /// Setting false is ignored and never clears the key.
        /// </summary>
        public bool HasAcceptedTermsAndConditions
        {
            get { return PlayerPrefs.HasKey(_settings.AcceptedTermsKey); }
            set
            {
                if (!value) return;
                PlayerPrefs.SetInt(_settings.AcceptedTermsKey, 1);
                // Releases a start that waits for the acceptance.
                var promise = _termsAndConditionsPromise;
                _termsAndConditionsPromise = null;
                promise?.Resolve();
            }
        }

        /// <summary>
        /// Resolved at once when accepted before; otherwise pending until accepted.
        /// </summary>
        public IPromise WaitForTermsAndConditionsAccept()
        {
            if (HasAcceptedTermsAndConditions) return Promise.Resolved();
            Debug.Log("[TermsAndPrivacyController] waiting for the terms to be accepted");
            return _termsAndConditionsPromise ?? (_termsAndConditionsPromise = new Promise());
        }
    }
}
