/*
 * One card in the location carousel, scaled by its horizontal position on screen. Each LateUpdate
 * maps the card's screen x through an animation curve to a scale. Above 0.85 the ribbon and button
 * panel are shown and a focus signal fires; below that they are hidden. _shouldFocus lets a card
 * that is still active fire focus once more after being re-enabled. Disabling destroys the
 * downloaded texture, and enabling downloads it again.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Common.Content;
using TMPro;
using Common.Download;
using EnhancedUI.EnhancedScroller;
using DG.Tweening;

namespace SeldeTra.MapApp {

	public class MapLocationView : EnhancedScrollerCellView {

		public class Factory : Factory<MapLocation, MapLocationView> {}

		[SerializeField]
		TMP_Text _locationTitle;

		[SerializeField]
		RawImage _locationImage;

		[SerializeField]
		GameObject _ribbon;

		[SerializeField]
		RectTransform _holder;

		[SerializeField]
		GameObject _buttonPanel;

		[SerializeField]
		float _maxAnimationDistance;

		[SerializeField]
		AnimationCurve _animationCurve;

		[SerializeField]
		Button _streetviewButton;

		[Inject]
		ImageDownloadSpinner _downloadSpinner;

		MapLocation _location;

		MapsMainView _mainview;

		Transform _canvasTransform;

		LocationFocusSignal.Trigger _locationFocusSignal;
		
		bool _shouldFocus = true;

		public bool IsActive {
			get { return _ribbon.activeInHierarchy && _buttonPanel.activeInHierarchy; }
		}

		[Inject]
		void Construct(MapLocation location, MapsMainView mainView, LocationFocusSignal.Trigger locationFocusTrigger) {
			_location = location;
			_mainview = mainView;
			_locationFocusSignal = locationFocusTrigger;

			UpdateState();
		}

		void OnEnable(){
			UpdateState();
		}

		void OnDisable() {
			_shouldFocus = true;
			// The texture is destroyed rather than only dropped; UpdateState fetches it again on
			// the next enable.
			Destroy(_locationImage.texture);
			_locationImage.texture = null;
		}

		void LateUpdate() {
			UpdateScale();
		}

		public void SetAsActive(bool asActive) {
			// Returns when both objects already match, so focus fires only on a change from
			// inactive to active.
			if (IsActive == asActive) {
				return;
			}
			_ribbon.SetActive(asActive);
			_buttonPanel.SetActive(asActive);
			if (asActive) {
				_locationFocusSignal.Fire(_location);
			}
		}

		public void OpenStreetView() {
			_mainview.ShowStreetView(_location);
		}

		public void OpenDetailPage() {
			_mainview.ShowMapLocationDetailPage(_location);
		}

		void UpdateScale() {
			// Screen x over screen width: 0 at the left edge and 1 at the right, e.g. x 540 on a
			// 1080-wide screen gives 0.5.
			float screenProgress = RectTransformUtility.WorldToScreenPoint(_mainview.SceneCamera, transform.position).x / Screen.width;
			float scale = _animationCurve.Evaluate(screenProgress);
			// Cards more than half a screen width off either side keep their last scale and state.
			if(screenProgress < -0.5f || screenProgress > 1.5f){
				return;
			}
			_holder.transform.localScale = Vector3.one * scale;
			if(scale > .85f){
				if (!IsActive || _shouldFocus) {
					_shouldFocus = false;
					// An already active card would make SetAsActive return early, so it is
					// focused here.
					if (IsActive) {
						_locationFocusSignal.Fire(_location);
					} else {
						SetAsActive(true);
					}
				}
			} else {
				if (IsActive) {
					SetAsActive(false);
				}
			}
		}

		void UpdateState() {
			if (_location == null) {
				return;
			}
			_downloadSpinner.DownloadTo(_location.ImageUrl, _locationImage);
			_locationTitle.text = _location.Name;
			UpdateScale();
			// A location with no street backgrounds gets a non-interactable street view button;
			// nothing in this class makes it interactable again.
			if(_location.StreetBackgrounds.Count == 0){
				_streetviewButton.interactable = false;
			}
		}
	}
}
