/*
 * Decides which language code the app uses and stores user choices in PlayerPrefs. At construction
 * the saved code, or the device language when none is saved, is checked against LanguageOptions
 * and replaced by "en_US" when unknown. A country settings request then overwrites that choice
 * once it completes; where parental permission is required, English codes and unknown codes both
 * become "en_GB". Only SetLanguage writes PlayerPrefs and fires LanguagePreferenceChangedSignal;
 * the constructor path sets the field directly.
 */
using System.Linq;
using Common.Content;
using Dalton;
using GalnoRex;
using UnityEngine;
using Zenject;
using Temple;
using Temple.Mobile;
using Common;

namespace Localization
{
    /// <summary>
    /// Signal carrying the newly selected language code; its Trigger is what SetLanguage fires.
    /// </summary>
    public class LanguagePreferenceChangedSignal : Signal<string>
    {
        public class Trigger : TriggerBase
        {
        }
    }

    public sealed class LanguagePreference : ICurrentLanguage, ILanguagePreference
    {
        private const string _fallbackLanguageCode = "en_US";
        private const string _emeaFallbackLanguageCode = "en_GB";
        private const string _lastUsedLanguageKey = "localizer.preferredLanguage";
        
        private readonly LanguagePreferenceChangedSignal.Trigger _languagePreferenceChangedTrigger;
        private string _currentLanguageCode;
        private CountryHelper _countryHelper;

        [Inject]
        public LanguagePreference(LanguageOptions localizeSettings, LanguagePreferenceChangedSignal.Trigger languagePreferenceChangedTrigger, CountryHelper countryHelper)
        {
            _languagePreferenceChangedTrigger = languagePreferenceChangedTrigger;
            _countryHelper = countryHelper;
            var deviceLanguageCode = GetDeviceLanguageCode();
            var initialLanguage = PlayerPrefs.GetString(_lastUsedLanguageKey, deviceLanguageCode);

            // Gives CurrentLanguageCode a usable value before the country settings below arrive.
            _currentLanguageCode = GetValidateLanguageCode(localizeSettings, initialLanguage);

            SetValidLanguageCode(localizeSettings, initialLanguage);
        }

        public string CurrentLanguageCode
        {
            get => _currentLanguageCode;
            // Stores the value under _lastUsedLanguageKey, so a change made through SetLanguage
            // survives restarts.
            private set
            {
                PlayerPrefs.SetString(_lastUsedLanguageKey, value);
                _currentLanguageCode = value;
            }
        }
        
        public string CurrentLanguageCodeOrEmpty => IsCurrentFallbackLanguage ? string.Empty : CurrentLanguageCode;
        
        /// <summary>
        /// "en_GB" gives "EN" and "pt" gives "PT".
        /// </summary>
        public string PreferredLanguageCode => CurrentLanguageCode.Substring(0, 2).ToUpper();

        public bool IsCurrentFallbackLanguage => CurrentLanguageCode == _fallbackLanguageCode;

        public string FallbackLanguageCode => _fallbackLanguageCode;

        private void SetValidLanguageCode(LanguageOptions localizeSettings, string languageCode)
        {
            var validCode = localizeSettings.AllLanguages.Any(i => i.code == languageCode);
            _countryHelper.GetCurrentCountrySettings().Done(settings =>
            {
                if (settings.RequiresParentalPermission)
                {
                    if (validCode)
                    {
                        //will use en_GB for english where parental permission is required
                        _currentLanguageCode = languageCode.Contains("en") ? _emeaFallbackLanguageCode : languageCode;
                    }
                    else
                    {
                        _currentLanguageCode = _emeaFallbackLanguageCode;
                    }
                }
                else
                {
                    _currentLanguageCode = validCode ? languageCode : _fallbackLanguageCode;
                }
            });
        }

        /// <summary>
        /// Calling again with the current code does nothing. Otherwise the code is saved and
        /// listeners receive it, even if it is not in LanguageOptions.
        /// </summary>
        public void SetLanguage(string languageCode)
        {
            if (CurrentLanguageCode == languageCode)
            {
                return;
            }

            CurrentLanguageCode = languageCode;
            _languagePreferenceChangedTrigger.Fire(CurrentLanguageCode);
        }

        /// <summary>
        /// "en-AU" becomes "en_AU" and is kept whole, while "pt-BR" becomes "pt". Only English
        /// keeps its region, which lets it match the en_US, en_AU and en_GB options.
        /// </summary>
        public string GetDeviceLanguageCode()
        {
            var preferredLanguage = DeviceLocale.GetPreferredLanguageIdentifier();
            preferredLanguage = preferredLanguage.Replace('-', '_');

            if (!preferredLanguage.StartsWith("en"))
            {
                preferredLanguage = preferredLanguage.Substring(0, 2);
            }
            
            return preferredLanguage;
        }

        private static string GetValidateLanguageCode(LanguageOptions localizeSettings, string languageCode)
        {
            var validCode = localizeSettings.AllLanguages.Any(i => i.code == languageCode);

            return validCode ? languageCode : _fallbackLanguageCode;
        }
    }
}
