/*
 * Binds the scene's main view and ACRCloud listener instances for injection, plus one shared
 * EpisodeListenerController for the scene.
 */
using UnityEngine;
using Zenject;

namespace SeldeTra.EpisodeListenerApp
{
    public class EpisodeListenerInstaller : MonoInstaller
    {
        [SerializeField] private EpisodeListenerMainView _mainView;
        [SerializeField] private AcrCloudListener _acrListener;

        public override void InstallBindings()
        {
            Container.BindInstance(_mainView);
            Container.BindInstance(_acrListener);
            Container.Bind<EpisodeListenerController>().AsSingle();
        }
    }
}
