/*
 * Pans and zooms a map by drag and pinch. A drag moves the content by the pointer delta, converted
 * from screen pixels to canvas units. The last delta becomes a velocity that Update keeps
 * applying, decayed by the inertia factor, while no touch or mouse button is down. Snap rounds the
 * position to a multiple of Diameter once the speed is at or below minVelocityMag. Up to two
 * pointers are tracked for pinch zoom, which changes content size and scale together between the
 * min and max zoom.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

namespace SeldeTra.MapApp {
	public class MapZoomController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler, IEndDragHandler {

		[Header("Zoom")]
		[SerializeField]
		RectTransform _content;
		[SerializeField]
		float _minZoom, _maxZoom;
		[SerializeField]
		float _zoomThreshold;

		[SerializeField]
		[Header("Velocity")]
		float _velocityScaleSpeed, _velocityScaleThreshold;

		[Space(20)]
		[SerializeField]
		float _intertia;


		Vector3 _velocity;

		RectTransform _canvas;

		public float Diameter;

		[SerializeField]
		float minVelocityMag = 5f;

		float _sizeFactor;

		float _currentZoom = 1f;

		/// <summary>
		/// Finger id plus one; zero means no finger is tracked.
		/// </summary>
		int _touchZeroId, _touchOneId;

		void Start(){
			_canvas = GetComponentInParent<Canvas>().transform as RectTransform;
			// The content becomes a Diameter square, and that width is the size for zoom 1; Zoom
			// clamps sizes to _minZoom and _maxZoom times this factor.
			_content.sizeDelta = new Vector2(Diameter, Diameter);
			_sizeFactor = _content.sizeDelta.x;
			if(_minZoom == 0 || _maxZoom == 0){
				Debug.LogWarning("A zoom level is still set to 0");
			}
		}

		void Update(){
			if(_velocity != Vector3.zero && (Input.touchCount == 0 && !Input.GetMouseButton(0))){
				// Each frame removes inertia times deltaTime of the velocity, e.g. inertia 5 at 60
				// fps removes about 8 percent per frame.
				_velocity -= _velocity * _intertia * Time.deltaTime;
				_content.localPosition += _velocity;
				Snap();
			}
			VelocityScale();
		}

		public void OnPointerDown(PointerEventData eventData){
			int pointerId = eventData.pointerId + 1;
			if(_touchZeroId == 0){
				_touchZeroId = pointerId;
			} else if(_touchOneId == 0){
				_touchOneId = pointerId;
			}
			// A new press stops any coasting.
			_velocity = Vector3.zero;
		}

		public void OnPointerUp(PointerEventData eventData){
			// A tap without a drag gets no OnEndDrag, so its slot is freed here.
			ReleaseTouch(eventData.pointerId);
		}

		public void OnDrag(PointerEventData eventData){
			// While touches are down, only the pointer whose id matches the first touch's finger
			// id pans, so a second finger adds no delta of its own.
			if(Input.touchCount > 0 && Input.GetTouch(0).fingerId != eventData.pointerId){
				return;
			}
			// Pixels times the canvas-to-screen ratio, e.g. a 10 px delta on a 1080-wide screen
			// with a 2160-wide canvas moves 20 units.
			_velocity = new Vector3(eventData.delta.x * (_canvas.sizeDelta.x / Screen.width), 
				eventData.delta.y * (_canvas.sizeDelta.y / Screen.height));
			_content.localPosition += _velocity;
			if(Input.touchCount < 2){
				return;
			}
			CalculateZoomFromTouch();
		}		

		public void OnEndDrag(PointerEventData eventData){
			_velocity = new Vector3(eventData.delta.x * (_canvas.sizeDelta.x / Screen.width), 
				eventData.delta.y * (_canvas.sizeDelta.y / Screen.height));
			ReleaseTouch(eventData.pointerId);
			Snap();
		}

		void ReleaseTouch(int pointerId){
			if(_touchZeroId == pointerId + 1){
				// Releasing the first finger moves the second into the first slot.
				_touchZeroId = _touchOneId;
				_touchOneId = 0;
			} else if(_touchOneId == pointerId + 1){
				_touchOneId = 0;
			}
		}

		void Snap(){
			// Faster movement keeps coasting, and Update calls Snap again each frame until it has
			// slowed.
			if(_velocity.magnitude > minVelocityMag){
				return;
			}
			// Half a Diameter in the direction of travel is added before rounding, e.g. Diameter
			// 100 and x 30 moving right gives round(0.8) = 1, so the end x is 100.
			Vector3 velocity = _velocity.normalized * Diameter * 0.5f;
			Vector3 end = new Vector3(Mathf.Round((_content.transform.localPosition.x + velocity.x)/Diameter) * Diameter,
				Mathf.Round((_content.transform.localPosition.y + velocity.y) / Diameter) * Diameter);
			_velocity = Vector3.zero;
			_content.transform.DOLocalMove(end, .5f);
		}

		void VelocityScale() {
			if(_velocityScaleSpeed == 0){
				return;
			}
			// Lerp clamps its factor to 0..1, so t runs from 0 to 0.5: zero up to the threshold,
			// then 0.005 per unit above it, e.g. 50 over gives 0.25.
			float t = Mathf.Lerp(0, .5f, (_velocity.magnitude - _velocityScaleThreshold) * 0.01f);
			// How far the current zoom is above the target of 1 - t; Zoom then moves the size by
			// this gap times the speed.
			float delta = _currentZoom - (1f - t);
			Zoom(delta * _velocityScaleSpeed, Vector2.zero);
		}

		void CalculateZoomFromTouch(){
			Touch zero = Input.GetTouch(GetTouchByPointerID(_touchZeroId - 1));
			Touch one = Input.GetTouch(GetTouchByPointerID(_touchOneId - 1));
			Vector2 midpoint = (zero.position + one.position) * 0.5f;
			Vector2 zeroPrev = zero.position - zero.deltaPosition;
			Vector2 onePrev = one.position - one.deltaPosition;
			float prevTouchDeltaMag = (zeroPrev - onePrev).magnitude;
			float touchDeltaMag = (zero.position - one.position).magnitude;
			// Positive when the fingers move together and negative when they spread; changes
			// smaller than the threshold are ignored.
			float distance = prevTouchDeltaMag - touchDeltaMag;
			if(Mathf.Abs(distance) < _zoomThreshold){
				return;
			}
			Debug.Log(distance);
			Zoom(distance, midpoint);
		}

		void Zoom(float delta, Vector2 pivot){
			Vector3 point = (_content.position - (Vector3)pivot);
			float deltaScale = _content.transform.localScale.x / delta;
			float newZoom = Mathf.Clamp(_content.localScale.x - deltaScale, _minZoom, _maxZoom);
			if(_content.localScale.x != newZoom){
				// When the zoom changes, the content shifts by its offset from the pivot scaled by
				// -delta over its size, in proportion to the size change.
				Vector3 offset = new Vector3(point.x / _content.sizeDelta.x * -delta, point.y / _content.sizeDelta.y * -delta, 0f);
				_content.position += offset;
			}
			Vector2 size = _content.sizeDelta;
			// A positive delta shrinks the size, e.g. size factor 1000, size 1000 and delta 20
			// give size 980 and zoom 0.98.
			size = new Vector2(Mathf.Clamp(size.x - delta, _minZoom * _sizeFactor, _maxZoom * _sizeFactor), 
				Mathf.Clamp(size.y - delta, _minZoom * _sizeFactor, _maxZoom * _sizeFactor));
			_content.sizeDelta = size;
			_currentZoom = size.x * (1 / _sizeFactor);
			_content.localScale = Vector3.one * _currentZoom;
		}

		int GetTouchByPointerID(int id){
			for(int i = 0; i < Input.touchCount; i++){
				if(Input.touches[i].fingerId == id){
					return i;
				}
			}			
			// An id with no matching touch falls back to the first touch.
			return 0;
		}
	}
}
