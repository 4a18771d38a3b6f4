/*
 * Runs the map app's top screen: on Start it plays an intro tween that zooms and fades a cover
 * graphic while the map grows from 0.3 to full scale. The base page group holds the world map, and
 * the overlay group switches between street view, the locations list and a location detail page.
 * Each Show method first selects the overlay page and then loads that page's view. Some also play
 * a sound or fire a signal. Launch arguments naming a known location end the intro early and jump
 * to that location. Zenject calls Construct before Start, so every injected service is set before
 * any Show method runs.
 */
using DG.Tweening;
using CalvaVan.Assets.Scripts.SeldeTra.MapApp;
using CalvaVan.Common;
using CalvaVan.Common.Signals;
using CalvaVan.UI;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CalvaVan.SeldeTra.MapApp
{
    public class MapsMainView : MonoBehaviour
    {
        [SerializeField]
        private Camera _sceneCamera;
        [SerializeField]
        private PageGroup _pageGroup;
        [SerializeField]
        private PageGroup _overlayPageGroup;
        [SerializeField]
        private Page _mapsPage;
        [SerializeField]
        private Page _streetViewPage;
        [SerializeField]
        private Page _locationsPage;
        [SerializeField]
        private MapLocationPageView _locationPageView;
        [SerializeField]
        private Page _locationDetailPage;
        [SerializeField, Space(20)]
        private StreetView _streetView;
        [SerializeField]
        private Graphic _introZoomGraphic;
        [SerializeField]
        private RectTransform _map;
        [SerializeField]
        private MapLocationDetailView _mapLocationDetailView;
        [SerializeField, Header("Sounds")]
        private SoundGroup _showStreetViewSounds;
        [SerializeField]
        private SoundGroup _showLocationDetailPageSounds;

        private SoundManager _soundManager;
        private MapLocationRepository _locationRepository;
        private MapLocationViewedSignal.Trigger _mapLocationViewedTrigger;

        public Camera SceneCamera { get { return _sceneCamera; } }

        [Inject]
        private void Construct(
            MapLocationRepository locationRepository,
            MapLocationViewedSignal.Trigger mapLocationViewedTrigger,
            SoundManager soundManager)
        {
            _locationRepository = locationRepository;
            _mapLocationViewedTrigger = mapLocationViewedTrigger;
            _soundManager = soundManager;
        }

        private void Start()
        {
            FadeIntro();
        }

        /// <summary>
        /// Only MapAppLaunchArgs are handled; any other launch argument type leaves the screen as
        /// it is.
        /// </summary>
        public void OnLoadedAppWithArgs(QuavaVioLaunchArgs appLaunchArgs)
        {
            if (appLaunchArgs is MapAppLaunchArgs)
            {
                MapLocation mapLocation = _locationRepository.GetLocationById((appLaunchArgs as MapAppLaunchArgs).LaunchMapId);

                if (mapLocation != null)
                {
                    // The intro sequence is tagged with SetId(this), so this kills it with
                    // complete set to true. The map jumps to its end state at full scale before
                    // the overlay opens, and the intro graphic does not keep covering the location
                    // page.
                    DOTween.Kill(this, true);
                    ShowLocation(mapLocation.Id);
                }
                else
                {
                    Debug.LogWarning("OnLoadedAppWithArgs:: NonLazyBinder LocationItem found");
                }
            }
        }

        /// <summary>
        /// Closing every overlay leaves only the world map page visible.
        /// </summary>
        public void ShowWorldMap()
        {
            _pageGroup.SetCurrentPage(_mapsPage);
            _overlayPageGroup.HideAll();
        }

        public void ShowStreetView(MapLocation location)
        {
            _soundManager.PlaySfx(_showStreetViewSounds.GetClip());
            _overlayPageGroup.SetCurrentPage(_streetViewPage);
            _streetView.SetStreetView(location);
        }

        /// <summary>
        /// The location list is shown scrolled to this id, and listeners of the viewed signal get
        /// the same id.
        /// </summary>
        public void ShowLocation(uint id)
        {
            _overlayPageGroup.SetCurrentPage(_locationsPage);
            _locationPageView.FocusOn(id);
            _mapLocationViewedTrigger.Fire(id);
        }

        public void ShowLocations()
        {
            _overlayPageGroup.SetCurrentPage(_locationsPage);
        }

        public void ShowMapLocationDetailPage(MapLocation mapLocation)
        {
            _soundManager.PlaySfx(_showLocationDetailPageSounds.GetClip());
            _overlayPageGroup.SetCurrentPage(_locationDetailPage);
            _mapLocationDetailView.SetLocation(mapLocation);
        }

        /// <summary>
        /// The timeline in seconds, measured from the start of the sequence: a 0.3 wait, then the
        /// cover scales to 10 from 0.3 to 3.3. Insert places steps at absolute times: from 1.0 to
        /// 2.2 the cover fades out and the map scales from 0.3 to 1. At 1.5 the cover stops taking
        /// raycasts, so the map can be touched while the cover is still fading. When the sequence
        /// completes after 3.3 seconds, the cover object is deactivated.
        /// </summary>
        private void FadeIntro()
        {
            _map.localScale = new Vector3(0.3f, 0.3f, 0.3f);

            DOTween.Sequence()
                .AppendInterval(0.3f)
                .Append(
                    _introZoomGraphic.transform
                        .DOScale(10f, 3f)
                        .SetEase(Ease.InQuad))
                .InsertCallback(1.5f, 
                    () =>
                {
                    _introZoomGraphic.raycastTarget = false;
                })
                .Insert(1.0f,
                        _introZoomGraphic.DOFade(0f, 1.2f)
                            .SetEase(Ease.InQuad))
                .Insert(1.0f,
                        _map.DOScale(Vector3.one, 1.2f)
                            .SetEase(Ease.InQuad))
                .OnComplete(() =>
                {
                    _introZoomGraphic.gameObject.SetActive(false);
                })
                .SetId(this)
                .Play();
        }
    }
}
