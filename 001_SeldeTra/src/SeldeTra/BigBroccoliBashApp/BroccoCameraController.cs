/*
 * Pans an orthographic camera with a one-finger drag and keeps it inside a world-space bounding
 * box. Each frame first handles the touch. It then either measures drag velocity or lets the
 * camera coast and slow down after release. Next it recomputes the allowed range when the
 * orthographic size changes, and finally it clamps the position. Vertical overshoot is
 * rubber-banded during a drag and eased back after release, while X and Z are clamped hard. Drags
 * that begin over a UI-layer object are ignored.
 */
using UnityEngine;

using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace SeldeTra.BigBroccoliBashApp
{
  public class BroccoCameraController : MonoBehaviour
  {
    /// <summary>
    /// Velocity is scaled by _inertia raised to twice the elapsed real seconds, so at 0.135 a
    /// coasting speed falls to 13.5% after half a second. Values at or below 0.001 stop coasting at
    /// once.
    /// </summary>
    [Range(0.0f, 1.0f), Tooltip("The slowdown of the acceleration of the camera")]
    [SerializeField] float _inertia = 0.135f;
    [SerializeField] bool _useX = true;
    [SerializeField] bool _useY = true;
    [SerializeField] bool _useZ = false;

    [SerializeField, Header("Bounds")] Vector3 _boundingSize;
    [SerializeField] Vector3 _boundingOffset;

    Transform _transform;
    Camera _camera;
    Vector3 _startTouchPosition;
    Vector3 _startWorldPosition;
    Vector3 _prevWorldPosition;

    int _fingerId = -1;
    Vector3 _velocity = Vector3.zero;
    /// <summary>
    /// Half the view's width and height in world units, and the allowed range for the camera centre
    /// derived from them.
    /// </summary>
    Vector3 _cameraExtent = new Vector3(0, 0, 0);
    Vector3 _minPosition = new Vector3(0, 0, 0);
    Vector3 _maxPosition = new Vector3(0, 0, 0);
    int UILayer;


    void Awake()
    {
      _transform = transform;
      _camera = GetComponent<Camera>();
      UILayer = LayerMask.NameToLayer("UI");
    }

    void Update()
    {
      UpdateTouch();
      DecelerateMovement();
      CalculateCameraBounds();
      ClampCamera();
    }

    void OnDrawGizmos()
    {
      if(enabled == false)
      {
        return;
      }

      Gizmos.color = Color.blue;

      Camera camera = GetComponent<Camera>();
      if(!camera)
      {
        //camera is null, skip drawing
        return;
      }

      Gizmos.color = Color.blue;

      Vector3 boundsTopLeft = camera.ViewportToWorldPoint(new Vector3(0, 1, 10));
      Vector3 boundsTopRight = camera.ViewportToWorldPoint(new Vector3(1, 1, 10));
      Vector3 boundsBottomLeft = camera.ViewportToWorldPoint(new Vector3(0, 0, 10));
      Vector3 boundsBottomRight = camera.ViewportToWorldPoint(new Vector3(1, 0, 10));

      Gizmos.DrawLine(boundsTopLeft, boundsTopRight); // top

      Gizmos.DrawLine(boundsTopRight, boundsBottomRight); // right

      Gizmos.DrawLine(boundsBottomRight, boundsBottomLeft); // bottom

      Gizmos.DrawLine(boundsBottomLeft, boundsTopLeft); // left

      Gizmos.color = Color.red;
      Gizmos.DrawWireCube(_boundingOffset, _boundingSize);
    }

    /// <summary>
    /// Recomputes only when orthographicSize differs from the cached half-height, and the zero
    /// start value forces a first pass. For example, a box width of 20 at offset 0, size 5 and
    /// aspect 1.6 give a half-width of 8 and an x range of -2 to 2.
    /// </summary>
    void CalculateCameraBounds()
    {
      if(Mathf.Approximately(_cameraExtent.y, _camera.orthographicSize))
      {
        return;
      }

      _cameraExtent = new Vector3(_camera.orthographicSize * _camera.aspect, _camera.orthographicSize, 0);

      if(_useX)
      {
        _minPosition.x = _boundingOffset.x + (-_boundingSize.x / 2) + _cameraExtent.x;
        _maxPosition.x = _boundingOffset.x + (_boundingSize.x / 2) - _cameraExtent.x;
      }

      if(_useY)
      {
        _minPosition.y = _boundingOffset.y + (-_boundingSize.y / 2) + _cameraExtent.y;
        _maxPosition.y = _boundingOffset.y + (_boundingSize.y / 2) - _cameraExtent.y;
      }

      if(_useZ)
      {
        _minPosition.z = _boundingOffset.z + (-_boundingSize.z / 2) + _cameraExtent.z;
        _maxPosition.z = _boundingOffset.z + (_boundingSize.z / 2) - _cameraExtent.z;
      }
    }

    void ClampCamera()
    {
      var position = _transform.position;
      // During a drag the overshoot is only partly undone. Being 2 units below a bound with
      // half-height 5 gives a RubberDelta of 0.90; times 1.1 that is 0.99, so about 1 unit of
      // overshoot stays visible. OnMove resets the position from the drag start each frame, so
      // this pull does not accumulate.
      if(_useY && _fingerId != -1)
      {
        float offset = BoundsOffset(1);
        if(offset != 0)
        {
          position.y -= RubberDelta(-offset, _cameraExtent.y) * 1.1f;
        }
      }
      else if(_useY)
      {
        float boundsOffset = BoundsOffset(1);
        var currentV = _velocity.y;
        // After release the camera eases toward the nearest bound with a 0.1 smoothing time,
        // starting from the coasting vertical speed.
        position.y = Mathf.SmoothDamp(position.y, position.y + boundsOffset, ref currentV, 0.1f, Mathf.Infinity, Time.unscaledDeltaTime * 2);
      }

      if(_useX)
      {
        // When the view is wider than the box, the camera is centred on the box instead of
        // clamped.
        position.x = (_cameraExtent.x > _boundingSize.x / 2) ? _boundingOffset.x : Mathf.Clamp(position.x, _minPosition.x, _maxPosition.x);
      }

      if(_useZ)
      {
        position.z = Mathf.Clamp(position.z, _minPosition.z, _maxPosition.z);
      }

      _transform.position = position;
    }

    /// <summary>
    /// Only a single touch drives the camera; zero touches or a second finger end any drag.
    /// </summary>
    void UpdateTouch()
    {
      if(Input.touchCount == 1)
      {
        TouchPress();
      }
      else
      {
        _fingerId = -1;
      }
    }

    void TouchPress()
    {
      if(Input.GetTouch(0).phase == TouchPhase.Began)
      {
        var touchedUI = IsPointerOnCanvasElement(Input.GetTouch(0).position);
        if(!touchedUI)
        {
          OnBeginMove(Input.GetTouch(0).position, Input.GetTouch(0).fingerId);
        }
      }
      else if(Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(0).phase == TouchPhase.Stationary)
      {
        if(_fingerId != -1)
        {
          OnMove(Input.GetTouch(0).position, Input.GetTouch(0).fingerId);
        }
      }
      else if(Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled)
      {
        if(_fingerId != -1)
        {
          OnEndMove();
        }
      }
    }

    /// <summary>
    /// Recording the screen and world start positions lets OnMove compute absolute targets instead
    /// of summing per-frame deltas. Clearing velocity stops any coasting.
    /// </summary>
    void OnBeginMove(Vector2 touchPosition, int fingerId)
    {
      _fingerId = fingerId;
      _startTouchPosition = touchPosition;
      _startWorldPosition = _transform.position;
      _velocity = Vector3.zero;
    }

    void OnEndMove()
    {
      _fingerId = -1;
    }

    void OnMove(Vector3 pos, int fingerId)
    {
      if(_fingerId == fingerId)
      {
        // The finger's world-space offset is negated so the scene follows the finger: a drag 3
        // units right moves the camera 3 units left. A different finger id ends the drag.
        Vector3 touchOffset = _camera.ScreenToWorldPoint(pos) - _camera.ScreenToWorldPoint(_startTouchPosition);
        Vector3 pointerDelta = Vector3.zero;

        if(_useX)
        {
          pointerDelta.x = touchOffset.x * -1;
        }

        if(_useY)
        {
          pointerDelta.y = touchOffset.y * -1;
        }

        if(_useZ)
        {
          pointerDelta.z = touchOffset.z * -1;
        }

        Vector3 targePos = _startWorldPosition + pointerDelta;
        _transform.position = targePos;
      }
      else
      {
        OnEndMove();
      }

      if(Input.touchCount > 1)
      {
        OnEndMove();
      }

    }

    void DecelerateMovement()
    {
      // Uses unscaled time, so a zero timeScale does not freeze panning, and doubles it.
      // Velocities are measured in units per this doubled time.
      float currentTime = Time.unscaledDeltaTime * 2;

      if(Input.touchCount > 1)
      {
        _velocity = Vector3.zero;
      }

      if(_fingerId == -1 && _velocity != Vector3.zero && Input.touchCount == 0)
      {
        var newPosition = _transform.position;
        for(int index = 0; index < 3; ++index)
        {
          if(_inertia > 0.001f)
          {
            // Decays each axis separately; speeds under 0.1 snap to zero so that coasting ends.
            _velocity[index] *= Mathf.Pow(_inertia, currentTime);

            if(Mathf.Abs(_velocity[index]) < 0.1f)
            {
              _velocity[index] = 0;
            }

            newPosition[index] += _velocity[index] * currentTime;
          }
          else
          {
            _velocity[index] = 0;
          }
        }

        if(_velocity != Vector3.zero)
        {
          _transform.position = newPosition;
        }
      }

      if((_fingerId != -1) && (_inertia > 0.001f))
      {
        // While dragging, velocity follows the last frame's displacement per doubled time,
        // smoothed by a lerp factor of 10 × currentTime, about 0.33 at 60 frames per second.
        Vector3 pos = ((base.transform.position - _prevWorldPosition) / currentTime);
        _velocity = Vector3.Lerp(_velocity, pos, currentTime * 10);
      }

      if(_transform.position != _prevWorldPosition)
      {
        _prevWorldPosition = _transform.position;
      }
    }

    /// <summary>
    /// Returns the signed correction back into range: positive below the minimum, negative above
    /// the maximum and zero inside. With a minimum of -1 and y at -3 it returns 2.
    /// </summary>
    float BoundsOffset(int vectorIndex)
    {
      if(base.transform.position[vectorIndex] < _minPosition[vectorIndex])
      {
        return _minPosition[vectorIndex] - base.transform.position[vectorIndex];
      }

      if(base.transform.position[vectorIndex] > _maxPosition[vectorIndex])
      {
        return (base.transform.position[vectorIndex] - _maxPosition[vectorIndex]) * -1;
      }

      return 0;
    }

    /// <summary>
    /// The correction grows with the overshoot and keeps its sign, but never reaches viewSize. At
    /// an overshoot equal to viewSize it is about 0.35 × viewSize.
    /// </summary>
    float RubberDelta(float overStretching, float viewSize)
    {
      return(1 - 1 / (Mathf.Abs(overStretching) * 0.55f / viewSize + 1)) * viewSize * Mathf.Sign(overStretching);
    }

    /// <summary>
    /// Raycasts every raycaster in the current EventSystem at the touch point and reports a hit on
    /// any object in the "UI" layer.
    /// </summary>
    bool IsPointerOnCanvasElement(Vector2 pointerPosition)
    {
      var eventData = new PointerEventData(EventSystem.current);
      eventData.position = pointerPosition;
      var resultsRaycast = new List<RaycastResult>();

      EventSystem.current.RaycastAll(eventData, resultsRaycast);

      for(int index = 0; index < resultsRaycast.Count; ++index)
      {
        if(resultsRaycast[index].gameObject.layer == UILayer)
          return true;
      }

      return false;
    }

  }
}
