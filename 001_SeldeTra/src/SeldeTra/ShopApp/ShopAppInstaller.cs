/*
 * Registers the shop bindings with Zenject: ShopController through BindAllAsSingle, the main view
 * and random-sword carousel as existing scene instances, and prefab-backed factories for the item
 * views.
 */
using Common.Content;
using CalvaVan.Utils;
using Zenject;

namespace SeldeTra.ShopApp
{
  public class ShopAppInstaller : MonoInstaller
  {
    [UnityEngine.SerializeField]
    private ShopMainView _mainView;
    [UnityEngine.SerializeField]
    private ShopSwordView _shopSwordItem;
    [UnityEngine.SerializeField]
    private ShopChestView _shopChestItem;
    [UnityEngine.SerializeField]
    private ShopSprayView _shopSprayItem;
    [UnityEngine.SerializeField]
    private ShopRandomSword _randomSword;
    [UnityEngine.SerializeField]
    private ShopRandomSwordCarousel _randomSwordCarousel;

    /// <summary>
    /// The sword, chest, spray and random-sword views are built from prefabs through their factories, each
    /// taking its content object as the factory argument.
    /// </summary>
    public override void InstallBindings()
    {
      Container.BindAllAsSingle<ShopController>();
      // Binds the serialized scene object itself, so anything injecting ShopMainView receives this
      // instance.
      Container.BindInstance<ShopMainView>(_mainView);

      Container.BindFactory<Sword, ShopSwordView, ShopSwordView.Factory>()
        .FromPrefab(_shopSwordItem);

      Container.BindFactory<RewardCollection, ShopChestView, ShopChestView.Factory>()
        .FromPrefab(_shopChestItem);

      Container.BindFactory<RewardCollectionUpgrade, ShopSprayView, ShopSprayView.Factory>()
        .FromPrefab(_shopSprayItem);

      // Unlike the other factories, this one takes a whole sequence of swords as its argument
      // rather than a single content object.
      Container.BindFactory<System.Collections.Generic.IEnumerable<Sword>, ShopRandomSword, ShopRandomSword.Factory>()
        .FromPrefab(_randomSword);

      // Bound with its own type as the contract, so it resolves as ShopRandomSwordCarousel.
      Container.BindInstance(_randomSwordCarousel);
    }
  }
}
