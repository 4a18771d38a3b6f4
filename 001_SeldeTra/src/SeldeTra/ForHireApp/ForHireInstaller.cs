/*
 * Binds the scene's for-hire objects: the main view and the sword selection view as instances,
 * plus factories that instantiate the serialized prefabs for player job items, adventure job
 * items, sword selection items and reward slots.
 */
using Common.Content;
using SeldeTra.DailyRewardApp;
using SeldeTra.ShopApp;
using UnityEngine;
using Zenject;

namespace SeldeTra.ForHireApp
{
    public class ForHireInstaller : MonoInstaller
    {
        [SerializeField] private ForHireMainView _mainView;
        [SerializeField] private SwordSelectionView _swordSelectionView;
        [SerializeField] private PlayerJobItemView _playerJobItemView;
        [SerializeField] private AdventureJobItemView _adventureJobItemView;
        [SerializeField] private SwordSelectionItem _swordSelectionItemView;
        [SerializeField] private JobRewardPrefab _rewardJobRewardPrefab;

        public override void InstallBindings()
        {
            Container.BindInstance(_mainView);
            Container.BindInstance(_swordSelectionView);

            Container.BindFactory<PlayerJob, PlayerJobItemView, PlayerJobItemView.Factory>().FromPrefab(_playerJobItemView);
            // Instantiates the view prefab but returns its AdventureJobItemController component,
            // passing the job into Construct.
            Container.BindFactory<AdventureJob, AdventureJobItemController, AdventureJobItemController.Factory>().FromPrefab(_adventureJobItemView);
            Container.BindFactory<Sword, SwordSelectionItem, SwordSelectionItem.Factory>().FromPrefab(_swordSelectionItemView);
            Container.BindFactory<JobRewardPrefab, JobRewardPrefab.Factory>().FromPrefab(_rewardJobRewardPrefab);

            // One reward factory is shared in this container, and each item controller uses it to
            // build its reward views.
            Container.Bind<DailyRewardRewardFactory>().AsSingle();
        }
    }
}
