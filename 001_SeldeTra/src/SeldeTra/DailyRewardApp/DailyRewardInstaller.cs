/*
 * Registers the scene's daily reward main view as an instance, so components such as Wobble can
 * inject it, and a single shared reward view factory.
 */
using SeldeTra.DailyRewardApp;
using UnityEngine;
using Zenject;

namespace SeldeTra.DailyRewardApp
{
    public class DailyRewardInstaller : MonoInstaller
    {
        [SerializeField]
        private DailyRewardMainView _mainView;

        public override void InstallBindings()
        {
            Container.BindInstance(_mainView);
            Container.Bind<DailyRewardRewardFactory>().AsSingle();
        }        
    }
}
