/*
 * A settings screen that does all its wiring inside the injected Construct method. It fills the
 * account name texts, syncs the music, sfx and voice switches with the sound manager and builds
 * the language buttons. It also attaches handlers for logout, the language menu, external links
 * and cache clearing. The language list comes from a serialized string array, and choosing a
 * language only updates this screen's buttons and label.
 */
using Dalton;
using GalnoRex;
using SeldeTra.Browser;
using CalvaVan;
using CalvaVan.Common;
using CalvaVan.UI;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using TMPro;

public class SettingsMainView : MonoBehaviour
{
    [Header("Pages")]
    [SerializeField]
    PageGroup _overlayPageGroup;
    [SerializeField]
    Page _languageMenu;

    [SerializeField, Header("Dynamic Text")]
    TMP_Text _usernameText;
    [SerializeField]
    TMP_Text _displaynameText;
    [SerializeField]
    TMP_Text _languageMenuButtonText;

    [SerializeField, Header("Buttons")]
    Button _languageMenuButton;
    [SerializeField]
    Button _faqHelpButton;
    [SerializeField]
    Button _privacyPolicyButton;
    [SerializeField]
    Button _termsOfUseButton;
    [SerializeField]
    Button _creditsButton;
    [SerializeField]
    Button _logoutButton;
    [SerializeField]
    Button _clearCacheButton;

    [SerializeField, Header("FlipSwitches")]
    FlipSwitch _musicToggle;
    [SerializeField]
    FlipSwitch _sfxToggle;
    [SerializeField]
    FlipSwitch _voiceToggle;
    [SerializeField]
    FlipSwitch _tutorialsToggle;

    [SerializeField]
    SoundGroup _swipeSound;

    //Temp Language stuff
    [SerializeField, Header("Temp Language stuff")]
    string[] _languages;
    [SerializeField]
    Transform _languageButtonParent;
    [SerializeField]
    LanguageButton _languageButtonPrefab;
    LanguageButton[] _languageButtons;

    SettingsController _settingsController;
    AppSettings _appSettings;

    [Inject]
    void Construct(SettingsController settingsController, DaltonService daltonService, LoginController loginController, AppController appController, AppSettings appSettings, SoundManager soundManager, SeldeTra.Browser.BrowserController browserController)
    {        
        _settingsController = settingsController;
        _appSettings = appSettings;

        _usernameText.text = daltonService.Username;
        _displaynameText.text = daltonService.Displayname;

        // Sets each switch from the sound manager's current mute state before attaching its
        // listener. It also builds the language buttons and selects the first one.
        SetToggles(soundManager);

        _logoutButton.onClick.AddListener(() =>
        {          
            // The app is started again only after logout completes.
            loginController.Logout().Then(() => appController.Start()).Done();
        });

        _languageMenuButton.onClick.AddListener(ShowLanguageMenuPage);

        // The privacy and terms links go through the browser controller with a cached fallback,
        // whereas the FAQ opens directly with Application.OpenURL.
        _privacyPolicyButton.onClick.AddListener(() => 
            browserController.OpenWithCachedFallback(_appSettings.PrivacyUrl)
        );

        _termsOfUseButton.onClick.AddListener(() =>
        {
            browserController.OpenWithCachedFallback(_appSettings.TermsOfUseUrl);
        });

        _faqHelpButton.onClick.AddListener(()=> 
        {
           Application.OpenURL(_appSettings.FaqUrl);
        });

        _clearCacheButton.onClick.AddListener(ClearCaches);
    }

    void SetToggles(SoundManager soundManager)
    {
        _musicToggle.SetToggle(soundManager.MutedMusic);
        // Each flip passes the new state to the matching mute call and then plays a swipe sound.
        _musicToggle.onFlipped.AddListener((isFlipped) => 
        {           
            soundManager.MuteMusic(isFlipped);
            soundManager.PlaySfx(_swipeSound.GetClip());
        });

        _sfxToggle.SetToggle(soundManager.MutedSfx);
        _sfxToggle.onFlipped.AddListener((isFlipped) => 
        {
            soundManager.MuteSfx(isFlipped);
            soundManager.PlaySfx(_swipeSound.GetClip());
        });

        _voiceToggle.SetToggle(soundManager.MutedVoice);
        _voiceToggle.onFlipped.AddListener((isFlipped) => 
        {
            soundManager.MuteVoice(isFlipped);
            soundManager.PlaySfx(_swipeSound.GetClip());
        });

        SetupLanguageButtons();  
        // Selects index 0, so _languages needs at least one entry.
        SetLanguage(0);
    }

    //Temp Language stuff
   
    void SetupLanguageButtons()
    {
        // Old buttons are destroyed first so that a repeated setup does not duplicate them.
        _languageButtonParent.DestroyAllChildren();
        _languageButtons = new LanguageButton[_languages.Length];
        for(int i = 0; i < _languages.Length; i++)
        {
            var languageButton = Instantiate(_languageButtonPrefab, Vector3.zero, Quaternion.identity) as LanguageButton;
            _languageButtons[i] = languageButton;
            languageButton.transform.SetParent(_languageButtonParent, false);
            languageButton.Setup(_languages[i],i);
            // onClicked carries an int, which SetLanguage uses as an index into both _languages
            // and _languageButtons.
            languageButton.onClicked.AddListener(SetLanguage);
        }
    }

    /// <summary>
    /// Shows the chosen name on the menu button and marks only the button at that index as active.
    /// For example, with three languages and index 1, buttons 0 and 2 are set inactive.
    /// </summary>
    void SetLanguage(int index)
    {
        _languageMenuButtonText.text = _languages[index];
        for(int i = 0; i < _languageButtons.Length; i++)
        {
           _languageButtons[i].SetActive(i == index);
        }
    }

    public void ShowLanguageMenuPage()
    {
        _overlayPageGroup.SetCurrentPage(_languageMenu);
    }

    public void HideLanguageMenuPage()
    {
        _overlayPageGroup.HideAll();
    }

    void ClearCaches()
    {
        _settingsController.ClearCaches();
    }
}
