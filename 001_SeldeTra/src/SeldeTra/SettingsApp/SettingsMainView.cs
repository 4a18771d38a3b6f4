/*
 * Builds the settings screen when Zenject injects it. Construct fills the username and version
 * texts, sets the music, sfx and voice switches from the SoundManager's mute flags, and wires the
 * buttons. It asks the country helper for settings before building the language list. Language
 * buttons come from an injected factory, live under _languageButtonParent and are tracked in
 * _languageButtons, which UpdateLanguageButtons walks to mark the current language and put its
 * name on the menu button. Picking a language opens a yes/no modal whose callback updates the
 * buttons and stores the code; OnDestroy detaches the button listeners added in Construct.
 */
using System.Collections.Generic;
using System.Linq;
using Common;
using Common.Browser;
using Dalton;
using Localization;
using GalnoRex;
using CalvaVan.UI;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace SeldeTra.SettingsApp
{
  public class SettingsMainView : MonoBehaviour
  {
    [Header("Pages"), SerializeField]
    private PageGroup _overlayPageGroup;
    [SerializeField]
    private Page _languageMenu;

    [Header("Dynamic Text"), SerializeField]
    private TMP_Text _usernameText;
    [SerializeField]
    private TMP_Text _languageMenuButtonText;
    [SerializeField]
    private TMP_Text _versionText;

    [Header("Buttons"), SerializeField]
    private Button _languageMenuButton;
    [SerializeField]
    private Button _privacyPolicyButton;
    [SerializeField]
    private Button _termsOfUseButton;
    [SerializeField]
    private Button _creditsButton;
    [SerializeField]
    private Button _logoutButton;
    [SerializeField]
    private Button _clearCacheButton;

    [Header("FlipSwitches"), SerializeField]
    private FlipSwitch _musicToggle;
    [SerializeField]
    private FlipSwitch _sfxToggle;
    [SerializeField]
    private FlipSwitch _voiceToggle;
    [SerializeField]
    private FlipSwitch _tutorialsToggle;

    [SerializeField]
    private SoundGroup _swipeSound;

    [Header("Language"), SerializeField]
    private Transform _languageButtonParent;
    [SerializeField]
    private LanguageButton _languageButtonPrefab;

    private SettingsController _settingsController;
    [Inject]
    private LanguageButton.Factory _languageButton;
    [Inject]
    private Common.CountryHelper _countryHelper;
    [Inject]
    private ModalYesNoWindow.Factory _modalFactory;
    [Inject]
    private Localization.Localizer _localizer;

    /// <summary>
    /// Holds the buttons made by the last SetupLanguageButtons call, in option order;
    /// UpdateLanguageButtons reads only this list, so it must stay in step with the children of
    /// _languageButtonParent.
    /// </summary>
    private List<LanguageButton> _languageButtons = new List<LanguageButton>();

    /// <summary>
    /// Zenject fills the [Inject] fields before calling inject methods, so _countryHelper,
    /// _languageButton and _localizer are already set when this runs.
    /// </summary>
    [Inject]
    private void Construct(SettingsController settingsController, SoundManager soundManager, BrowserController browserController, AppSettings appSettings)
    {
      _settingsController = settingsController;

      _usernameText.text = _settingsController.GetUsername();
      SetToggles(soundManager);

      var languages = _settingsController.GetLanguageOptions();
      // The buttons are built only after the country settings promise resolves; when parental
      // permission is required, the en_US and en_AU options are filtered out first.
      _countryHelper.GetCurrentCountrySettings().Done(settings =>
      {
        if(settings.RequiresParentalPermission)
        {
          // Where is lazy, so the filter runs when SetupLanguageButtons enumerates the options.
          languages = languages.Where(vo => vo.code != "en_US" && vo.code != "en_AU");
        }

        SetupLanguageButtons(languages);
        // Runs after SetupLanguageButtons because it walks the freshly filled _languageButtons
        // list.
        UpdateLanguageButtons(_settingsController.GetLanguage());
      });

      // The same method groups are passed to RemoveListener in OnDestroy; delegates to the same
      // target and method compare equal, so these three listeners are detached there.
      _logoutButton.onClick.AddListener(_settingsController.LogOut);
      _languageMenuButton.onClick.AddListener(ShowLanguageMenuPage);

      _clearCacheButton.onClick.AddListener(_settingsController.ClearCaches);

      // Each click asks the country helper again and opens the privacy URL once the promise
      // resolves. An anonymous lambda has no reference to remove, so OnDestroy clears all
      // listeners on this button and on the terms button.
      _privacyPolicyButton.onClick.AddListener(() =>
      {
        _countryHelper.GetCurrentCountrySettings().Done(settings =>
        {
          browserController.OpenWithCachedFallback(settings.PrivacyUrl);
        });
      });

      _termsOfUseButton.onClick.AddListener(() =>
      {
        _countryHelper.GetCurrentCountrySettings().Done(settings =>
        {
          browserController.OpenWithCachedFallback(settings.TermsOfUseUrl);
        });
      });

      _versionText.text = appSettings.Version;
    }

    void OnDestroy()
    {
      _logoutButton.onClick.RemoveListener(_settingsController.LogOut);
      _languageMenuButton.onClick.RemoveListener(ShowLanguageMenuPage);
      _clearCacheButton.onClick.RemoveListener(_settingsController.ClearCaches);
      _privacyPolicyButton.onClick.RemoveAllListeners();
      _termsOfUseButton.onClick.RemoveAllListeners();
    }

    public void ShowLanguageMenuPage()
    {
      _overlayPageGroup.SetCurrentPage(_languageMenu);
    }

    public void HideLanguageMenuPage()
    {
      _overlayPageGroup.HideAll(null);
    }

    /// <summary>
    /// Each switch takes its starting state from the current mute flag before its listener is
    /// added, so that initial set cannot reach the mute calls; a flip then mutes or unmutes its
    /// channel and plays a clip from _swipeSound.
    /// </summary>
    private void SetToggles( SoundManager soundManager )
    {
      _musicToggle.SetToggle( soundManager.MutedMusic );
      _musicToggle.onFlipped.AddListener( (bool isFlipped) =>
      {
        soundManager.MuteMusic( isFlipped );
        soundManager.PlaySfx( _swipeSound.GetClip(), 1f );
      });

      _sfxToggle.SetToggle( soundManager.MutedSfx );
      _sfxToggle.onFlipped.AddListener( (bool isFlipped) =>
      {
        soundManager.MuteSfx( isFlipped );
        soundManager.PlaySfx( _swipeSound.GetClip(), 1f );
      });

      _voiceToggle.SetToggle( soundManager.MutedVoice );
      _voiceToggle.onFlipped.AddListener( (bool isFlipped) =>
      {
        soundManager.MuteVoice( isFlipped );
        soundManager.PlaySfx( _swipeSound.GetClip(), 1f );
      });
    }

    private void SetupLanguageButtons(IEnumerable<LanguageOptionVO> languageOptions)
    {
      // Old buttons are destroyed and the list emptied first, so a repeated call replaces the set
      // instead of appending to it.
      _languageButtonParent.DestroyAllChildren();
      _languageButtons.Clear();

      foreach(var language in languageOptions)
      {
        // The callback given to the factory hands the chosen option to RequestLanguageChange, so a
        // language is only changed through the confirmation modal.
        var button = _languageButton.Create(language, option =>
        {
          RequestLanguageChange(option);
        });

        _languageButtons.Add(button);
        // worldPositionStays false keeps the prefab's local layout values under the new parent.
        button.transform.SetParent(_languageButtonParent, false);
      }
    }

    private void UpdateLanguageButtons(string languageCode)
    {
      foreach(var button in _languageButtons)
      {
        var option = button.GetLanguageOption();
        // Passes true only to the button whose code matches; e.g. with fr_FR only that button gets
        // true and its name goes on the menu button. If nothing matches, the menu text keeps its
        // old value.
        button.SetActive(option.code == languageCode);
        if(option.code == languageCode)
        {
          _languageMenuButtonText.text = option.name;
        }
      }
    }

    private void RequestLanguageChange(LanguageOptionVO option)
    {
      // The description text receives the option name as its "language" parameter; the single
      // callback marks the buttons first and then stores the code through SetLanguage.
      var modalVO = new ModalYesNoWindow.Params(_localizer["settings_header_confirm_language"],
                                                _localizer["settings_description_confirm_language"].WithParam("language", option.name),
                                                _localizer["settings_button_confirm_language_yes"],
                                                _localizer["settings_button_confirm_language_no"],
                                                () =>
                                                {
                                                  UpdateLanguageButtons(option.code);
                                                  _settingsController.SetLanguage(option.code);
                                                }
                                              );
      // The modal is created under this view's transform.
      _modalFactory.Create(transform, modalVO);
    }
  }
}
