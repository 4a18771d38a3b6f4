/*
 * Builds a marker for every map location from the repository and pans the map to a location when
 * the focus signal fires. Start creates the markers first and then fixes the pan bounds from the
 * map and viewport sizes. The signal is handled only while the view is enabled. Its handler looks
 * up the marker by id, plays a sound and tweens the map root's anchored position toward that
 * marker.
 */
using System.Linq;
using Common.Content;
using Common.Repositories;
using DG.Tweening;
using UnityEngine;
using Zenject;

namespace SeldeTra.MapApp
{
	public class WorldMapView : MonoBehaviour
	{
		[SerializeField] private RectTransform _viewPort;
		[SerializeField] private RectTransform _worldMapRoot;
		[SerializeField] private RectTransform _markersRoot;
		[SerializeField] private SoundGroup _focusOnLocationSounds;

		private SoundManager _soundManager;
		private LocationFocusSignal _locationFocusSignal;
		private MapLocationRepository _locationRepository;
		private MapLocationItem.Factory _mapLocationFactory;

		private MapLocationItem[] _locations;
		private Vector3 _minClamp;
		private Vector3 _maxClamp;

		[Inject]
		public void Construct(LocationFocusSignal locationFocusSignal, MapLocationRepository locationRepository, MapLocationItem.Factory mapLocationFactory, SoundManager soundManager)
		{
			_locationFocusSignal = locationFocusSignal;
			_locationRepository = locationRepository;
			_mapLocationFactory = mapLocationFactory;
			_soundManager = soundManager;
		}

		private void Start()
		{
			UpdateMarkers();
			// The bounds are half the map size minus half the viewport size, mirrored. A 4000x2000
			// map in a 1000x500 viewport gives a minimum of (-1500,-750) and a maximum of
			// (1500,750).
			_minClamp = -(_worldMapRoot.rect.size / 2f) + _viewPort.rect.size / 2f;
			_maxClamp = _minClamp * -1f;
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
			// Old markers are cleared before new ones are created, so calling this again does not
			// duplicate them.
			_markersRoot.DestroyAllChildren();

			var locations = _locationRepository
				.GetAllLocations()
				.ToArray();

			if (locations.Length <= 0)
			{
				return;
			}

			_locations = new MapLocationItem[locations.Length];

			for (var i = 0; i < locations.Length; i++)
			{
				var mapLocationItem = _mapLocationFactory.Create(locations[i]);
				var mapLocationItemRectTransform = mapLocationItem.GetComponent<RectTransform>();

				mapLocationItemRectTransform.SetParent(_markersRoot, false);
				mapLocationItemRectTransform.anchoredPosition = locations[i].LandmarkPosition;
				_locations[i] = mapLocationItem;
			}
		}

		private void HandleLocationFocus(MapLocation mapLocation)
		{
			var targetMarker = _locations.FirstOrDefault(m => m.Id == mapLocation.Id);

			if (targetMarker == null)
			{
				return;
			}

			_soundManager.PlaySfx(_focusOnLocationSounds.GetClip(), 1f);

			// Negating the marker's position in map-root space gives the offset that brings the
			// marker to the root's local origin; Clamp then limits it to the bounds set in Start.
			var targetPosition = -this._worldMapRoot.InverseTransformPoint(targetMarker.transform.position);

			targetPosition = targetPosition.Clamp(this._minClamp, this._maxClamp);

			this._worldMapRoot
				.DOAnchorPos(targetPosition, .5f)
				.SetEase(Ease.OutQuint)
				.SetId(this);
		}
	}
}
