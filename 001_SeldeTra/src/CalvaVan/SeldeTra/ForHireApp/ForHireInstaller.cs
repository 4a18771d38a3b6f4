/*
 * Scene installer that binds the scene's main view and sword selection view as instances. It also
 * binds factories that instantiate the item prefabs for player jobs, adventure jobs and swords,
 * injecting the model object passed to Create.
 */
using CalvaVan.SeldeTra.DailyReward;
using UnityEngine;
using Zenject;

namespace CalvaVan.SeldeTra.ForHireApp
{
    public class ForHireInstaller : MonoInstaller
    {
        [SerializeField]
        private ForHireMainView _mainView;
        [SerializeField]
        private SwordSelectionView _swordSelectionView;
        [SerializeField]
        private PlayerJobItemView _playerJobItemView;
        [SerializeField]
        private AdventureJobItemView _adventureJobItemView;
        [SerializeField]
        private SwordSelectionItem _swordSelectionItemView;

        public override void InstallBindings()
        {
            Container.BindInstance(_mainView);
            Container.BindInstance(_swordSelectionView);

            Container
                .BindFactory<PlayerJob, PlayerJobItemView, PlayerJobItemView.Factory>()
                .FromPrefab(_playerJobItemView);

            // Zenject instantiates the item view prefab and returns its
            // AdventureJobItemController, so that prefab must carry the component.
            Container
                .BindFactory<AdventureJob, AdventureJobItemController, AdventureJobItemController.Factory>()
                .FromPrefab(_adventureJobItemView);

            Container
                .BindFactory<Sword, SwordSelectionItem, SwordSelectionItem.Factory>()
                .FromPrefab(_swordSelectionItemView);

            // Bound as a single instance; each adventure item controller uses it to build its
            // reward views.
            Container.Bind<DailyRewardRewardFactory>().AsSingle();
        }
    }
}
