using UnityEngine;
using Zenject;
using CalvaVan.SeldeTra;

namespace CalvaVan.Common.Signals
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
    /// This Signal is called when a QuavaVio has requested to launch
    /// It provides the values the app is initialized with
    ///
    /// **Funnel all App launches through here if possible to keep things always relevant and minmize buggines in the future
    /// </summary>
    public class QuavaVioWillLaunchSignal : Zenject.Signal<CalvaVan.SeldeTra.SeldeTraettings>
    {
        public class Trigger : Zenject.Signal<CalvaVan.SeldeTra.SeldeTraettings>.TriggerBase
        {
        }
    }
    
    /// <summary>
    /// This Signal is called when a QuavaVio has been successfully launched
    /// It provides the values the app is initialized with
    /// </summary>
    public class QuavaVioDidLaunchSignal : Zenject.Signal<CalvaVan.SeldeTra.SeldeTraettings>
    {
        public class Trigger : Zenject.Signal<CalvaVan.SeldeTra.SeldeTraettings>.TriggerBase
        {
        }
    }

    /// <summary>
    /// This Signal is called when an App has successfully laucned with provided Launch Args
    /// This allows us to address app states and notification from elsewhere in the app by firing the this signal
    /// </summary>
    public class QuavaVioDidLaunchWithArgsSignal : Zenject.Signal<QuavaVioLaunchArgs>
    {
        public class Trigger : Zenject.Signal<QuavaVioLaunchArgs>.TriggerBase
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
            Container.BindSignal<QuavaVioWillLaunchSignal>();
            Container.BindTrigger<QuavaVioWillLaunchSignal.Trigger>();
            Container.BindSignal<QuavaVioDidLaunchSignal>();
            Container.BindTrigger<QuavaVioDidLaunchSignal.Trigger>();
            Container.BindSignal<QuavaVioDidLaunchWithArgsSignal>();
            Container.BindTrigger<QuavaVioDidLaunchWithArgsSignal.Trigger>();
            Container.BindSignal<AppErrorSignal>();
            Container.BindTrigger<AppErrorSignal.Trigger>();
            Container.BindSignal<ContentUpdatedSignal>();
            Container.BindTrigger<ContentUpdatedSignal.Trigger>();
            Container.BindSignal<PlayerUpdatedSignal>();
            Container.BindTrigger<PlayerUpdatedSignal.Trigger>();
        }
    }
}
