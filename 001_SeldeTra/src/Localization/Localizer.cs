/*
 * Looks up localized strings by key in LanguageDataRepository. When the key is absent it returns a
 * fallback supplied by the caller, or an empty string.
 */
using Zenject;

namespace Localization
{
    public sealed class Localizer
    {
        private readonly LanguageDataRepository _languageData;
        private readonly ILanguagePreference _languagePreference;

        [Inject]
        public Localizer(LanguageDataRepository languageData, ILanguagePreference languagePreference)
        {
            _languageData = languageData;
            _languagePreference = languagePreference;
        }
        
        public string this[string key]
        {
            // A missing key gives an empty string.
            get { return GetValue(key); }
        }

        public string GetValue(string key, string fallback = "")
        {
            if (_languageData != null && _languageData.ContainsKey(key))
            {
                return _languageData[key];
            }

            return fallback;
        }

        public bool HasKey(string key)
        {
            // Null or empty keys return false before the repository is consulted.
            return !string.IsNullOrEmpty(key) && _languageData != null && _languageData.ContainsKey(key);
        }
    }
}
