/*
 * Fills the TMP_Text on the same object from the Localizer using _key, once in Start and again on
 * every LanguageDataChangedSignal.
 */
using Dalton;
using TMPro;
using UnityEngine;
using Zenject;

namespace Localization
{
    [RequireComponent(typeof(TMP_Text))]
    public class LocalizedText : MonoBehaviour
    {
        [SerializeField]
        private string _key;
        
        [Inject]
        private Localizer _localizer;
        [Inject] 
        private LanguageDataChangedSignal _languageDataChanged;

        private TMP_Text _textComponent;

        /// <summary>
        /// Write-only. LocalizedParentalText uses it to swap the key, and the new key takes effect
        /// on the next ChangeLanguage.
        /// </summary>
        public string OverrideKey
        {
            set { _key = value; }
        }
        
        private void Awake()
        {
            _textComponent = GetComponent<TMP_Text>();
        }

        private void Start()
        {
            ChangeLanguage();
            _languageDataChanged.Event += ChangeLanguage;
        }

        private void OnDestroy()
        {
            if (_languageDataChanged != null)
            {
                _languageDataChanged.Event -= ChangeLanguage;
            }
        }

        public void ChangeLanguage()
        {
            // Passes the current text as the fallback, so a missing key leaves the text the
            // component already shows.
            _textComponent.text = _localizer.GetValue(_key, _textComponent.text);
        }

    }
}
