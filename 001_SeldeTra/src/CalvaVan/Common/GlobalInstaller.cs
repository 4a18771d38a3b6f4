/*
 * Registers app-wide services with the Zenject container. InstallBindings binds prefab-backed
 * singletons, utilities, controllers and the Android back button. It then runs helper methods in
 * sequence for signals, user, overlay, web and video player bindings. Inspector fields supply the
 * prefabs, settings assets and instances. The installer also serves as the ICoroutineProvider,
 * forwarding start and stop calls to its own MonoBehaviour coroutine methods.
 */
using System.Diagnostics;
using JetBrains.Annotations;
using CalvaVan.Cheats;
using CalvaVan.SeldeTra;
using CalvaVan.Utils;
using CalvaVan.UI;
using CalvaVan.HomeOverlay;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;
using UnityToolbag;
using RSG;
using SeldeTra.HomeOverlay;
using SeldeTra.Browser;
using CalvaVan.Common.Signals;
using SeldeTra.ForHireApp;

namespace CalvaVan.Common
{
    /// <summary>
    /// The serialized fields are assigned in the Unity inspector and read by the install methods
    /// below.
    /// </summary>
    internal class GlobalInstaller : MonoInstaller, ICoroutineProvider
    {
        [SerializeField]
        private AppSettings _appSettings;
        
        [SerializeField]
        private VideoPlayer _videoPlayer;
        
		[SerializeField]
		private SoundManager _soundManager;
        
		[SerializeField]
		private PlayerRank.Settings _playerRankSettings;

        [SerializeField]
        private DebugConsole _debugConsole;

        [SerializeField]
        private Texture2D _fallbackTexture;
        
        [SerializeField]
        private GameObject _eventSystem;
        
        [SerializeField]
        private AdController _adController;

        [SerializeField]
        private ImageDownloadSpinner.Settings _imageDownloadSpinnerSettings;

        [SerializeField]
        private AllSeldeTra _allSeldeTra;
        
        public override void InstallBindings()
        {
            // Each prefab is instantiated once under the given GameObject name. Because the
            // binding is NonLazy, it is created when the container starts, even if nothing injects
            // it.
            Container.Bind<EventSystem>().FromPrefab(_eventSystem).WithGameObjectName("[EventSystem]").AsSingle().NonLazy();
            Container.Bind<AdController>().FromPrefab(_adController).WithGameObjectName("[AdController]").AsSingle().NonLazy();
            Container.Bind<SoundManager>().FromPrefab(_soundManager).WithGameObjectName("[SoundManager]").AsSingle().NonLazy();
            // Every consumer of IPromiseTimer shares the one PromiseTimer.
            Container.Bind<IPromiseTimer>().To<PromiseTimer>().AsSingle();
            // Lets non-MonoBehaviour classes run coroutines on this installer's GameObject.
            Container.BindInstance<ICoroutineProvider>(this);
            // Creates a new GameObject named [Dispatcher] and adds the Dispatcher component to it.
            Container.Bind<Dispatcher>().ToSelf().FromGameObject().WithGameObjectName("[Dispatcher]").AsSingle().NonLazy();
            
            // Consumers of ILogger receive Unity's default logger instance.
            Container.Bind<ILogger>().FromInstance(UnityEngine.Debug.logger);

            //Permissions
            Container.BindAllAsSingle<AskMicrophonePermission>().NonLazy();

            //All SeldeTra
            Container.BindInstance(_allSeldeTra);

            //Utils
            Container.Bind<IJsonDeserializer>().To<FullSerializerJsonSerializer>().AsSingle();
            // Both interfaces resolve to FullSerializerJsonSerializer, so one type handles both
            // reading and writing JSON.
            Container.Bind<IJsonSerializer>().To<FullSerializerJsonSerializer>().AsSingle();

            //Services
            Container.Bind<CalvaVan.SeldeTra.Error.ErrorController>().AsSingle().NonLazy();

            //Services - Local
            Container.Bind<SettingsController>().AsSingle();
            // The inspector-assigned settings asset is bound as-is rather than constructed by the
            // container.
            Container.Bind<AppSettings>().FromInstance(_appSettings);

			//In App Browser
			Container.Bind<InlineBrowser>().AsSingle();
			Container.Bind<BrowserController>().AsSingle();

            //Controllers
            Container.BindAllAsSingle<SceneLoader>();
            Container.BindAllAsSingle<AppController>();
			Container.BindAllAsSingle<HomeOverlayController>();
			Container.BindAllAsSingle<CharacterMessageController>();
			// NonLazy bindings are created at container start even if never injected, while the
			// others are created on first request.
			Container.BindAllAsSingle<CooldownController>().NonLazy();
			Container.BindAllAsSingle<AnalyticsController>().NonLazy();
            Container.BindAllAsSingle<JobValidator>().NonLazy();
			
			// Android Back Button
			Container.Bind<IAndroidBackButtonController>().To<AndroidBackButtonController>().AsSingle();
			// The ILateTickable binding makes the container's late-tick loop call
			// AndroidBackButtonController every frame.
			Container.Bind<ILateTickable>().To<AndroidBackButtonController>().AsSingle();
            
            // These helper installers run after the core bindings, in this fixed order.
            InstallSignals();
            InstallUserBindings();
            InstallOverlayBindings();
            InstallWebBindings();
            InstallVideoPlayerBindings();
        }

