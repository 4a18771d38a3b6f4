/*
 * A clickable map marker for one location. When the factory creates it, it starts downloading the
 * location's landmark image into its own RawImage, and a click runs the show-location command with
 * that location.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;
using Common.Content;
using Common.Download;
using SeldeTra.History;

namespace SeldeTra.MapApp {
	[RequireComponent(typeof(RawImage))]
	public class MapLocationItem : MonoBehaviour, IPointerClickHandler {

		public class Factory : Factory<MapLocation, MapLocationItem> {}

		MapLocation _mapLocation;

		ShowMapLocationCommand _showMapLocationCommand;

		public uint Id {
			get { return _mapLocation.Id;}
		}

		[Inject]
		void Construct(MapLocation mapLocation, ImageDownloadSpinner downloadSpinner, ShowMapLocationCommand showMapLocationCommand) {
			_mapLocation = mapLocation;
			_showMapLocationCommand = showMapLocationCommand;
			downloadSpinner.DownloadTo(mapLocation.LandmarkImage, GetComponent<RawImage>());
		}

		public void OnPointerClick(PointerEventData eventData) {
			// A marker with no injected location ignores clicks.
			if (_mapLocation != null) {
				_showMapLocationCommand.Execute(_mapLocation);
			}
		}
	}
}
