using System.Collections;
using System.Diagnostics;
using Common;
using Common.Login;
using HomeOverlay;
using SeldeTra;
using SeldeTra.ErrorApp;
using SeldeTra.SettingsApp;
using SeldeTra.VideoPlayerApp;
using CalvaVan.Cheats;
using CalvaVan.UI;
using CalvaVan.Utils;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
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

    public override void InstallBindings() {
        //
        // App management
        //
        Container.BindAllAsSingle<AppController>();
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
        Container.Bind<IAndroidBackButtonController>()
            .To<AndroidBackButtonController>()
            .AsSingle();

        // This is a second binding to the same concrete type. Each AsSingle binding here may
        // produce its own instance, so the ticked one and the injected one should be checked
        // before the two are merged.
        Container.Bind<ILateTickable>()
            .To<AndroidBackButtonController>()
            .AsSingle();

        // Signals are installed before the overlay bindings, which bind further signals and
        // triggers alongside them.
        InstallSignals();
        InstallOverlayBindings();
        InstallVideoPlayerBindings();
    }

    private void InstallSignals() {
        Container.Install<SeldeTraignalsInstaller>();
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
        Container.Bind<DebugConsole>()
            .FromPrefab(_debugConsole)
            .WithGameObjectName("[DebugConsole]")
            .AsSingle()
            .NonLazy();

        Container.Bind<CheatInstaller>()
            .AsSingle()
            .NonLazy();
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
