/*
 * Drags an orthographic camera with one finger, lets it coast after release, and keeps its view
 * inside a box. Each Update runs four steps in order. UpdateTouch moves the camera under the
 * finger. DecelerateMovement coasts the camera on a decaying velocity when no finger is down, and
 * estimates drag velocity while one is. CalculateCameraBounds recomputes the allowed centre range
 * only when the orthographic size changes. ClampCamera then pulls the position back inside. A
 * _fingerId of -1 means no drag is in progress, and a touch that starts over a UI-layer raycast
 * hit never begins a drag.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

/// <summary>
/// Camera controller sample base on ScrollRect.
/// </summary>
public class BroccoCameraController : MonoBehaviour
{
    /// <summary>
    /// Velocity is multiplied by _inertia raised to twice the unscaled frame time, so at 0.135
    /// about 13.5% of the speed remains after half a second of real time; at or below 0.001
    /// coasting is switched off.
    /// </summary>
    [Tooltip("The slowdown of the acceleration of the camera")]
    [RangeAttribute(0f, 1f)]
    [SerializeField] private float _inertia = 0.135f;
    [SerializeField] private bool _useX = true;
    [SerializeField] private bool _useY = true;
    [SerializeField] private bool _useZ;
    /// <summary>
    /// The box is centred on _boundingOffset with full edge lengths _boundingSize, in world units,
    /// and is drawn as a red wire cube in the editor.
    /// </summary>
    [Header("Bounds")]
    [SerializeField]
    private Vector3 _boundingSize;
    [SerializeField]
    private Vector3 _boundingOffset;

    private Transform _transform;
    private Camera    _camera;

    /// <summary>
    /// Holds the id of the touch that started the current drag, or -1 when no drag is in progress.
    /// </summary>
    private int _fingerId = -1;
    private Vector3 _startTouchPosition;
    private Vector3 _startWorldPosition;
    private Vector3 _prevWorldPosition;

    /// <summary>
    /// Filled while dragging from smoothed frame displacement, and consumed by coasting after
    /// release.
    /// </summary>
    private Vector3 _velocity = Vector3.zero;

    /// <summary>
    /// Half width and half height of the orthographic view; because it starts at zero, the first
    /// CalculateCameraBounds computes the range for any non-zero orthographic size.
    /// </summary>
    private Vector3 _cameraExtent = new Vector3();
    private Vector3 _minPosition = new Vector3();
    private Vector3 _maxPosition = new Vector3();

    /// <summary>
    /// The layer index of "UI", used to reject touches that land on canvas elements.
    /// </summary>
    private int UILayer;

    #region Base Function

    private void Awake()
    {
        _transform = transform;
        _camera = GetComponent<Camera>();
        UILayer = LayerMask.NameToLayer("UI");
    }

    /// <summary>
    /// Clamping comes last so that a frame ends with the position corrected after both the drag and
    /// the coasting have moved it.
    /// </summary>
    private void Update()
    {
        UpdateTouch();
        DecelerateMovement();
        CalculateCameraBounds();
        ClampCamera();

    }

    private void OnDrawGizmos()
    {
        if (!enabled)
            return;

        Gizmos.color = Color.blue;
        Camera camera = GetComponent<Camera>();

        if (!camera)
            return;

        Gizmos.color = Color.blue;
        // The z of 10 is the distance from the camera at which the viewport outline is drawn.
        Vector3 topLeft = camera.ViewportToWorldPoint(new Vector3(0, 1, 10));
        Vector3 topRight = camera.ViewportToWorldPoint(new Vector3(1, 1, 10));
        Vector3 bottomLeft = camera.ViewportToWorldPoint(new Vector3(0, 0, 10));
        Vector3 bottomRight = camera.ViewportToWorldPoint(new Vector3(1, 0, 10));

        Gizmos.DrawLine(topLeft, topRight);
        Gizmos.DrawLine(topRight, bottomRight);
        Gizmos.DrawLine(bottomRight, bottomLeft);
        Gizmos.DrawLine(bottomLeft, topLeft);

        Gizmos.color = Color.red;
        Gizmos.DrawWireCube(_boundingOffset, _boundingSize);
    }

    #endregion

    #region Calculation

    private void CalculateCameraBounds()
    {
        // The bounds depend only on orthographic size and aspect, so they are recomputed only when
        // the half height no longer matches the size.
        if (Mathf.Approximately(_cameraExtent.y, _camera.orthographicSize))
            return;

        _cameraExtent = new Vector3(_camera.orthographicSize * _camera.aspect, _camera.orthographicSize, 0);

        if (_useX)
        {
            // Example: orthographicSize 2.5 with aspect 2 gives an extent x of 5; with offset 0
            // and box width 20, min x is -10 + 5 = -5 and max x is 5.
            _minPosition.x = _boundingOffset.x + -_boundingSize.x / 2 + _cameraExtent.x;
            _maxPosition.x = _boundingOffset.x + _boundingSize.x / 2 - _cameraExtent.x;
        }

        if (_useY)
        {
            _minPosition.y = _boundingOffset.y + -_boundingSize.y / 2 + _cameraExtent.y;
            _maxPosition.y = _boundingOffset.y + _boundingSize.y / 2 - _cameraExtent.y;
        }

        if (_useZ)
        {
            // The z extent is always 0, so the allowed z range is the full depth of the box.
            _minPosition.z = _boundingOffset.z + -_boundingSize.z / 2 + _cameraExtent.z;
            _maxPosition.z = _boundingOffset.z + _boundingSize.z / 2 - _cameraExtent.z;
        }
    }

    private void ClampCamera()
    {
        Vector3 pos = _transform.position;

        // While dragging, vertical overshoot is resisted with rubber banding instead of a hard
        // clamp. Example: extent 5 and 2 units below min gives RubberDelta(-2, 5) of about -0.90,
        // times 1.1 is -0.99, so y rises by about 0.99.
        if (_useY && _fingerId != -1)
        {
            float offset = BoundsOffset(1);
            if (offset != 0)
                pos.y -= RubberDelta(-offset, _cameraExtent.y) * 1.1f;
        }
        else if (_useY)
        {
            // After release, y eases toward the nearest bound (pos.y + offset) over about 0.1 s.
            // velocityY is a local copy, so SmoothDamp does not write back to _velocity.
            float offset = BoundsOffset(1);
            float velocityY = _velocity.y;
            pos.y = Mathf.SmoothDamp(pos.y, pos.y + offset, ref velocityY, 0.1f, float.PositiveInfinity, Time.unscaledDeltaTime * 2);
        }

        if (_useX)
            pos.x = (_cameraExtent.x > _boundingSize.x / 2) ? _boundingOffset.x : Mathf.Clamp(pos.x, _minPosition.x, _maxPosition.x);

        if (_useZ)
            pos.z = Mathf.Clamp(pos.z, _minPosition.z, _maxPosition.z);

        _transform.position = pos;
    }

    #endregion

    #region Touch Input

    /// <summary>
    /// Any touch count other than exactly one cancels the drag.
    /// </summary>
    private void UpdateTouch()
    {
        //Handle touch in container
        if (Input.touchCount == 1)
        {
            TouchPress();
        }
        else
        {
            _fingerId = -1;
        }
    }

    private void TouchPress()
    {
        if (Input.GetTouch(0).phase == TouchPhase.Began)
        {
            // A drag starts only when the touch does not hit a UI-layer element.
            if (IsPointerOnCanvasElement(Input.GetTouch(0).position) == false)
                OnBeginMove(Input.GetTouch(0).position, Input.GetTouch(0).fingerId);
        }
        else if (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(0).phase == TouchPhase.Stationary)
        {
            if (_fingerId != -1)
                OnMove(Input.GetTouch(0).position, Input.GetTouch(0).fingerId);
        }
        else if (Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled)
        {
            if (_fingerId != -1)
                OnEndMove();
        }
    }

    /// <summary>
    /// Velocity is reset here so a new drag does not inherit coasting from the previous one.
    /// </summary>
    private void OnBeginMove(Vector2 touchPosition, int fingerId)
    {
        _fingerId = fingerId;
        _startTouchPosition = touchPosition;
        _startWorldPosition = _transform.position;
        _velocity = Vector3.zero;
    }

    private void OnEndMove()
    {
        _fingerId = -1;
    }

    /// <summary>
    /// Move the camera along with the dragging finger
    /// </summary>
    /// <param name="pos"></param>
    /// <param name="fingerId"></param>
    private void OnMove(Vector3 pos, int fingerId)
    {
        if (_fingerId == fingerId)
        {
            // Displacement is measured from the starting touch rather than frame to frame, so the
            // camera sits at its start position minus the finger's total world movement, negated
            // so the content follows the finger.
            Vector3 movement = _camera.ScreenToWorldPoint(pos) - _camera.ScreenToWorldPoint(_startTouchPosition);
            Vector3 movementDir = Vector3.zero;

            if (_useX)
            {
                movementDir.x = movement.x * -1;
            }
            if (_useY)
            {
                movementDir.y = movement.y * -1;
            }
            if (_useZ)
            {
                movementDir.z = movement.z * -1;
            }

            var targetPos = _startWorldPosition + movementDir;
            _transform.position = targetPos;
        }
        else
        {
            OnEndMove();
        }

        if (Input.touchCount > 1)
            OnEndMove();
    }

    #endregion

    #region Utility

    /// <summary>
    /// Uses twice the unscaled frame time as its step, so coasting is unaffected by Time.timeScale.
    /// </summary>
    private void DecelerateMovement()
    {
        float deltaTime = Time.unscaledDeltaTime * 2;

        if(Input.touchCount > 1)
            _velocity = Vector3.zero;

        // Coasting runs only when no drag is active, no finger touches the screen and some
        // velocity remains.
        if (_fingerId == -1 && _velocity != Vector3.zero && Input.touchCount == 0)
        {
            Vector3 pos = _transform.position;

            for (int i = 0; i < 3; i++)
            {
                if (_inertia > 0.001f)
                {
                    _velocity[i] *= Mathf.Pow(_inertia, deltaTime);
                    // Components below 0.1 snap to zero, which is what eventually ends coasting.
                    if (Mathf.Abs(_velocity[i]) < 0.1f)
                        _velocity[i] = 0;

                    pos[i] += _velocity[i] * deltaTime;
                }
                else
                {
                    _velocity[i] = 0;
                }

            }

            // The position is written only while some component is still non-zero.
            if(_velocity != Vector3.zero)
            {
                _transform.position = pos;
            }
        }

        // Example: at 60 fps the step is 2/60, so each frame the estimate moves about a third of
        // the way toward the new displacement per step.
        if (_fingerId != -1 && _inertia > 0.001f)
        {
            Vector3 newVelocity = (transform.position - _prevWorldPosition) / deltaTime;
            _velocity = Vector3.Lerp(_velocity, newVelocity, deltaTime * 10);
        }

        // Remembers this frame's position as the baseline for the next velocity estimate.
        if (_transform.position != _prevWorldPosition)
            _prevWorldPosition = _transform.position;
    }

    /// <summary>
    /// Returns the signed distance that would bring the axis back inside: positive below min,
    /// negative above max, and 0 inside. Example: min -5 and position -7 gives 2.
    /// </summary>
    private float BoundsOffset(int vectorIndex)
    {
        if (transform.position[vectorIndex] < _minPosition[vectorIndex])
            return _minPosition[vectorIndex] - transform.position[vectorIndex];
        if (transform.position[vectorIndex] > _maxPosition[vectorIndex])
            return (transform.position[vectorIndex] - _maxPosition[vectorIndex]) * -1;

        return 0;
    }

    /// <summary>
    /// Grows with overstretch but always stays below viewSize; overstretch 2 with viewSize 5 gives
    /// about 0.90, carrying the sign of the input.
    /// </summary>
    private float RubberDelta(float overStretching, float viewSize)
    {
        return (1 - (1 / ((Mathf.Abs(overStretching) * 0.55f / viewSize) + 1))) * viewSize * Mathf.Sign(overStretching);
    }

    /// <summary>
    /// Raycasts through every raycaster of the current EventSystem at the screen point, and returns
    /// true on the first hit whose object is on the UI layer.
    /// </summary>
    private bool IsPointerOnCanvasElement(Vector2 pointerPosition)
    {
        PointerEventData pointer = new PointerEventData(EventSystem.current);
        pointer.position = pointerPosition;

        List<RaycastResult> raycastResults = new List<RaycastResult>();
        EventSystem.current.RaycastAll(pointer, raycastResults);

        for (int i = 0; i < raycastResults.Count; ++i)
        {
            if (raycastResults[i].gameObject.layer == UILayer)
            {
                return true;
            }
        }
        return false;
    }

    #endregion
}
