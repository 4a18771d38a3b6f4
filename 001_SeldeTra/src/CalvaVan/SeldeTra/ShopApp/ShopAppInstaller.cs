/*
 * Registers the shop screen's dependencies with the Zenject container: the controller, scene views
 * bound as existing instances, and factories that clone serialized prefabs. For each factory, the
 * value passed to Create reaches the clone's injected Construct method.
 */
using CalvaVan.Utils;
using UnityEngine;
using Zenject;

namespace CalvaVan.SeldeTra.ShopApp
{
    public class ShopAppInstaller : MonoInstaller
    {
        [SerializeField]
        ShopMainView _mainView;
        [SerializeField]
        ShopSwordView _shopSwordItem;
        [SerializeField]
        ShopChestView _shopChestItem;
        [SerializeField]
        ShopSprayView _shopSprayItem;

        [SerializeField]
        ShopRandomSword _randomSword;
        [SerializeField]
        ShopRandomSwordCarousel _randomSwordCarousel;

        public override void InstallBindings()
        {
            Container.BindAllAsSingle<ShopController>();
            Container.BindInstance(_mainView);
            // ShopSwordView.Factory.Create(sword) clones this prefab and injects the given sword;
            // the chest, spray and random sword factories below follow the same pattern.
            Container.BindFactory<Common.Sword, ShopSwordView, ShopSwordView.Factory>().FromPrefab(_shopSwordItem);
            Container.BindFactory<RewardCollection, ShopChestView, ShopChestView.Factory>().FromPrefab(_shopChestItem);
            Container.BindFactory<RewardCollectionUpgrade, ShopSprayView, ShopSprayView.Factory>().FromPrefab(_shopSprayItem);
            Container.BindFactory<System.Collections.Generic.IEnumerable<Common.Sword>, ShopRandomSword, ShopRandomSword.Factory>().FromPrefab(_randomSword);
            Container.BindInstance(_randomSwordCarousel);
        }
    }
}
