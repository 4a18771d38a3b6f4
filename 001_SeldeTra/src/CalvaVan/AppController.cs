/*
 * Handles app startup and switching between mini-app scenes. Initialize runs disk pre-caching,
 * backend setup and content setup in parallel through RSG promises, fires the initialized signal,
 * then calls Start. Start waits for terms acceptance, which the HasAcceptedTermsAndConditions
 * setter resolves, then logs in and launches the start or daily-reward app through
 * LaunchAppCommand. LaunchQuavaVio loads the overlay scene together with the target scene, makes
 * the target scene active and fires the will-launch and did-launch signals. _currentApp records
 * what is running, so relaunching the same settings only re-sends the arguments. Tick advances the
 * promise timer each frame.
 */
using System;
using GalnoRex;
using DG.Tweening;
using GalnoRex.Content;
using CalvaVan.Common;
using CalvaVan.Common.Signals;
using CalvaVan.HomeOverlay;
using CalvaVan.SeldeTra;
using CalvaVan.Utils;
using SeldeTra.History;
using SeldeTra.Tutorial;
using UnityEngine;
using UnityEngine.SceneManagement;
using RestSharp;
using RSG;
using CalvaVan.Common.User;

namespace CalvaVan
{
    public sealed class AppController : IDisposable, Zenject.IInitializable, Zenject.ITickable
    {
        private readonly AppSettings _settings;
        private readonly BackendSettings _backendSettings;

        private readonly SceneLoader _sceneLoader;
        private readonly IPromiseTimer _promiseTimer;
        private readonly ICoroutineProvider _coroutineProvider;

        private readonly AppDidInitializeSignal.Trigger _appDidInitializeTrigger;
        private readonly AppDidStartSignal.Trigger _appDidStartTrigger;
        private readonly QuavaVioDidLaunchSignal.Trigger _quavaVioDidLaunchTrigger;
        private readonly QuavaVioWillLaunchSignal.Trigger _quavaVioWillLaunchTrigger;
        private readonly QuavaVioDidLaunchWithArgsSignal.Trigger _quavaVioWillLaunchWithArgsTrigger;
        private readonly SetOverlayVisibleSignal.Trigger _setOverlayVisibleTrigger;
        private readonly AppErrorSignal.Trigger _appErrorTrigger;

        private readonly HistoryController _historyController;
        private readonly LoginController _loginController;
        private readonly PlayerController _playerController;
        private readonly TutorialController _tutorialController;
        private readonly BackendService _backendService;
        private readonly LaunchAppCommand _launchAppCommand;
        
        /// <summary>
        /// Set as soon as a launch begins, not when loading finishes, and cleared again if that
        /// launch fails; it is compared by reference with the requested settings.
        /// </summary>
        private SeldeTraSettings _currentApp;
        /// <summary>
        /// Pending promise that Start waits on until terms are accepted; it is kept here so the
        /// property setter can resolve it.
        /// </summary>
        private IPendingPromise _termsAndConditionsPromise;

        private ContentManager _contentManager;
        private readonly DiskCache _diskCache;
        /// <summary>
        /// Only the presence of this PlayerPrefs key is checked; the stored value of 1 is never
        /// read.
        /// </summary>
        private const string _readTermsAndConditionsKey = "calvavan.readTermsAndConditions";

