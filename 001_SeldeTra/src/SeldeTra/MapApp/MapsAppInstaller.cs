/*
 * Registers the maps app with the Zenject container: the main view instance, the location focus
 * signal with its trigger, and a prefab-based factory for each spawned view. The factory parameter
 * types are what the views' Construct methods receive, e.g. MapLocationView gets a MapLocation and
 * StreetViewItem gets an image string, an item id and a static flag, so both sides must change
 * together.
 */
using UnityEngine;
using Zenject;
using Common;
using Common.Repositories;
using Common.Content;
using SeldeTra.ContactsApp;

namespace SeldeTra.MapApp {
	public class MapsAppInstaller : MonoInstaller {

		[SerializeField]
		MapsMainView _mainView;

		[SerializeField]
		MapLocationView _mapLocationView;

		[SerializeField]
		ContactRelatedView _contactRelatedView;

		[SerializeField]
		StreetViewPart _streetViewPart;

		[SerializeField]
		StreetViewItem _streetViewItem;

		[SerializeField]
		MapLocationItem _mapLocationItem;

		public override void InstallBindings(){
			Container.BindInstance(_mainView);
			Container.BindSignal<LocationFocusSignal>();
			Container.BindTrigger<LocationFocusSignal.Trigger>();

			Container.BindFactory<Character, ContactRelatedView, ContactRelatedView.Factory>()
				.FromPrefab(_contactRelatedView);

			Container.BindFactory<string, StreetViewPart, StreetViewPart.Factory>()
				.FromPrefab(_streetViewPart);

			Container.BindFactory<string, uint, bool, StreetViewItem, StreetViewItem.Factory>()
				.FromPrefab(_streetViewItem);

			Container.BindFactory<MapLocation, MapLocationItem, MapLocationItem.Factory>()
				.FromPrefab(_mapLocationItem);

			Container.BindFactory<MapLocation, MapLocationView, MapLocationView.Factory>()
				.FromPrefab(_mapLocationView);
		}
	}
}
