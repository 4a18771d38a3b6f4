/*
 * Routes the maps app between its pages. The world map lives in the main page group, while street
 * view, the location carousel and location detail are overlay pages. The Show methods switch the
 * overlay page and then hand the location to the matching view, some playing a sound first. Start
 * plays an intro in which a graphic scales up and fades while the map grows from 0.3 to full size.
 * A launch carrying a known location id completes that intro at once and opens the carousel on
 * that location.
 */
using CalvaVan.UI;
using UnityEngine;
using Zenject;
using Common.Content;
using Common.Repositories;
using UnityEngine.UI;
using DG.Tweening;

namespace SeldeTra.MapApp {
	public class MapsMainView : MonoBehaviour {

		[SerializeField]
		Camera _sceneCamera;

		[SerializeField]
		PageGroup _pageGroup;

		[SerializeField]
		PageGroup _overlayPageGroup;

		[SerializeField]
		Page _mapsPage;

		[SerializeField]
		Page _streetViewPage;

		[SerializeField]
		Page _locationsPage;

		[SerializeField]
		MapLocationPageView _locationPageView;

		[SerializeField]
		Page _locationDetailPage;

		[SerializeField, Space(20)]
		StreetView _streetView;

		[SerializeField]
		Graphic _introZoomGraphic;

		[SerializeField]
		RectTransform _map;

		[SerializeField]
		MapLocationDetailView _mapLocationDetailView;

		[SerializeField, Header("Sounds")]
		SoundGroup _showStreetViewSounds;

		[SerializeField]
		SoundGroup _showLocationDetailPageSounds;
		
		SoundManager _soundManager;

		MapLocationRepository _locationRepository;

		MapLocationViewedSignal.Trigger _mapLocationViewedTrigger;

		public Camera SceneCamera {
			get {return _sceneCamera; }
		}

		[Inject]
		void Construct(MapLocationRepository locationRepository, MapLocationViewedSignal.Trigger mapLocationViewedTrigger, SoundManager soundManager) {
			_locationRepository = locationRepository;
			_mapLocationViewedTrigger = mapLocationViewedTrigger;
			_soundManager = soundManager;
		}

		void Start() {
			FadeIntro();
		}

		public void OnLoadedAppWithArgs(QuavaVioLaunchArgs appLaunchArgs) {
			// Launch arguments of any other type are ignored.
			MapAppLaunchArgs mapAppLaunchArgs = appLaunchArgs as MapAppLaunchArgs;
			if(mapAppLaunchArgs != null){
				MapLocation location = _locationRepository.GetLocationById(mapAppLaunchArgs.LaunchMapId);
				if(location != null){
					// Kill with complete set to true finishes the tween whose id is this, running
					// its OnComplete so the intro graphic is hidden before the location shows.
					DOTween.Kill(this, true);
					ShowLocation(location.Id);
				} else {
					Debug.LogWarning("OnLoadedAppWithArgs:: No LocationItem found");
				}
			}
		}

		public void ShowWorldMap() {
			_pageGroup.SetCurrentPage(_mapsPage);
			// HideAll closes every overlay so only the map is left.
			_overlayPageGroup.HideAll();
		}

		public void ShowStreetView(MapLocation location) {
			_soundManager.PlaySfx(_showStreetViewSounds.GetClip());
			_overlayPageGroup.SetCurrentPage(_streetViewPage);
			_streetView.SetStreetView(location);
		}

		public void ShowLocation(uint id){
			_overlayPageGroup.SetCurrentPage(_locationsPage);
			_locationPageView.FocusOn(id);
			_mapLocationViewedTrigger.Fire(id);
		}

		public void ShowLocations(){
			_overlayPageGroup.SetCurrentPage(_locationsPage);
		}

		public void ShowMapLocationDetailPage(MapLocation mapLocation) {
			_soundManager.PlaySfx(_showLocationDetailPageSounds.GetClip());
			_overlayPageGroup.SetCurrentPage(_locationDetailPage);
			_mapLocationDetailView.SetLocation(mapLocation);
		}

		void FadeIntro() {
			_map.localScale = new Vector3(0.3f, 0.3f, 0.3f);
			Sequence sequence = DOTween.Sequence()
				.AppendInterval(0.3f)
				.Append(_introZoomGraphic.transform.DOScale(10, 3f).SetEase(Ease.InQuad))
				.InsertCallback(1.5f, () => {_introZoomGraphic.raycastTarget = false;})
				.Insert(1f, _introZoomGraphic.DOFade(0f, 1.2f).SetEase(Ease.InQuad))
				.Insert(1f, _map.DOScale(Vector3.one, 1.2f).SetEase(Ease.InQuad))
				.OnComplete(() => _introZoomGraphic.gameObject.SetActive(false)).SetId(this);
			// A time scale of 1.3 shortens the 3.3 s sequence to about 2.5 s of real time.
			sequence.timeScale = 1.3f;
			sequence.Play();
		}
	}
}
