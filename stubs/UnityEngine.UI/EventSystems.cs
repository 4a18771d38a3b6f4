// Stand-in for UnityEngine.EventSystems (Unity's UI event system): UIBehaviour with its lifecycle hooks,
// EventSystem.current with a real graphic raycast over the enabled UI graphics and, each Update, the touch/mouse
// input turned into pointer down/up/click/drag events on the objects under the pointer (as the standalone input
// module does), pointer event data, the handler interfaces and ExecuteEvents that calls every handler on a target.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnRectTransformDimensionsChange()
        {
        }

        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }

    public enum MoveDirection
    {
        Left,
        Up,
        Right,
        Down,
        None
    }

    public class BaseEventData
    {
        protected readonly EventSystem m_EventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            m_EventSystem = eventSystem;
        }
    }

    /// <summary>
    /// Keeps only the id, position, delta and button of Unity's PointerEventData; the press, click
    /// and drag targets, the press position and the dragging flag that Unity stores here live in
    /// EventSystem's private Pointer instead.
    /// </summary>
    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public int pointerId { get; set; } = -1;
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public InputButton button { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public float distance;
        public int index;
        public int depth;
        public Vector2 screenPosition;
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } =
            (h, d) => h.OnPointerClick((PointerEventData)d);
        public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } =
            (h, d) => h.OnPointerDown((PointerEventData)d);
        public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } =
            (h, d) => h.OnPointerUp((PointerEventData)d);
        public static EventFunction<IDragHandler> dragHandler { get; } =
            (h, d) => h.OnDrag((PointerEventData)d);
        public static EventFunction<IEndDragHandler> endDragHandler { get; } =
            (h, d) => h.OnEndDrag((PointerEventData)d);

        // Calls the function on every enabled component of the target that implements T; true if any did.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor)
            where T : IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy)
            {
                return false;
            }
            var handlers = new List<T>();
            foreach (var component in target.GetComponents<Component>())
            {
                if (component is T handler && (!(component is Behaviour b) || b.isActiveAndEnabled))
                {
                    handlers.Add(handler);
                }
            }
            foreach (var handler in handlers)
            {
                try
                {
                    functor(handler, eventData);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return handlers.Count > 0;
        }

        // The nearest object from root up its parents that has an enabled T handler.
        internal static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (var t = root != null ? root.transform : null; t != null; t = t.parent)
            {
                foreach (var component in t.GetComponents<Component>())
                {
                    if (component is T && (!(component is Behaviour b) || b.isActiveAndEnabled))
                    {
                        return t.gameObject;
                    }
                }
            }
            return null;
        }

        internal static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> functor)
            where T : IEventSystemHandler
        {
            var target = GetEventHandler<T>(root);
            return Execute(target, eventData, functor) ? target : null;
        }
    }

    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> s_Systems = new List<EventSystem>();

        [SerializeField] private int m_DragThreshold = 10;

        public static EventSystem current
        {
            get { return s_Systems.Count > 0 ? s_Systems[0] : null; }
        }

        public int pixelDragThreshold
        {
            get { return m_DragThreshold; }
            set { m_DragThreshold = value; }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!s_Systems.Contains(this))
            {
                s_Systems.Add(this);
            }
        }

        protected override void OnDisable()
        {
            s_Systems.Remove(this);
            base.OnDisable();
        }

        private sealed class Pointer
        {
            public PointerEventData data;
            public Vector2 pressPosition;
            public GameObject press;
            public GameObject click;
            public GameObject drag;
            public bool dragging;
        }

        private readonly Dictionary<int, Pointer> m_Pointers = new Dictionary<int, Pointer>();

        // Feeds the frame's touches (or else the left mouse button) to the UI, like the standalone input module.
        protected virtual void Update()
        {
            if (current != this)
            {
                return;
            }
            // Unlike Unity, no input module is involved, and only press, release, click and drag
            // are produced: there are no enter/exit, begin-drag, drop, scroll, selection or submit
            // events, and the right and middle mouse buttons are ignored.
            if (Input.touchCount > 0)
            {
                foreach (var touch in Input.touches)
                {
                    ProcessPointer(touch.fingerId, touch.position, touch.phase == TouchPhase.Began,
                        touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled);
                }
            }
            else
            {
                var mouse = Input.mousePosition;
                ProcessPointer(-1, new Vector2(mouse.x, mouse.y), Input.GetMouseButtonDown(0), Input.GetMouseButtonUp(0));
            }
        }

        private GameObject RaycastTop(PointerEventData data)
        {
            var results = new List<RaycastResult>();
            RaycastAll(data, results);
            return results.Count > 0 ? results[0].gameObject : null;
        }

        private void ProcessPointer(int id, Vector2 position, bool pressed, bool released)
        {
            m_Pointers.TryGetValue(id, out var pointer);
            if (pressed)
            {
                var data = new PointerEventData(this) { pointerId = id, position = position };
                var hit = RaycastTop(data);
                pointer = new Pointer { data = data, pressPosition = position };
                m_Pointers[id] = pointer;
                pointer.click = ExecuteEvents.GetEventHandler<IPointerClickHandler>(hit);
                pointer.press = ExecuteEvents.ExecuteHierarchy(hit, data, ExecuteEvents.pointerDownHandler) ?? pointer.click;
                pointer.drag = ExecuteEvents.GetEventHandler<IDragHandler>(hit);
            }
            if (pointer == null)
            {
                return;
            }
            pointer.data.delta = position - pointer.data.position;
            pointer.data.position = position;
            if (pointer.drag != null && !pressed)
            {
                var moved = position - pointer.pressPosition;
                if (!pointer.dragging && moved.sqrMagnitude >= (float)m_DragThreshold * m_DragThreshold)
                {
                    pointer.dragging = true;
                }
                if (pointer.dragging && pointer.data.delta != Vector2.zero)
                {
                    ExecuteEvents.Execute(pointer.drag, pointer.data, ExecuteEvents.dragHandler);
                }
            }
            if (!released)
            {
                return;
            }
            m_Pointers.Remove(id);
            ExecuteEvents.Execute(pointer.press, pointer.data, ExecuteEvents.pointerUpHandler);
            var over = RaycastTop(pointer.data);
            // Unity sends pointer-up to the press object and drops the click the moment a drag
            // starts on a different object; here the pointer-up waits until release and only the
            // click is dropped.
            bool dragCancelsClick = pointer.dragging && pointer.drag != pointer.press;
            if (pointer.click != null && !dragCancelsClick && pointer.click == ExecuteEvents.GetEventHandler<IPointerClickHandler>(over))
            {
                ExecuteEvents.Execute(pointer.click, pointer.data, ExecuteEvents.pointerClickHandler);
            }
            if (pointer.dragging)
            {
                ExecuteEvents.Execute(pointer.drag, pointer.data, ExecuteEvents.endDragHandler);
            }
        }

        // Every enabled raycast-target graphic under the pointer, topmost first.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            // Unity only raycasts canvases that carry a GraphicRaycaster, skips culled graphics
            // and ranks hits by camera, sorting layer, sorting order and render depth; this stub
            // takes every registered graphic, ignores sorting layers, ranks by canvas sortingOrder
            // then hierarchy path, and leaves distance at 0.
            raycastResults.Clear();
            var hits = new List<(Graphic graphic, int order, int[] path)>();
            foreach (var graphic in Graphic.s_Active.ToArray())
            {
                if (graphic != null && graphic.IsRaycastHit(eventData.position))
                {
                    var canvas = graphic.canvas;
                    hits.Add((graphic, canvas != null ? canvas.sortingOrder : 0, HierarchyPath(graphic.transform)));
                }
            }
            hits.Sort((a, b) =>
            {
                if (a.order != b.order)
                {
                    return b.order.CompareTo(a.order);
                }
                // Descending path order puts later siblings and children on top: [0,2,1] (a child)
                // ranks above [0,2], and [0,3] ranks above [0,2,5].
                return -ComparePaths(a.path, b.path);
            });
            for (int i = 0; i < hits.Count; i++)
            {
                raycastResults.Add(new RaycastResult
                {
                    gameObject = hits[i].graphic.gameObject,
                    index = i,
                    depth = hits.Count - i,
                    screenPosition = eventData.position
                });
            }
        }

        private static int[] HierarchyPath(Transform t)
        {
            var path = new List<int>();
            for (; t != null; t = t.parent)
            {
                path.Insert(0, t.GetSiblingIndex());
            }
            return path.ToArray();
        }

        private static int ComparePaths(int[] a, int[] b)
        {
            for (int i = 0; i < Math.Min(a.Length, b.Length); i++)
            {
                if (a[i] != b[i])
                {
                    return a[i].CompareTo(b[i]);
                }
            }
            return a.Length.CompareTo(b.Length);
        }
    }
}