        /// <summary>
        /// Each signal is paired with its Trigger binding. Listeners subscribe to the signal, and
        /// firing code injects the Trigger.
        /// </summary>
        private void InstallSignals()
        {
            Container.Install<AppSignalsInstaller>();
            Container.Install<InteractionSignalsInstaller>();
            
            Container.BindSignal<CooldownReadySignal>();
            Container.BindTrigger<CooldownReadySignal.Trigger>();

            Container.BindSignal<SeldeTra.EpisodeListenerApp.EpisodeDetectedSignal>();
            Container.BindTrigger<SeldeTra.EpisodeListenerApp.EpisodeDetectedSignal.Trigger>();
            Container.BindSignal<SeldeTra.EpisodeListenerApp.EpisodeDetectionFailedSignal>();
            Container.BindTrigger<SeldeTra.EpisodeListenerApp.EpisodeDetectionFailedSignal.Trigger>();
        }

        private void InstallOverlayBindings()
        {
            // Home Overlay
            Container.BindSignal<SetOverlayVisibleSignal>();
            Container.BindTrigger<SetOverlayVisibleSignal.Trigger>();
            Container.BindSignal<ShowHomeButtonIndicatorSignal>();
            Container.BindTrigger<ShowHomeButtonIndicatorSignal.Trigger>();
        }

        private void InstallWebBindings()
        {
            // Downloaders
            Container.Bind<IAssetDownloader<Sprite>>().To<SpriteDownloader>().AsSingle();
            Container.Bind<IAssetDownloader<Texture2D>>().To<TextureDownloader>().AsSingle();
            // Because of the FallbackTextureId id, only injections that request that id get this
            // texture, not every Texture2D request.
            Container.Bind<Texture2D>().WithId("FallbackTextureId").FromInstance(_fallbackTexture);

            //Image Download Spinner
            Container.BindAllInterfacesAndSelf<ImageDownloadSpinner>().To<ImageDownloadSpinner>().AsTransient();
            Container.Bind<ImageDownloadSpinner.Settings>().FromInstance(_imageDownloadSpinnerSettings);
            
            // Asset Cache
            Container.Bind<UriAssetCache<Promise<Texture2D>>>().AsSingle().WhenInjectedInto<IAssetDownloader<Texture2D>>();
            Container.Bind<UriAssetCache<Promise<Sprite>>>().AsSingle().WhenInjectedInto<IAssetDownloader<Sprite>>();

            // Disk Cache
            Container.Bind<DiskCache>().AsSingle().NonLazy();

            // WWW adapter
            Container.Bind<WWWAdapter>().AsSingle();
        }

        private void InstallVideoPlayerBindings()
        {
            Container.Bind<EpisodeVideo.Factory>().AsSingle();
            Container.Bind<VlogVideo.Factory>().AsSingle();
            // There is no NonLazy here, so the video player prefab is only instantiated when first
            // injected.
            Container.Bind<VideoPlayer>().FromPrefab(_videoPlayer).WithGameObjectName("[VideoPlayer]").AsSingle();
        }

        private void InstallUserBindings()
        {
            Container.Bind<CalvaVan.Common.User.Player>().AsSingle();
            Container.Bind<PlayerRank>().AsSingle();
            // The rank settings object from the inspector is injected wherever PlayerRank.Settings
            // is requested.
            Container.BindInstance(_playerRankSettings);

            Container.Bind<CalvaVan.Common.User.PlayerController>().AsSingle();
            Container.BindAllAsSingle<global::Common.User.ProfileManager>().NonLazy();
        }

        /// <summary>
        /// Calls to this method are removed at compile time unless MM_TESTBUILD is defined.
        /// </summary>
        [Conditional("MM_TESTBUILD")]
        private void InstallTestBuildBindings()
        {
            Container.Bind<DebugConsole>().FromPrefab(_debugConsole).WithGameObjectName("[DebugConsole]").AsSingle().NonLazy();
            Container.Bind<CheatInstaller>().AsSingle().NonLazy();
        }

        /// <summary>
        /// Forwards to MonoBehaviour.StartCoroutine, so routines run on this installer's GameObject
        /// and stop if it is destroyed or deactivated.
        /// </summary>
        Coroutine ICoroutineProvider.StartCoroutine(System.Collections.IEnumerator routine)
        {
            return StartCoroutine(routine);
        }

        void ICoroutineProvider.StopCoroutine(Coroutine routine)
        {
            StopCoroutine(routine);
        }
    }

    /// <summary>
    /// Serializable so that Unity shows and saves these per-app settings inside the installer's
    /// _allSeldeTra field.
    /// </summary>
    [System.Serializable]
    public class AllSeldeTra
    {
        public SeldeTraSettings LaunchApp;
        public SeldeTraSettings ForHireApp;
        public SeldeTraSettings SwordCollectionApp;
        public SeldeTraSettings VideosApp;
        public SeldeTraSettings ContactsApp;
        public SeldeTraSettings CommunityChallengeApp;
        public SeldeTraSettings MapsApp;
        public SeldeTraSettings ShopApp;
        public SeldeTraSettings EpisodeListenerApp;
        public SeldeTraSettings TrophiesApp;
        public SeldeTraSettings SettingsApp;
        public SeldeTraSettings DailyRewardApp;
    }
}
