using System.Collections;
using System.Diagnostics;
using Common;
using Common.Browser;
using Common.Download;
using Common.Json;
using Common.Login;
using Common.Signals;
using Common.User;
using GalnoRex;
using GalnoRex.Content;
using GalnoRex.Signals;
using HomeOverlay;
using SeldeTra;
using SeldeTra.ErrorApp;
using SeldeTra.SettingsApp;
using SeldeTra.Tutorial;
using SeldeTra.Tutorial.Sequences;
using SeldeTra.VideoPlayerApp;
#if MM_TESTBUILD
using CalvaVan.Cheats;
#endif
using CalvaVan.UI;
using CalvaVan.Utils;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityToolbag;
using RestSharp;
using RSG;
using Zenject;

/// <summary>
/// Scene-level installer that binds global services, and doubles as the coroutine host for code
/// that is not a MonoBehaviour.
/// </summary>
public class GlobalInstaller : MonoInstaller, ICoroutineProvider {
    [SerializeField]
    private GameObject _eventSystem;

    [SerializeField]
    private AppSettings _appSettings;

    [SerializeField]
    private AllSeldeTra _allSeldeTra;

    [SerializeField]
    private VideoPlayer _videoPlayer;

    [SerializeField]
    private SoundManager _soundManager;

    [SerializeField]
    private DebugConsole _debugConsole;

    [SerializeField]
    private ModalYesNoWindow _modalYesNoWindow;

    [SerializeField]
    private ModalRateWindow _modalRateWindow;

    [SerializeField]
    private VerificationCodeWindow _verificationCodeWindow;

    [SerializeField]
    private BackendSettings _backendSettings;

    [SerializeField]
    private LoginController.Settings _loginSettings;

    [SerializeField]
    private TermsAndPrivacyController.Settings _termsSettings;

    [SerializeField]
    private PlayerRank.Settings _playerRankSettings;

    [SerializeField]
    private TextureDownloader.Settings _textureDownloaderSettings;

    [SerializeField]
    private ImageDownloadSpinner.Settings _imageDownloadSpinnerSettings;

    // Full-screen black cover that the intro tutorial shows while its videos load.
    [SerializeField]
    private GameObject _blackScreen;

