/*
 * Clickable map marker for one location, built by its nested Factory from a MapLocation. Construct
 * starts downloading the landmark image into the RawImage that RequireComponent ensures is
 * present. A pointer click hands the location to ShowMapLocationCommand.
 */
using CalvaVan.Common;
using CalvaVan.Utils;
using SeldeTra.History;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace CalvaVan.SeldeTra.MapApp
{
    [RequireComponent(typeof(RawImage))]
    public class MapLocationItem : MonoBehaviour, IPointerClickHandler
    {
        public uint Id
        {
            // Throws if read before Construct has set _mapLocation.
            get { return _mapLocation.Id;  }
        }
        private MapLocation _mapLocation;
        private ShowMapLocationCommand _showMapLocationCommand;

        [Inject]
        private void Construct(MapLocation mapLocation, ImageDownloadSpinner downloadSpinner, ShowMapLocationCommand showMapLocationCommand)
        {
            _mapLocation = mapLocation;
            _showMapLocationCommand = showMapLocationCommand;
            downloadSpinner.DownloadTo(mapLocation.LandmarkImage, GetComponent<RawImage>());
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Clicks that arrive before injection are ignored.
            if (_mapLocation != null)
            {
                _showMapLocationCommand.Execute(_mapLocation);
            }
        }

        public class Factory : Zenject.Factory<MapLocation, MapLocationItem>
        {
        }
    }
}