        [Zenject.Inject]
        public AppController(
            AppSettings settings,
            BackendSettings backendSettings,

            SceneLoader sceneLoader,
            IPromiseTimer promiseTimer,
            ICoroutineProvider coroutineProvider,

            AppDidInitializeSignal.Trigger appDidInitializeTrigger,
            AppDidStartSignal.Trigger appDidStartTrigger,
            QuavaVioDidLaunchSignal.Trigger quavaVioDidLaunchTrigger,
            QuavaVioWillLaunchSignal.Trigger quavaVioWillLaunchTrigger,
            QuavaVioDidLaunchWithArgsSignal.Trigger quavaVioWillLaunchWithArgsTrigger,
            AppErrorSignal.Trigger appErrorTrigger,
            SetOverlayVisibleSignal.Trigger setOverlayVisibleTrigger,

            HistoryController historyController,
            LoginController loginController,
            PlayerController playerController,
            TutorialController tutorialController,
            BackendService backendService,
            ContentManager contentManager,
            DiskCache diskCache,
            LaunchAppCommand launchAppCommand
            )
        {
            this._settings = settings;
            this._backendSettings = backendSettings;

            this._sceneLoader = sceneLoader;
            this._promiseTimer = promiseTimer;
            this._coroutineProvider = coroutineProvider;

            this._historyController = historyController;
            this._backendService = backendService;
            this._launchAppCommand = launchAppCommand;

            this._loginController = loginController;
            this._playerController = playerController;
            this._tutorialController = tutorialController;

            this._appDidInitializeTrigger = appDidInitializeTrigger;
            this._appDidStartTrigger = appDidStartTrigger;
            this._appErrorTrigger = appErrorTrigger;
            this._setOverlayVisibleTrigger = setOverlayVisibleTrigger;

            _quavaVioDidLaunchTrigger = quavaVioDidLaunchTrigger;
            _quavaVioWillLaunchTrigger = quavaVioWillLaunchTrigger;
            _quavaVioWillLaunchWithArgsTrigger = quavaVioWillLaunchWithArgsTrigger;

            this._contentManager = contentManager;
            this._diskCache = diskCache;
        }

        public SeldeTraSettings CurrentApp => _currentApp;

        /// <summary>
        /// The getter reports true once the key exists. The setter ignores false, so acceptance
        /// cannot be withdrawn through this property.
        /// </summary>
        public bool HasAcceptedTermsAndConditions
        {
            get { return PlayerPrefs.HasKey(_readTermsAndConditionsKey); }
            set
            {
                if (!value) return;
                PlayerPrefs.SetInt(_readTermsAndConditionsKey, 1);
                // Resolving this lets a Start call that is waiting on terms go on to login.
                if (_termsAndConditionsPromise != null) _termsAndConditionsPromise.Resolve();
            }
        }


        #region IInitializable implementation

        public void Initialize()
        {
            // Crash reporting is started only in player builds, never inside the editor.
            if (!Application.isEditor)
            {
                UnityEngine.CrashLog.CrashReporting.Init(_backendSettings.CrashReportingId, string.Empty, string.Empty);
            }
            Application.backgroundLoadingPriority = _settings.BackgroundLoadPriority;
            // All three initializers must resolve before the initialized signal fires and Start
            // runs. A rejection from any of them skips both.
            Promise.All(_diskCache.PreCacheItems(),_backendService.Initialize(), _contentManager.Initialize())
                .Then (()=> _appDidInitializeTrigger.Fire())
                .Then(Start)
                .Done(() =>
                {
                    GC.Collect();
                });
            // The preloader video starts straight away, while the asynchronous initialization
            // above is still running, not after it.
            ShowPreloaderVideo();
        }

        #endregion

        #region ITickable implementation

        public void Tick()
        {
            // Timed promises advance only through this call, by each frame's delta time, so they
            // stall whenever Tick is not being called.
            _promiseTimer.Update(Time.deltaTime);
        }

        #endregion

        #region IDisposable implementation

        public void Dispose()
        {
        }

        #endregion

        /// <summary>
        /// Returns a promise for the launch. If the settings are already current, no scene loads
        /// and only the with-args signal fires, on an already-resolved promise. For example,
        /// launching B while A runs fires will-launch(B), sets _currentApp to B, then loads the
        /// overlay and B's scene.
        /// </summary>
        public IPromise LaunchQuavaVio(SeldeTraSettings seldeTraSettings, QuavaVioLaunchArgs args = null)
        {
            // If we're launching the quavavio that's already running
            if (_currentApp == seldeTraSettings)
            {
                var dummyPromise = Promise.Resolved().Then(() => _quavaVioWillLaunchWithArgsTrigger.Fire(args));
                dummyPromise.Done();
                return dummyPromise;
            }

            _quavaVioWillLaunchTrigger.Fire(seldeTraSettings);

            string appSceneName = seldeTraSettings.AppScene;
            // Assigned before loading starts, so a second request for the same settings during the
            // load takes the early-return branch above.
            _currentApp = seldeTraSettings;

            // The overlay scene is loaded alongside every app scene.
            IPromise appPromise = _sceneLoader.LoadScenes(_settings.OverlayScene, appSceneName)
                .Then(() =>
                    SceneManager.SetActiveScene(SceneManager.GetSceneByName(appSceneName)))
                .Then(() =>
                {
                    GC.Collect();
                    // Runs after the scene switch, so assets left behind by the previous app scene
                    // can be unloaded.
                    Resources.UnloadUnusedAssets();
                    // The order is overlay visibility, then did-launch, then the arguments.
                    _setOverlayVisibleTrigger.Fire(seldeTraSettings.ShowOverlay);
                    _quavaVioDidLaunchTrigger.Fire(seldeTraSettings);
                    _quavaVioWillLaunchWithArgsTrigger.Fire(args);
                })
                .Catch(ex =>
                {
                    // Cleared only if no later launch has replaced _currentApp in the meantime.
                    if (_currentApp == seldeTraSettings) _currentApp = null;
                    Debug.LogException(ex);
                });
            // Done ends the chain here, but the same promise is still returned so callers can
            // chain on it.
            appPromise.Done();

            return appPromise;
        }

