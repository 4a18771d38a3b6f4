/*
 * Zenject installer for the map app scene. It binds the main view instance, LocationFocusSignal
 * and its trigger, and prefab factories for the app's spawned views. Each factory's type list must
 * match the Factory class declared in its component and the leading parameters of that component's
 * Construct. Otherwise Zenject cannot pass the arguments at Create.
 */
using CalvaVan.Assets.Scripts.SeldeTra.MapApp;
using CalvaVan.Common;
using CalvaVan.SeldeTra.MapApp;
using UnityEngine;
using Zenject;

namespace CalvaVan.SeldeTra.SwordCollectionApp
{
    public class MapsAppInstaller : MonoInstaller
    {
        [SerializeField]
        private MapsMainView _mainView;
        [SerializeField]
        private MapLocationView _mapLocationView;
        [SerializeField]
        private ContactRelatedView _contactRelatedView;
        [SerializeField]
        private StreetViewPart _streetViewPart;
        [SerializeField]
        private StreetViewItem _streetViewItem;
        [SerializeField]
        private MapLocationItem _mapLocationItem;

        public override void InstallBindings()
        {
            Container.BindInstance(_mainView);
            // WorldMapView subscribes to this signal to pan the map onto a location.
            Container.BindSignal<LocationFocusSignal>();
            Container.BindTrigger<LocationFocusSignal.Trigger>();
            Container.BindFactory<Character, ContactRelatedView, ContactRelatedView.Factory>()
                .FromPrefab(_contactRelatedView);
            Container.BindFactory<string, StreetViewPart, StreetViewPart.Factory>()
                .FromPrefab(_streetViewPart);
            // The argument order is string, uint, bool, which is the image location, item id and
            // static flag that StreetView passes to Create.
            Container.BindFactory<string, uint, bool, StreetViewItem, StreetViewItem.Factory>()
                .FromPrefab(_streetViewItem);
            Container.BindFactory<MapLocation, MapLocationItem, MapLocationItem.Factory>()
                .FromPrefab(_mapLocationItem);
            Container.BindFactory<MapLocation, MapLocationView, MapLocationView.Factory>()
                .FromPrefab(_mapLocationView);
        }
    }
}