    public override void InstallBindings() {
        //
        // App management
        //
        Container.BindAllAsSingle<AppController>();
        Container.BindAllAsSingle<SceneLoader>();
        Container.Bind<IPromiseTimer>().To<PromiseTimer>().AsSingle();
        Container.BindInstance<ICoroutineProvider>(this);
        // Made now, not NonLazy: the repositories (installed before this installer) fetch as soon as they
        // are built, and their answers come back through the dispatcher.
        var dispatcher = new GameObject("[Dispatcher]");
        dispatcher.transform.SetParent(transform, false);
        Container.Bind<Dispatcher>().FromInstance(dispatcher.AddComponent<Dispatcher>());
        // Sends the engine's pause, resume and quit on as app signals.
        Container.Bind<UnityBridge>().FromGameObject().WithGameObjectName("[UnityBridge]").AsSingle().NonLazy();
        // Binds the serialized app list as an instance, so every consumer shares this one object.
        Container.BindInstance(_allSeldeTra);

        //
        // Global Settings
        //
        Container.Bind<AppSettings>()
            .FromInstance(_appSettings);

        //
        // Event System
        //
        Container.Bind<EventSystem>()
            .FromPrefab(_eventSystem)
            .WithGameObjectName("[EventSystem]")
            .AsSingle()
            .NonLazy();

        //
        // Common
        //
        Container.Bind<SoundManager>()
            .FromPrefab(_soundManager)
            .WithGameObjectName("[SoundManager]")
            .AsSingle()
            .NonLazy();

        //
        // UI OVERLAY
        //
        Container.Bind<SettingsController>().AsSingle();

        //
        // Backend, content and login
        //
        Container.Bind<BackendSettings>().FromInstance(_backendSettings);
        Container.Bind<BackendService>().AsSingle();
        Container.Bind<ContentManager>().AsSingle();
        Container.Bind<LoginController>().AsSingle();
        Container.Bind<LoginController.Settings>().FromInstance(_loginSettings);
        Container.Bind<CoppaMailController>().AsSingle();
        Container.Bind<ICountryDetector>().To<CountryDetector>().AsSingle();
        // CloudFrontService points its own client at the CloudFront base path.
        Container.Bind<CloudFrontService>().AsSingle();
        Container.Bind<IRestClient>().FromInstance(new RestClient()).WhenInjectedInto<CloudFrontService>();
        Container.Bind<CountryHelper>().AsSingle();
        Container.Bind<TermsAndPrivacyController>().AsSingle();
        Container.Bind<TermsAndPrivacyController.Settings>().FromInstance(_termsSettings);
        Container.Bind<IInternetReachabilityChecker>().To<InternetReachabilityChecker>().AsSingle();
        Container.Bind<IJsonDeserializer>().To<FullSerializerJsonSerializer>().AsSingle();
        Container.Bind<IJsonSerializer>().To<FullSerializerJsonSerializer>().AsSingle();

        //
        // Tutorial
        //
        // NonLazy, so the controller listens for the login from the start and runs the sequences.
        Container.BindAllAsSingle<TutorialController>().NonLazy();
        Container.Bind<TutorialProgress>().AsSingle();
        Container.BindFactory<HomescreenTutorialSequence, HomescreenTutorialSequence.Factory>();
        Container.BindFactory<JobsTutorialSequence, JobsTutorialSequence.Factory>();
        Container.BindFactory<SwordCollectionTutorialSequence, SwordCollectionTutorialSequence.Factory>();
        Container.BindFactory<SwordCollectionDetailViewedTutorialSequence, SwordCollectionDetailViewedTutorialSequence.Factory>();
        Container.BindFactory<SwordLevelUpTutorialSequence, SwordLevelUpTutorialSequence.Factory>();
        Container.BindFactory<MapsTutorialSequence, MapsTutorialSequence.Factory>();
        Container.BindFactory<MapsTutorialDetailViewedSequence, MapsTutorialDetailViewedSequence.Factory>();
        Container.BindFactory<ContactsTutorialSequence, ContactsTutorialSequence.Factory>();
        Container.BindFactory<ShopTutorialSequence, ShopTutorialSequence.Factory>();
        Container.BindFactory<DailyRewardTutorialSequence, DailyRewardTutorialSequence.Factory>();
        Container.BindFactory<TrophiesTutorialSequence, TrophiesTutorialSequence.Factory>();
        Container.BindFactory<TopBarTutorialSequence, TopBarTutorialSequence.Factory>();
        Container.BindFactory<VlogsTutorialSequence, VlogsTutorialSequence.Factory>();
        Container.BindFactory<EpisodeTutorialSequence, EpisodeTutorialSequence.Factory>();
        Container.BindFactory<EpisodeListenerTutorialSequence, EpisodeListenerTutorialSequence.Factory>();
        Container.BindFactory<EpisodeListenerDetectFailTutorialSequence, EpisodeListenerDetectFailTutorialSequence.Factory>();
        Container.BindFactory<CommunityGameTutorialSequence, CommunityGameTutorialSequence.Factory>();
        Container.BindFactory<TutorialController, IntroTutorialSequence, IntroTutorialSequence.Factory>();
        Container.BindInstance(_blackScreen).WhenInjectedInto<IntroTutorialSequence>();

        // BindAllAsSingle is used so each interface the controller implements resolves to the same
        // single instance.
        Container.BindAllAsSingle<CharacterMessageController>();

        // NonLazy builds the error controller at startup, even if nothing injects it.
        Container.BindAllAsSingle<ErrorController>()
            .NonLazy();

        // The factory takes a parent Transform and the window parameters, and builds the window
        // from the prefab.
        Container.BindFactory<Transform, ModalYesNoWindow.Params, ModalYesNoWindow, ModalYesNoWindow.Factory>()
            .FromPrefab(_modalYesNoWindow);

        Container.BindFactory<Transform, ModalRateWindow, ModalRateWindow.Factory>()
            .FromPrefab(_modalRateWindow);

        Container.BindFactory<VerificationCodeWindow, VerificationCodeWindow.Factory>()
            .FromPrefab(_verificationCodeWindow);

        //
        // Android Back button handling
        //
        // One instance serves both IAndroidBackButtonController and ILateTickable.
        Container.BindAllAsSingle<AndroidBackButtonController>();

        // Signals are installed before the overlay bindings, which bind further signals and
        // triggers alongside them.
        InstallSignals();
        InstallUserBindings();
        InstallWebBindings();
        InstallOverlayBindings();
        InstallVideoPlayerBindings();
    }

