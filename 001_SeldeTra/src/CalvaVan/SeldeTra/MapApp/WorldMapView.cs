/*
 * Places one marker for each repository location on the world map when the view starts. On
 * LocationFocusSignal, it pans the map toward the matching marker with a 0.5-second tween. Pan
 * limits are calculated once in Start from the map and viewport sizes. A focus request is ignored
 * when no marker has the requested id.
 */
using DG.Tweening;
using System.Linq;
using CalvaVan.Assets.Scripts.SeldeTra.MapApp;
using CalvaVan.Common;
using UnityEngine;
using Zenject;

namespace CalvaVan.SeldeTra.MapApp
{
    public class WorldMapView : MonoBehaviour
    {
        [SerializeField]
        private RectTransform _viewPort;
        [SerializeField]
        private RectTransform _worldMapRoot;
        [SerializeField]
        private RectTransform _markersRoot;
        [SerializeField]
        private SoundGroup _focusOnLocationSounds;

        private SoundManager _soundManager;
        private LocationFocusSignal _locationFocusSignal;
        private MapLocationRepository _locationRepository;
        private MapLocationItem.Factory _mapLocationFactory;
        /// <summary>
        /// Is only assigned when the repository returned at least one location. Its order follows
        /// the repository's.
        /// </summary>
        private MapLocationItem[] _locations;
        private Vector3 _minClamp;
        private Vector3 _maxClamp;

        [Inject]
        public void Construct(
            LocationFocusSignal locationFocusSignal,
            MapLocationRepository locationRepository,
            MapLocationItem.Factory mapLocationFactory,
            SoundManager soundManager)
        {
            _locationFocusSignal = locationFocusSignal;
            _locationRepository = locationRepository;
            _mapLocationFactory = mapLocationFactory;
            _soundManager = soundManager;
        }

        private void Start()
        {
            UpdateMarkers();

            // These limits keep the map edges from entering the viewport. For example, a 4000 by
            // 3000 map in a 1000 by 800 viewport gives limits of (-1500, -1100) and (1500, 1100).
            // Changing either size after Start has no effect on them.
            _minClamp = -(_worldMapRoot.rect.size / 2) + _viewPort.rect.size / 2;
            _maxClamp = _minClamp * -1;
        }

        private void OnEnable()
        {
            _locationFocusSignal.Event += HandleLocationFocus;
        }

        private void OnDisable()
        {
            _locationFocusSignal.Event -= HandleLocationFocus;
        }

        private void UpdateMarkers()
        {
            _markersRoot.DestroyAllChildren();

            var mapLocations = _locationRepository.GetAllLocations().ToArray();

            if (mapLocations.Length > 0)
            {
                _locations = new MapLocationItem[mapLocations.Length];

                for (int i = 0; i < mapLocations.Length; i++)
                {
                    var marker = _mapLocationFactory.Create(mapLocations[i]);
                    var rect = marker.GetComponent<RectTransform>();
                    rect.SetParent(_markersRoot, false);
                    // A marker's anchored position is its location's LandmarkPosition, measured
                    // under _markersRoot.
                    rect.anchoredPosition = mapLocations[i].LandmarkPosition;

                    _locations[i] = marker;
                }
            }
        }

        private void HandleLocationFocus(MapLocation mapLocation)
        {
            var item = _locations.FirstOrDefault(m => m.Id == mapLocation.Id);

            if (item == null)
            {
                return;
            }

            _soundManager.PlaySfx(_focusOnLocationSounds.GetClip());

            // The marker's position in the map root's local space is negated. Anchoring the root
            // at that offset moves the marker to where the root's origin point was. The result is
            // then bounded by the clamp limits.
            var pos = -_worldMapRoot.InverseTransformPoint(item.transform.position);
            pos = pos.Clamp(_minClamp, _maxClamp);

            _worldMapRoot
                .DOAnchorPos(pos, 0.5f)
                .SetEase(Ease.OutQuint)
                .SetId(this);
        }
    }
}
