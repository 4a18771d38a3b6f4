/*
 * Scroller cell for one map location that grows as it nears the screen centre and becomes the
 * focused location there. Construct and OnEnable fill the title and image, and OnDisable frees the
 * texture again. Each LateUpdate reads the cell's horizontal screen fraction, applies the
 * animation curve's value as the holder's scale, and switches the ribbon and button panel on or
 * off at a fixed threshold. It fires LocationFocusSignal when the cell gains focus. The buttons
 * hand the location to MapsMainView for street view or the detail page.
 */
using EnhancedUI.EnhancedScroller;
using CalvaVan.Assets.Scripts.SeldeTra.MapApp;
using CalvaVan.Common;
using CalvaVan.Utils;
using SeldeTra.History;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CalvaVan.SeldeTra.MapApp
{
    public class MapLocationView : EnhancedScrollerCellView
    {
        [SerializeField]
        private TMP_Text _locationTitle;

        [SerializeField]
        private RawImage _locationImage;

        [SerializeField]
        private GameObject _ribbon;

        [SerializeField]
        private RectTransform _holder;

        [SerializeField]
        private GameObject _buttonPanel;

        [SerializeField]
        private float _maxAnimationDistance;

        [SerializeField]
        private AnimationCurve _animationCurve;

        [SerializeField]
        private Button _streetviewButton;

        [Inject]
        private ImageDownloadSpinner _downloadSpinner;
        private MapLocation _location;
        private MapsMainView _mainview;
        private Transform _canvasTransform;

        /// <summary>
        /// True from enable until the cell first passes the focus threshold, so a recycled cell
        /// that is still active fires the focus signal again.
        /// </summary>
        private bool _shouldFocus = true;
        private LocationFocusSignal.Trigger _locationFocusSignal;

        /// <summary>
        /// A cell counts as active only when both the ribbon and the button panel are active in the
        /// hierarchy.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return _ribbon.activeInHierarchy && _buttonPanel.activeInHierarchy;
            }
        }

        [Inject]
        private void Construct(MapLocation location, MapsMainView mainView, LocationFocusSignal.Trigger locationFocusTrigger)
        {
            _location = location;
            _mainview = mainView;
            _locationFocusSignal = locationFocusTrigger;
            UpdateState();
        }

        /// <summary>
        /// OnEnable can run before Construct; UpdateState returns early then because _location is
        /// still null.
        /// </summary>
        private void OnEnable()
        {
            UpdateState();
        }

        void OnDisable()
        {
            _shouldFocus = true;
            // Destroys the texture the image showed, so a disabled cell holds no texture;
            // UpdateState downloads the image again when the cell is enabled.
            Destroy(_locationImage.texture);
            _locationImage.texture = null;
        }

        private void LateUpdate()
        {
            UpdateScale();
        }

        public void SetAsActive(bool asActive)
        {
            // Repeated calls with the same state do nothing, so the signal fires only on a real
            // change to active.
            if (IsActive == asActive)
            {
                return;
            }

            _ribbon.SetActive(asActive);
            _buttonPanel.SetActive(asActive);

            if (asActive)
            {
                _locationFocusSignal.Fire(_location);
            }
        }

        public void OpenStreetView()
        {
            _mainview.ShowStreetView(_location);
        }

        public void OpenDetailPage()
        {
            _mainview.ShowMapLocationDetailPage(_location);
        }

        private void UpdateScale()
        {
            float selectedLocationScreenPos = RectTransformUtility.WorldToScreenPoint(_mainview.SceneCamera, transform.position).x;
            // Example: a cell centre at x = 540 on a 1080-pixel screen gives 0.5, and at x = -600
            // it gives about -0.56.
            float screenPercentage = selectedLocationScreenPos / Screen.width;
            float scale = _animationCurve.Evaluate(screenPercentage);

            // Cells more than half a screen width beyond either edge keep their last scale and
            // active state. The curve is still evaluated before this check.
            if (screenPercentage < -0.5f || screenPercentage > 1.5f)
            {
                return;
            }

            _holder.transform.localScale = Vector3.one * scale;

            // A scale above 0.85 counts as focused, and any lower value clears the ribbon and
            // buttons.
            if (scale > 0.85f)
            {
                // When already active with _shouldFocus set, SetAsActive would return early, so
                // the signal is fired directly.
                if (!IsActive || _shouldFocus)
                {
                    _shouldFocus = false;
                    if (IsActive)
                    {
                        _locationFocusSignal.Fire(_location);
                    }
                    else
                    {
                        SetAsActive(true);
                    }
                }
            }
            else
            {
                if (IsActive)
                {
                    SetAsActive(false);
                }
            }
        }

        private void UpdateState()
        {
            if (_location == null)
            {
                return;
            }

            _downloadSpinner.DownloadTo(_location.ImageUrl, _locationImage);
            _locationTitle.text = _location.Name;

            UpdateScale();

            // A location without street tiles gets a disabled street view button; this method
            // never turns it back on.
            if (_location.StreetBackgrounds.Count == 0)
            {
                _streetviewButton.interactable = false;
            }
        }

        public class Factory : Zenject.Factory<MapLocation, MapLocationView>
        {
        }
    }
}