    private void InstallSignals() {
        Container.Install<SeldeTraSignalsInstaller>();
        Container.Install<AppSignalsInstaller>();
        Container.Install<InteractionSignalsInstaller>();
        Container.Install<GalnoRexSignalsInstaller>();
        Container.Install<Dalton.DaltonInstaller>();
    }

    private void InstallUserBindings() {
        Container.Bind<Player>().AsSingle();
        Container.Bind<PlayerRank>().AsSingle();
        Container.BindInstance(_playerRankSettings);

        Container.Bind<PlayerController>().AsSingle();
        Container.Bind<CalvaVan.SeldeTra.SwordCollectionApp.SwordAppController>().AsSingle();
        Container.BindAllAsSingle<ProfileManager>().NonLazy();
        Container.BindAllAsSingle<CooldownController>().NonLazy();
    }

    private void InstallWebBindings() {
        Container.Bind<IAssetDownloader<Texture2D>>().To<TextureDownloader>().AsSingle();
        Container.Bind<TextureDownloader.Settings>().FromInstance(_textureDownloaderSettings);

        Container.BindAllInterfacesAndSelf<ImageDownloadSpinner>().To<ImageDownloadSpinner>().AsTransient();
        Container.Bind<ImageDownloadSpinner.Settings>().FromInstance(_imageDownloadSpinnerSettings);

        Container.Bind<UriAssetCache<Promise<Texture2D>>>().AsSingle().WhenInjectedInto<IAssetDownloader<Texture2D>>();
        Container.Bind<DiskCache>().AsSingle().NonLazy();
        Container.Bind<WWWAdapter>().AsSingle();

        // In-app browser
        Container.Bind<InlineBrowser>().AsSingle();
        Container.Bind<BrowserController>().AsSingle();
    }

    private void InstallOverlayBindings() {
        Container.BindAllAsSingle<HomeOverlayController>();

        Container.BindCommand<SetOverlayVisibleCommand, bool>()
            .To<HomeOverlayController>(controller => controller.SetVisible)
            .AsSingle();

        Container.BindSignal<ShowHomeButtonIndicatorSignal>();
        Container.BindTrigger<ShowHomeButtonIndicatorSignal.Trigger>();
    }

    private void InstallVideoPlayerBindings() {
        Container.Bind<VideoPlayer>()
            .FromPrefab(_videoPlayer)
            .WithGameObjectName("[VideoPlayer]")
            .AsSingle();

        Container.BindAllAsSingle<VideoController>();
    }

    /// <summary>
    /// With Conditional, calls to this method are compiled out unless MM_TESTBUILD is defined.
    /// </summary>
    [Conditional("MM_TESTBUILD")]
    private void InstallTestBuildBindings() {
#if MM_TESTBUILD
        Container.Bind<DebugConsole>()
            .FromPrefab(_debugConsole)
            .WithGameObjectName("[DebugConsole]")
            .AsSingle()
            .NonLazy();

        Container.Bind<CheatInstaller>()
            .AsSingle()
            .NonLazy();
#endif
    }

    /// <summary>
    /// Explicit implementation that forwards to MonoBehaviour.StartCoroutine, so the routine lives
    /// as long as this installer's GameObject.
    /// </summary>
    Coroutine ICoroutineProvider.StartCoroutine(IEnumerator routine) {
        return StartCoroutine(routine);
    }

    void ICoroutineProvider.StopCoroutine(Coroutine routine) {
        StopCoroutine(routine);
    }
}
