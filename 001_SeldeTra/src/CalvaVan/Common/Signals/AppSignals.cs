using Common.User;
using UnityEngine;
using Zenject;

namespace Common.Signals
{
    /// <summary>
    /// This Signal is called when the game finished initializing
    /// It is the first Signal called in the Application lifecycle
    ///
    /// **Listen to this really early to add any servicies or handle other startup operations
    /// </summary>
    public class AppDidInitializeSignal : Zenject.Signal
    {
        public class Trigger : Zenject.Signal.TriggerBase
        {
        }
    }

    /// <summary>
    /// This Signal is called when the game finished loading required servicies
    /// It is the second Signal called in the Application lifecycle
    ///
    /// **Listen to this to get information about when the game is ready to start
    /// </summary>
    public class AppDidStartSignal : Zenject.Signal
    {
        public class Trigger : Zenject.Signal.TriggerBase
        {
        }
    }

    /// <summary>
    /// This Signal is called if any broad errors happen in app that we want to address
    /// </summary>
    public class AppErrorSignal : Zenject.Signal<string>
    {
        public class Trigger : Zenject.Signal<string>.TriggerBase
        {
        }
    }

    /// <summary>
    /// Fired by the UnityBridge when the app goes to the background, returns from it, or quits.
    /// </summary>
    public class AppDidPauseSignal : Zenject.Signal
    {
        public class Trigger : Zenject.Signal.TriggerBase
        {
        }
    }

    public class AppDidResumeSignal : Zenject.Signal
    {
        public class Trigger : Zenject.Signal.TriggerBase
        {
        }
    }

    public class AppWillQuitSignal : Zenject.Signal
    {
        public class Trigger : Zenject.Signal.TriggerBase
        {
        }
    }
}

namespace Common.User
{
    /// <summary>
    /// This signal calls when we recieve new content for the app
    /// It passes the type as a paramas so we can note which repositories should refresh
    /// </summary>
    public class ContentUpdatedSignal : Zenject.Signal<uint>
    {
        public class Trigger : Zenject.Signal<uint>.TriggerBase
        {
        }
    }

    /// <summary>
    /// Fires when player data changes so views can refresh.
    /// </summary>
    public class PlayerUpdatedSignal : Zenject.Signal
    {
        public class Trigger : Zenject.Signal.TriggerBase
        {
        }
    }
}

namespace Common.Signals
{
    /// <summary>
    /// Every signal needs both its signal and its Trigger bound, or injecting the Trigger fails.
    /// </summary>
    public class AppSignalsInstaller : Zenject.Installer
    {
        public override void InstallBindings()
        {
            // Core App Signals
            Container.BindSignal<AppDidInitializeSignal>();
            Container.BindTrigger<AppDidInitializeSignal.Trigger>();
            Container.BindSignal<AppDidStartSignal>();
            Container.BindTrigger<AppDidStartSignal.Trigger>();
            Container.BindSignal<AppErrorSignal>();
            Container.BindTrigger<AppErrorSignal.Trigger>();
            Container.BindSignal<AppDidPauseSignal>();
            Container.BindTrigger<AppDidPauseSignal.Trigger>();
            Container.BindSignal<AppDidResumeSignal>();
            Container.BindTrigger<AppDidResumeSignal.Trigger>();
            Container.BindSignal<AppWillQuitSignal>();
            Container.BindTrigger<AppWillQuitSignal.Trigger>();
            Container.BindSignal<CooldownReadySignal>();
            Container.BindTrigger<CooldownReadySignal.Trigger>();
            Container.BindSignal<ContentUpdatedSignal>();
            Container.BindTrigger<ContentUpdatedSignal.Trigger>();
            Container.BindSignal<PlayerUpdatedSignal>();
            Container.BindTrigger<PlayerUpdatedSignal.Trigger>();
        }
    }
}
