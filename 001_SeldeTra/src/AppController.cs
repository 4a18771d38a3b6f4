/*
 * Boots the app and switches between the screens that each SeldeTraSettings describes. Initialize
 * runs one promise chain: disk pre-caching and early content sync run in parallel, then backend
 * setup, the version check, the initialized signal and Start. Start walks the user through country
 * detection, terms, a loading ad and login, then launches the start screen. LaunchQuavaVio loads
 * the overlay scene together with a screen's scene and fires the will-launch and did-launch
 * signals around the load. Pause and resume times are tracked so that a long suspension triggers
 * Refresh, which reloads "Main", logs out and runs Start again.
 */
using System;
using Common;
using Common.Download;
using Common.Login;
using Common.Signals;
using Common.User;
using Localization;
using GalnoRex;
using GalnoRex.Content;
using SeldeTra;
using SeldeTra.ErrorApp;
using SeldeTra.ForHireApp;
using SeldeTra.History;
using SeldeTra.Tutorial;
using CalvaVan.Utils;
using RSG;
using UnityEngine;
using UnityEngine.CrashLog;
using UnityEngine.SceneManagement;
using Zenject;
using Object = UnityEngine.Object;

public sealed class AppController : IDisposable,
    IInitializable,
    ITickable
{
    private readonly AppSettings _settings;
    private readonly BackendSettings _backendSettings;
    private readonly SceneLoader _sceneLoader;
    private readonly IPromiseTimer _promiseTimer;
    private readonly ICountryDetector _countryDetector;
    private readonly IInternetReachabilityChecker _internetReachability;
    private readonly AppDidInitializeSignal.Trigger _appDidInitializeTrigger;
    private readonly AppDidStartSignal.Trigger _appDidStartTrigger;
    private readonly QuavaVioDidLaunchSignal.Trigger _quavaVioDidLaunchTrigger;
    private readonly QuavaVioWillLaunchSignal.Trigger _quavaVioWillLaunchTrigger;
    private readonly QuavaVioDidLaunchWithArgsSignal.Trigger _quavaVioDidLaunchWithArgsTrigger;
    private readonly HomeOverlay.SetOverlayVisibleCommand _setOverlayVisibleCommand;
    private readonly LanguagePreferenceChangedSignal _languagePreferenceChangedSignal;
    private readonly AppErrorSignal.Trigger _appErrorTrigger;
    private readonly AppDidResumeSignal _appDidResumeSignal;
    private readonly AppDidPauseSignal _appDidPauseSignal;
    private readonly HistoryController _historyController;
    private readonly LoginController _loginController;
    private readonly TermsAndPrivacyController _termsAndPrivacyController;
    private readonly AdController _adController;
    private readonly PlayerController _playerController;
    private readonly TutorialController _tutorialController;
    private readonly BackendService _backendService;
    private readonly LaunchAppCommand _launchAppCommand;

    /// <summary>
    /// Settings of the screen whose scene is loaded or being loaded. It is null before the first
    /// launch, after Refresh and after a failed load, and LaunchQuavaVio compares it with == to
    /// detect a relaunch.
    /// </summary>
    private SeldeTraSettings _currentApp;
    /// <summary>
    /// MinValue means no pause has been recorded yet, and HandleAppResume ignores resumes in that
    /// state.
    /// </summary>
    private DateTimeOffset _pauseTime = DateTimeOffset.MinValue;
    private readonly DiskCache _diskCache;

    /// <summary>
    /// Zenject fills these fields after the constructor has run, so they can't be used inside the
    /// constructor, but they are set by the time Initialize runs.
    /// </summary>
    [Inject]
    private ContentManager _contentManager;
    [Inject]
    private GalnoRex.CoppaMailController _coppaMailController;
    [Inject]
    private Common.Login.VerificationCodeWindow.Factory _codeFactory;
    [Inject]
    public AppController(AppSettings settings, BackendSettings backendSettings,
        SceneLoader sceneLoader, IPromiseTimer promiseTimer, ICountryDetector countryDetector,
        IInternetReachabilityChecker internetReachability,
        AppDidInitializeSignal.Trigger appDidInitializeTrigger,
        AppDidStartSignal.Trigger appDidStartTrigger,
        QuavaVioDidLaunchSignal.Trigger quavaVioDidLaunchTrigger,
        QuavaVioWillLaunchSignal.Trigger quavaVioWillLaunchTrigger,
        QuavaVioDidLaunchWithArgsSignal.Trigger quavaVioDidLaunchWithArgsTrigger,
        AppErrorSignal.Trigger appErrorTrigger, HomeOverlay.SetOverlayVisibleCommand setOverlayVisibleCommand,
        LanguagePreferenceChangedSignal languagePreferenceChangedSignal, AppDidResumeSignal appDidResumeSignal,
        AppDidPauseSignal appDidPauseSignal, HistoryController historyController, LoginController loginController,
        PlayerController playerController, TutorialController tutorialController,
        BackendService backendService, TermsAndPrivacyController termsAndPrivacyController, AdController adController,
        DiskCache diskCache,
        LaunchAppCommand launchAppCommand)
    {
        _settings = settings;
        _backendSettings = backendSettings;
        _sceneLoader = sceneLoader;
        _promiseTimer = promiseTimer;
        _countryDetector = countryDetector;
        _internetReachability = internetReachability;
        _historyController = historyController;
        _backendService = backendService;
        _launchAppCommand = launchAppCommand;
        _loginController = loginController;
        _playerController = playerController;
        _tutorialController = tutorialController;
        _termsAndPrivacyController = termsAndPrivacyController;
        _adController = adController;
        _appDidInitializeTrigger = appDidInitializeTrigger;
        _appDidStartTrigger = appDidStartTrigger;
        _appErrorTrigger = appErrorTrigger;
        _setOverlayVisibleCommand = setOverlayVisibleCommand;
        _languagePreferenceChangedSignal = languagePreferenceChangedSignal;
        _appDidResumeSignal = appDidResumeSignal;
        _appDidPauseSignal = appDidPauseSignal;
        _quavaVioDidLaunchTrigger = quavaVioDidLaunchTrigger;
        _quavaVioWillLaunchTrigger = quavaVioWillLaunchTrigger;
        _quavaVioDidLaunchWithArgsTrigger = quavaVioDidLaunchWithArgsTrigger;
        _diskCache = diskCache;
    }

    /// <summary>
    /// Null until the first launch, and null again after Refresh or a failed scene load.
    /// </summary>
    public SeldeTraSettings CurrentApp
    {
        get { return _currentApp; }
    }

    public void Initialize()
    {
        // Crash reporting is set up only in player builds, not in the editor.
        if(!Application.isEditor)
            CrashReporting.Init(_backendSettings.CrashReportingId, Application.version);
        
        // Governs the priority of the background threads used for asynchronous loading, such as
        // the async scene loads in SceneLoader.
        Application.backgroundLoadingPriority = _settings.BackgroundLoadPriority;
        // Removed again in Dispose.
        _languagePreferenceChangedSignal.Event += HandleLanguagePreferenceChanged;
        // A rejection at any step skips every later step, so an outdated app version never fires
        // the initialized signal or reaches Start.
        Promise
            .All(_diskCache.PreCacheItems(), _contentManager.SyncEarlyContent())
            .Then(() => _backendService.Initialize())
            .Then(() => CheckVersion())
            .Then(() => _appDidInitializeTrigger.Fire())
            .Then(() => Start())
            .Done(() =>
            {
                // Frees the memory left over from start-up loading once the whole chain has
                // finished.
                GC.Collect();
                Resources.UnloadUnusedAssets();
            });
        // Called after the chain has been started, so the movie plays while the start-up steps are
        // running.
        ShowPreloaderVideo();
    }

    public void Tick()
    {
        // Timer-based promises advance only through this call, by the frame's delta time.
        _promiseTimer.Update(Time.deltaTime);
    }

    public void Dispose()
    {
        // The pause and resume handlers are added only in StartListeningToAppPause, but removing
        // them here is harmless if they were never added.
        _appDidPauseSignal.Event -= HandleAppPause;
        _appDidResumeSignal.Event -= HandleAppResume;
        _languagePreferenceChangedSignal.Event -= HandleLanguagePreferenceChanged;
    }

    public IPromise LaunchQuavaVio(SeldeTraSettings seldeTraSettings, QuavaVioLaunchArgs args = null)
    {
        // Relaunching the current screen reloads no scenes and only fires the with-args signal, so
        // handlers receive the new args.
        if (_currentApp == seldeTraSettings)
        {
            var promise = Promise.Resolved().Then(() => _quavaVioDidLaunchWithArgsTrigger.Fire(args));
            promise.Done();
            return promise;
        }
        
        // Fired before _currentApp changes, so CurrentApp still returns the previous screen while
        // these handlers run.
        _quavaVioWillLaunchTrigger.Fire(seldeTraSettings);

        string appSceneName = seldeTraSettings.AppScene;
        // Set before the load begins, so a second call for the same screen during the load takes
        // the relaunch path instead of starting another load.
        _currentApp = seldeTraSettings;
        
        // Single mode keeps any of these scenes that are already loaded. For example, going from
        // screen A to screen B with the overlay loaded keeps the overlay, unloads A and loads B
        // additively.
        var loadingPromise = _sceneLoader.LoadScenes(_settings.OverlayScene, appSceneName)
            .Then(() => SceneManager.SetActiveScene(SceneManager.GetSceneByName(appSceneName)))
            .Then(() =>
            {
                GC.Collect();
                Resources.UnloadUnusedAssets();

                // The overlay visibility is set before the did-launch signals fire, so their
                // handlers already see the final overlay state.
                _setOverlayVisibleCommand.Execute(seldeTraSettings.ShowOverlay);
                _quavaVioDidLaunchTrigger.Fire(seldeTraSettings);
                _quavaVioDidLaunchWithArgsTrigger.Fire(args);
            })
            .Catch(ex =>
            {
                // The field is cleared only if it still refers to this screen, so a newer launch
                // that replaced it keeps its value.
                if (_currentApp == seldeTraSettings) _currentApp = null;
                Debug.LogException(ex);
            });
        
        loadingPromise.Done();
        return loadingPromise;
    }

    public IPromise Start()
    {
        // Each step waits for the previous one: terms must be accepted before the ad plays, and
        // login must finish before the start screen launches. Passing true lets the daily reward
        // screen replace the start screen.
        var promise = _countryDetector.DetectCountry()
            .Then(code => _termsAndPrivacyController.WaitForTermsAndConditionsAccept())
            .Then(() => _adController.ShowVideoAd(AdController.AdType.Loading))
            .Then(succes => _loginController.Login())
            .Then(() => LaunchStartQuavaVio(true))
            .Then(() => _appDidStartTrigger.Fire())
            .Then(() => CheckVerificationCode());
        promise.Done();
        return promise;
    }

    private void CheckVerificationCode()
    {
        // Runs on its own after the start flow: an unconfirmed mail opens a verification code
        // window through the factory, and the start promise doesn't wait for this result.
        _coppaMailController.HasConfirmedMail().Done(confirmed =>
        {
            Debug.Log("<color=teal>COPPA CONFIRMED: </color>" + confirmed);
            if (!confirmed)
                _codeFactory.Create();
        });
    }

    public void Refresh()
    {
        // Clearing the field first means the next launch never takes the relaunch shortcut, even
        // for the same screen.
        _currentApp = null;
        // A Single-mode load of "Main" replaces every loaded scene, including the overlay. Logout
        // then runs before Start repeats the full flow, including the terms, ad and login steps.
        _sceneLoader.LoadScene("Main")
            .Then(() => _loginController.Logout(false))
            .Done(() => Start());
    }

    public void LaunchStartQuavaVio(bool useDailyReward = false)
    {
        // History is cleared on every start launch, and the pause listeners are (re)attached here.
        _historyController.ClearHistory();
        StartListeningToAppPause();

        var startApp = _settings.StartQuavaVio;
        // The daily reward screen is chosen only when all four conditions hold. When the daily
        // reward screen is already the current one, the start screen is launched instead.
        if (useDailyReward && _tutorialController.HasCompletedTutorialJob && _playerController.IsEligibleForDailyReward() && _currentApp != _settings.DailyRewardApp)
            startApp = _settings.DailyRewardApp;

        _launchAppCommand.Execute(startApp, null);
    }

    public void RecoverFromError(ErrorMessage error)
    {
        // Refresh is deferred until the reachability check resolves, and a rejected check never
        // reaches it.
        _internetReachability.CheckReachability().Done(
            connectedToServer => Refresh());
    }

    private void LogUnhandledPromiseException(object sender, ExceptionEventArgs e)
    {
    }

    private void ShowPreloaderVideo()
    {
        // The file is chosen by screen width in AppSettings, a tap can cancel playback because of
        // CancelOnInput, and AspectFit keeps the movie's proportions against a white background.
        Handheld.PlayFullScreenMovie(
            _settings.GetPreloadMovie(),
            Color.white,
            FullScreenMovieControlMode.CancelOnInput,
            FullScreenMovieScalingMode.AspectFit
        );
    }

    private IPromise CheckVersion()
    {
        return _backendService.GetBackendConfig()
            .Then(cfg =>
            {
                // For example, a local version of 3 against a backend version of 4 loads the
                // update-required scene and rejects, which stops the Initialize chain. Equal
                // versions resolve.
                if (_backendSettings.AppVersion < cfg.AppVersion)
                {
                    _sceneLoader.LoadScene(_backendSettings.UpdateRequiredScene);
                    return Promise.Rejected(new ApplicationException(
                        string.Format("Application needs to be updated! Current version: {0} Required Version: {1}",
                            _backendSettings.AppVersion,
                            cfg.AppVersion)));
                }

                return Promise.Resolved();
            });
    }

    private void StartListeningToAppPause()
    {
        // Removing before adding keeps exactly one subscription each, even though this runs on
        // every start launch, including after Refresh.
        _appDidPauseSignal.Event -= HandleAppPause;
        _appDidResumeSignal.Event -= HandleAppResume;

        _appDidPauseSignal.Event += HandleAppPause;
        _appDidResumeSignal.Event += HandleAppResume;
    }

    private void HandleAppResume()
    {
        // A resume with no recorded pause is ignored.
        if (_pauseTime <= DateTimeOffset.MinValue)
            return;

        var suspensionTime = DateTimeOffset.Now - _pauseTime;
        // The threshold is in seconds. With a threshold of 300, a ten-minute pause (600 s)
        // triggers Refresh, while a two-minute pause (120 s) changes nothing.
        if (suspensionTime.TotalSeconds > _settings.SuspendRefreshThreshold)
        {
            Refresh();
        }
    }

    private void HandleAppPause()
    {
        _pauseTime = DateTimeOffset.Now;
    }

    private void HandleLanguagePreferenceChanged(string languageCode)
    {
        // The early content (translations) is synced again in the new language.
        _contentManager.SyncEarlyContent().Done();
    }
}
