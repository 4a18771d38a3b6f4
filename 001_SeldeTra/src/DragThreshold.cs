/*
 * Sets the EventSystem drag threshold from centimetres: 0.2 cm at 320 dpi is 0.2 × 320 / 2.54 ≈ 25
 * pixels.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(EventSystem))]
public class DragThreshold : MonoBehaviour
{
    [SerializeField]
    [Tooltip("The drag threshold in pixels based upon the target resolution")]
    float _cmDragThreshold = 0.2f;

    void Awake()
    {
        GetComponent<EventSystem>().pixelDragThreshold = Mathf.RoundToInt(_cmDragThreshold * (Screen.dpi / 2.54f));
    }
}
