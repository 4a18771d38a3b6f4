/*
 * Pans, flings, snaps and pinch-zooms a square UI content rect. A drag moves the content by the
 * pointer delta, converted from screen pixels to canvas units. After release, Update keeps
 * applying a decaying velocity, and Snap tweens the content to the nearest multiple of Diameter
 * once the speed is low enough. Two slots hold the first two pointer ids. With two touches down, a
 * drag also measures the change in pinch distance and zooms around the midpoint. Every frame,
 * VelocityScale calls Zoom as well, unless _velocityScaleSpeed is 0.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public class MapZoomController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler, IEndDragHandler
{
    public float Diameter;

    [Header("Zoom")]
    [SerializeField]
    private RectTransform _content;
    [SerializeField]
    private float _minZoom;
    [SerializeField]
    private float _maxZoom;
    [SerializeField]
    private float _zoomThreshold;

    [Header("Velocity")]
    [SerializeField]
    private float _velocityScaleSpeed;
    [SerializeField]
    private float _velocityScaleThreshold;
    [SerializeField, Space(20)]
    private float _intertia;
    [SerializeField]
    private float minVelocityMag = 5f;

    private Vector3 _velocity;
    private RectTransform _canvas;
    private float _sizeFactor;
    private const int NoTouch = int.MinValue;
    private int _touchZeroId = NoTouch;
    private int _touchOneId = NoTouch;
    private float _currentZoom = 1f;

    void Start()
    {
        // The canvas rect turns screen pixels into canvas units. For example, with a canvas 1080
        // wide on a 2160-pixel screen, a 20-pixel drag moves the content 10 units.
        _canvas = (RectTransform)GetComponentInParent<Canvas>().transform;
        _content.sizeDelta = new Vector2(Diameter, Diameter);
        // The size at zoom 1 equals Diameter. Zoom divides by this value and uses it to bound
        // sizeDelta.
        _sizeFactor = _content.sizeDelta.x;

        if (_minZoom == 0 || _maxZoom == 0)
        {
            Debug.LogWarning("A zoom level is still set to 0");
        }
    }

    void Update()
    {
        if (_velocity != Vector3.zero && Input.touchCount == 0 && !Input.GetMouseButton(0))
        {
            // Each frame keeps a 1 - _intertia * deltaTime share of the velocity: with _intertia 5
            // at 0.02 seconds, that is 90 percent. Snap runs every frame but only acts once the
            // speed is at or below minVelocityMag.
            _velocity -= _velocity * _intertia * Time.deltaTime;
            _content.localPosition += _velocity;
            Snap();
        }

        VelocityScale();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        int id = eventData.pointerId;

        // Slots hold pointer ids; NoTouch marks an empty slot.
        if (_touchZeroId == NoTouch)
        {
            _touchZeroId = id;
        }
        else if (_touchOneId == NoTouch)
        {
            _touchOneId = id;
        }

        _velocity = Vector3.zero;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // A tap without a drag gets no OnEndDrag, so its slot is freed here.
        ReleaseTouch(eventData.pointerId);
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Only the first touch moves the content, so the second finger of a pinch does not pan it
        // twice.
        if (Input.touchCount > 0 && Input.GetTouch(0).fingerId != eventData.pointerId)
        {
            return;
        }

        _velocity = new Vector3(eventData.delta.x * (_canvas.sizeDelta.x / Screen.width), eventData.delta.y * (_canvas.sizeDelta.y / Screen.height));
        _content.localPosition += _velocity;

        if (Input.touchCount < 2)
        {
            return;
        }

        CalculateZoomFromTouch();
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // The last drag delta becomes the fling velocity that Update then decays.
        _velocity = new Vector3(eventData.delta.x * (_canvas.sizeDelta.x / Screen.width), eventData.delta.y * (_canvas.sizeDelta.y / Screen.height));

        ReleaseTouch(eventData.pointerId);

        Snap();
    }

    /// <summary>
    /// Releasing slot zero moves slot one's id into slot zero, so the remaining finger becomes the
    /// primary pointer.
    /// </summary>
    private void ReleaseTouch(int pointerId)
    {
        if (_touchZeroId == pointerId)
        {
            _touchZeroId = _touchOneId;
            _touchOneId = NoTouch;
        }
        else if (_touchOneId == pointerId)
        {
            _touchOneId = NoTouch;
        }
    }

    private void Snap()
    {
        if (_velocity.magnitude > minVelocityMag)
        {
            return;
        }

        // The content is pushed half a Diameter in the direction of motion, then rounded to the
        // Diameter grid. With Diameter 1000 at x 300, a small rightward velocity gives round(800 /
        // 1000) * 1000 = 1000. A zero velocity instead rounds 300 to 0.
        var dir = _velocity.normalized * Diameter * 0.5f;

        var pos = new Vector3(
            Mathf.Round((_content.transform.localPosition.x + dir.x) / Diameter) * Diameter,
            Mathf.Round((_content.transform.localPosition.y + dir.y) / Diameter) * Diameter);

        // Zeroing the velocity stops the glide in Update, so the tween does not compete with it.
        _velocity = Vector3.zero;

        _content.transform.DOLocalMove(pos, 0.5f, false);
    }

    private void VelocityScale()
    {
        if (_velocityScaleSpeed == 0)
        {
            return;
        }

        // Mathf.Lerp clamps its factor to the 0–1 range, so speedScale rises from 0 at the
        // threshold speed to 0.5 at 100 units above it.
        var speedScale = Mathf.Lerp(0f, 0.5f, (_velocity.magnitude - _velocityScaleThreshold) * 0.01f);

        float target = _currentZoom - (1 - speedScale);
        Zoom(target * _velocityScaleSpeed, Vector2.zero);
    }

    private void CalculateZoomFromTouch()
    {
        Touch touchZero = Input.GetTouch(GetTouchByPointerID(_touchZeroId));
        Touch touchOne = Input.GetTouch(GetTouchByPointerID(_touchOneId));

        Vector2 pivot = (touchZero.position + touchOne.position) * 0.5f;

        Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
        Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

        float prevMagnitude = (touchZeroPrevPos - touchOnePrevPos).magnitude;
        float currentMagnitude = (touchZero.position - touchOne.position).magnitude;

        // The result is positive when the fingers move together. For example, going from 300 apart
        // to 280 apart gives 20, which shrinks the content by 20 units. Changes below
        // _zoomThreshold are ignored.
        float magnitudeDifference = prevMagnitude - currentMagnitude;

        if (Mathf.Abs(magnitudeDifference) < _zoomThreshold)
        {
            return;
        }

        Debug.Log(magnitudeDifference);
        Zoom(magnitudeDifference, pivot);
    }

    private void Zoom(float delta, Vector2 pivot)
    {
        var diff = _content.position - (Vector3)pivot;

        var s = _content.transform.localScale.x / delta;
        float currentZoom = Mathf.Clamp(_content.localScale.x - s, _minZoom, _maxZoom);

        // The position is only corrected when the clamped scale would change. The content then
        // shifts by its offset from the pivot, scaled by -delta over its size.
        if (_content.localScale.x != currentZoom)
        {
            var normalCorrection = new Vector3(
                (diff.x / _content.sizeDelta.x) * -delta,
                (diff.y / _content.sizeDelta.y) * -delta,
                0f);

            _content.position += normalCorrection;
        }

        Vector2 size = _content.sizeDelta;
        // Size is reduced by delta and bounded to _minZoom to _maxZoom times _sizeFactor. With
        // _sizeFactor 1000, a size of 1000 and a delta of 20, the new size is 980 and the zoom is
        // 0.98.
        size = new Vector2(Mathf.Clamp(size.x - delta, _minZoom * _sizeFactor, _maxZoom * _sizeFactor), Mathf.Clamp(size.y - delta, _minZoom * _sizeFactor, _maxZoom * _sizeFactor));
        _content.sizeDelta = size;

        _currentZoom = size.x * (1 / _sizeFactor);
        _content.localScale = Vector3.one * _currentZoom;
    }

    /// <summary>
    /// Converts a finger id into an index into Input.touches. If nothing matches, as with a NoTouch
    /// slot, index 0 is used.
    /// </summary>
    private int GetTouchByPointerID(int id)
    {
        for (int i = 0; i < Input.touchCount; i++)
        {
            if (Input.touches[i].fingerId == id)
            {
                return i;
            }
        }

        return 0;
    }
}
