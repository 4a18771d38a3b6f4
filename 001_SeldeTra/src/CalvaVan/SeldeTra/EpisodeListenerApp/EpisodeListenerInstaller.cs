/*
 * Binds the inspector-assigned main view and AcrCloudListener instances, plus a single shared
 * EpisodeListenerController, into the Zenject container.
 */
using Zenject;
using UnityEngine;


namespace CalvaVan.SeldeTra.EpisodeListenerApp
{
    public class EpisodeListenerInstaller : MonoInstaller
    {
        [SerializeField]
        private EpisodeListenerMainView _mainView;

        [SerializeField]
        private AcrCloudListener _acrListener;

        public override void InstallBindings()
        {
            Container.BindInstance(_mainView);
            Container.BindInstance(_acrListener);
            // AsSingle gives the view and TimedListener the same controller, and so the same
            // detected-episode state.
            Container.Bind<EpisodeListenerController>().AsSingle();
        }
    }
}
