/*
 * Limits UI raycast hits to the ellipse inscribed in this RectTransform, optionally shrunk by
 * _scale.
 */
using UnityEngine;
using UnityEngine.UI;


public class CircularRaycastFilter : MonoBehaviour, ICanvasRaycastFilter
{
    RectTransform _rectTransform;

    [SerializeField]
    [Tooltip("The scale can be used to shrink the area where input is detected. Note that the area can only be shrinked because the UI system filters input outside the rect first.")]
    [Range(0f, 1f)]
    float _scale = 1f;

    float _threshold = 0.5f;

    void Awake()
    {
        // Applied once here, so changing _scale after Awake has no effect.
        _threshold *= _scale;
        _rectTransform = transform as RectTransform;
    }

    public bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
    {
        Vector2 worldPosition;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(_rectTransform, screenPoint, eventCamera, out worldPosition);
        worldPosition -= _rectTransform.rect.center;
        // Dividing by width and height maps the rect to a unit square centred on zero. A
        // right-edge midpoint gives magnitude 0.5 and is accepted at scale 1, while a corner gives
        // about 0.71 and is rejected.
        var vecfromCenter = new Vector2(worldPosition.x / _rectTransform.rect.width, worldPosition.y / _rectTransform.rect.height);
        return (vecfromCenter.magnitude <= _threshold);
    }
}
