/*
 * Binds the scene's trophies main view as an instance and binds TrophyView.Factory, so each Create
 * call instantiates the _trophy prefab for the given Trophy.
 */
using Common.Content;
using UnityEngine;
using Zenject;

namespace SeldeTra.TrophiesApp
{
    public class TrophiesAppInstaller : MonoInstaller
    {
        [SerializeField]
        private TrophiesMainView _mainView;

        [SerializeField]
        private TrophyView _trophy;

        public override void InstallBindings()
        {
            Container.BindInstance(_mainView);
            Container.BindFactory<Trophy, TrophyView, TrophyView.Factory>().FromPrefab(_trophy);
        }
    }
}
