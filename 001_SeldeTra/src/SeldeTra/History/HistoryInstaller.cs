/*
 * ScriptableObject installer for the history feature. It binds HistoryController and its update
 * signal, then binds four commands to handler methods. LaunchAppCommand goes through
 * LaunchAppCommandHandler, which records each launch in history. The three Show commands reach
 * handlers that build app-specific launch args and fire LaunchAppCommand, so their launches also
 * land in history.
 */
using UnityEngine;
using Zenject;
using CalvaVan.Utils;
using Common.Content;
using LaunchAppCommandHandler = SeldeTra.History.LaunchAppCommandHandler;

namespace SeldeTra.History
{
    [CreateAssetMenu(fileName = "HistoryInstaller", menuName = "Installers/HistoryInstaller")]
    public class HistoryInstaller : ScriptableObjectInstaller
    {
        [SerializeField]
        private SeldeTraSettings _contactAppSettings;

        [SerializeField]
        private SeldeTraSettings _mapAppSettings;

        [SerializeField]
        private SeldeTraSettings _swordsAppSettings;

        /// <summary>
        /// Each handler below gets its own app settings through WhenInjectedInto, because all three
        /// share the SeldeTraSettings type.
        /// </summary>
        public override void InstallBindings()
        {
            // Controllers
            Container.BindAllAsSingle<HistoryController>();
            
            // Signals
            Container.BindSignal<HistoryUpdatedSignal>();
            // HistoryController injects this trigger to fire the signal.
            Container.BindTrigger<HistoryUpdatedSignal.Trigger>();
            
            // Commands
            Container
                .BindCommand<LaunchAppCommand, SeldeTraSettings, QuavaVioLaunchArgs>()
                .To<LaunchAppCommandHandler>((h) => h.LaunchApp) // Method serves as default Execute method for this command
                .AsSingle();

            // Contact app settings, used when the character details handler launches its app.
            Container
                .BindInstance(_contactAppSettings)
                .WhenInjectedInto<ShowCharacterDetailsCommandHandler>();
            // The lambda picks which handler method runs when the command is executed.
            Container
                .BindCommand<ShowCharacterDetailsCommand, Character>()
                .To<ShowCharacterDetailsCommandHandler>((h) => h.ShowContactDetails)
                .AsSingle();

            // Map app settings go only to the map location handler.
            Container
                .BindInstance(_mapAppSettings)
                .WhenInjectedInto<ShowMapLocationCommandHandler>();
            Container
                .BindCommand<ShowMapLocationCommand, MapLocation>()
                .To<ShowMapLocationCommandHandler>((h) => h.ShowMapLocation)
                .AsSingle();

            // Sword collection app settings go only to the sword details handler.
            Container
                .BindInstance(_swordsAppSettings)
                .WhenInjectedInto<ShowSwordDetailsCommandHandler>();
            Container
                .BindCommand<ShowSwordDetailsCommand, Sword>()
                .To<ShowSwordDetailsCommandHandler>((h) => h.ShowSwordDetails)
                .AsSingle();
        }
    }
}
