/*
 * Binds the scene's daily reward main view as an instance and one shared DailyRewardRewardFactory
 * for injection.
 */
using CalvaVan.Common;
using Zenject;
using UnityEngine;

namespace CalvaVan.SeldeTra.DailyReward
{
    public class DailyRewardInstaller : MonoInstaller
    {
        [SerializeField] private DailyRewardMainView _mainView;

        public override void InstallBindings()
        {
            Container.BindInstance(_mainView);
            Container.Bind<DailyRewardRewardFactory>().AsSingle();
        }
    }
}
