/*
 * Inspector-assignable UnityEvent that passes a MoveDirection to its listeners.
 */
using UnityEngine.Events;
using UnityEngine.EventSystems;

[System.Serializable]
public class SwipeEvent : UnityEvent<MoveDirection>
{
}