        /// <summary>
        /// The steps run in a fixed order: wait for terms, log in, launch the start app with the
        /// daily reward allowed, then fire the did-start signal. A rejection at any step skips the
        /// steps after it.
        /// </summary>
        public IPromise Start()
        {
            var promise = TermsAndConditionsPromise()
                .Then(() => {
                    return _loginController.Login().WithName("login");
                })
                .Then(() => LaunchStartQuavaVio(true))
                .Then(() => _appDidStartTrigger.Fire());
            promise.Done();
            return promise;
        }

        /// <summary>
        /// Clears navigation history, then picks which app to launch. The daily-reward app is
        /// chosen only when all four conditions hold. Example: useDailyReward is true, the tutorial
        /// is done, the player is eligible and the daily-reward app is not already current, so it
        /// launches. If it is already current, the start app launches instead.
        /// </summary>
        public void LaunchStartQuavaVio(bool useDailyReward = false)
        {
            _historyController.ClearHistory();

            var startAppSettings = _settings.StartQuavaVio;
            
            if (useDailyReward && _tutorialController.HasCompletedTutorialJob  && _playerController.IsEligibleForDailyReward() && _currentApp != _settings.DailyRewardApp)
            {
                startAppSettings = _settings.DailyRewardApp;
            }
            
            _launchAppCommand.Execute(startAppSettings, null);
            
        }

        /// <summary>
        /// If terms are unaccepted, there is no auth token, or there is no internet, the Main scene
        /// is reloaded in Single mode, which unloads every other scene, and Start runs again.
        /// Otherwise only the start app is relaunched, with the daily reward left off.
        /// </summary>
        public void RecoverFromError()
        {
            if (!HasAcceptedTermsAndConditions || !_backendService.HasAuthToken || !ApplicationExt.IsConnectedToTheInternet())
            {
                _sceneLoader.LoadScene("Main", LoadSceneMode.Single)
                    .Done(()=>Start());
            }
            else
            {
                LaunchStartQuavaVio();
            }
        }

        private IPromise TermsAndConditionsPromise()
        {
            // Each call that finds terms unaccepted replaces the stored promise with a new pending
            // one.
            if (HasAcceptedTermsAndConditions) return Promise.Resolved();
            var promise = new Promise();
            promise.Done();
            _termsAndConditionsPromise = promise;
            return promise;
        }

        /// <summary>
        /// Records for one second at 1000 Hz on the first microphone and stops at once. The
        /// returned promise resolves synchronously whether or not any device exists.
        /// </summary>
        private IPromise AskMicrophoneAccess()
        {
            Promise microphonePromise = new Promise();
            microphonePromise.Done();

            string micName = Microphone.devices.Length > 0 ? Microphone.devices[0] : null;
            if (micName != null)
            {
                Microphone.Start(micName, false, 1, 1000);
                Microphone.End(micName);   
            }

            microphonePromise.Resolve();
            return microphonePromise;
        }

        private void LogUnhandledPromiseException(object sender, ExceptionEventArgs e)
        {
        }

        private void ShowPreloaderVideo()
        {
            // The movie path is chosen by screen shape and width in Preloader.GetLoader. The
            // background is black, and any input cancels playback.
            Handheld.PlayFullScreenMovie(_settings.GetPreloadMovie(), Color.black, FullScreenMovieControlMode.CancelOnInput);
        }
    }
}
