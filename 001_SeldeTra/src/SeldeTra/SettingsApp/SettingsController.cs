/*
 * Backs the settings screen with simple actions over injected services. It clears the disk cache,
 * logs out and restarts the app flow, and switches language and refreshes the app. It also reads
 * the current language code, the available languages and the username. Its only state is the
 * service references set in the constructor.
 */
using System.Collections.Generic;
using Common.Download;
using Localization;
using GalnoRex;
using GalnoRex.Content;
using RSG;
using UnityEngine;
using Zenject;

namespace SeldeTra.SettingsApp
{
    public class SettingsController
    {
        private readonly AppController _appController;
        private readonly LoginController _loginController;
        private readonly SoundManager _soundManager;
        private readonly DiskCache _diskCache;
        private readonly Melvevia.MelveviaService _melveviaService;
        private readonly ICountryDetector _countryDetector;
        private readonly ILanguagePreference _languagePreference;
        private readonly LanguageOptions _languageOptions;

        [Inject]
        public SettingsController(AppController appController, 
            LoginController loginController,
            SoundManager soundManager, 
            DiskCache diskCache, 
            Melvevia.MelveviaService melveviaService, 
            ICountryDetector countryDetector, 
            ILanguagePreference languagePreference,
            LanguageOptions languageOptions)
        {
            _appController = appController;
            _loginController = loginController;
            _soundManager = soundManager;
            _diskCache = diskCache;
            _melveviaService = melveviaService;
            _countryDetector = countryDetector;
            _languagePreference = languagePreference;
            _languageOptions = languageOptions;
        }

        public void ClearCaches()
        {
            _diskCache.ClearDiskCache();
        }

        public void LogOut()
        {
            // The app restarts only after logout resolves. Done ends the chain, so a rejection is
            // reported as unhandled.
            _loginController.Logout(true)
                .Then(() => _appController.Start()).Done();
        }

        public void SetLanguage(string languageCode)
        {
            // Any code not starting with "en", e.g. "fr", mutes the voice. Choosing English leaves
            // the mute setting as it was.
            if (!languageCode.StartsWith("en"))
            {
                _soundManager.MuteVoice(true);
            }
            // Refresh runs only after the new preference has been stored.
            _languagePreference.SetLanguage(languageCode);
            _appController.Refresh();
        }

        public string GetLanguage()
        {
            return _languagePreference.CurrentLanguageCode;
        }

        public IEnumerable<LanguageOptionVO> GetLanguageOptions()
        {
            // Returns the options collection itself, not a copy.
            return _languageOptions.AllLanguages;
        }

        public string GetUsername()
        {
            return _melveviaService.Username;
        }
    }
}
