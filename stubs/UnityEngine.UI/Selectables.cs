// Stand-in for UnityEngine.UI controls (Selectable, Button, Toggle, Slider, ScrollRect): plain components holding
// their state and firing their UnityEvents (a click invokes Button.onClick, setting Toggle.isOn or Slider.value
// fires onValueChanged, a moving ScrollRect content reports its normalized position).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Has no transition or navigation, so state changes never tint or swap targetGraphic. Unity's
    /// Selectable does this through its default color tint transition.
    /// </summary>
    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Graphic m_TargetGraphic;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public Graphic targetGraphic
        {
            get { return m_TargetGraphic; }
        }

        protected override void Awake()
        {
            base.Awake();
            if (m_TargetGraphic == null)
            {
                m_TargetGraphic = GetComponent<Graphic>();
            }
        }

        // Interactable when the flag is set and no enabled CanvasGroup above forbids it.
        public virtual bool IsInteractable()
        {
            if (!m_Interactable)
            {
                return false;
            }
            foreach (var group in GetComponentsInParent<CanvasGroup>())
            {
                if (!group.enabled)
                {
                    continue;
                }
                if (!group.interactable)
                {
                    return false;
                }
                if (group.ignoreParentGroups)
                {
                    break;
                }
            }
            return true;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable())
            {
                return;
            }
            m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField] private bool m_IsOn;

        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value)
                {
                    return;
                }
                m_IsOn = value;
                onValueChanged.Invoke(m_IsOn);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable())
            {
                isOn = !isOn;
            }
        }
    }

    /// <summary>
    /// Only clamps, rounds and reports the value. There are no fill or handle rects, direction or
    /// drag input, so nothing on screen moves, unlike Unity's Slider.
    /// </summary>
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private bool m_WholeNumbers;
        [SerializeField] private float m_Value;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        public float value
        {
            get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; }
            set
            {
                float v = Mathf.Clamp(value, m_MinValue, m_MaxValue);
                if (m_WholeNumbers)
                {
                    v = Mathf.Round(v);
                }
                if (m_Value == v)
                {
                    return;
                }
                m_Value = v;
                m_OnValueChanged.Invoke(v);
            }
        }
    }

    /// <summary>
    /// No drag or scroll-wheel handler exists and velocity has no setter, so content moves only
    /// through normalizedPosition or direct changes. There is also no movement type, so content is
    /// never clamped or pulled back elastically as it is in Unity's ScrollRect.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private bool m_Inertia = true;
        [SerializeField] private float m_DecelerationRate = 0.135f;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        private Vector2 m_Velocity;
        private Vector2 m_PrevPosition;

        public RectTransform content
        {
            get { return m_Content; }
        }

        public ScrollRectEvent onValueChanged
        {
            get { return m_OnValueChanged; }
        }

        public Vector2 velocity
        {
            get { return m_Velocity; }
        }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set
            {
                SetNormalizedPosition(value.x, 0);
                SetNormalizedPosition(value.y, 1);
            }
        }

        public float horizontalNormalizedPosition
        {
            get { return GetNormalizedPosition(0); }
            set { SetNormalizedPosition(value, 0); }
        }

        /// <summary>
        /// Read-only here, unlike Unity's ScrollRect, where verticalNormalizedPosition can also be
        /// set.
        /// </summary>
        public float verticalNormalizedPosition
        {
            get { return GetNormalizedPosition(1); }
        }

        private RectTransform viewRect
        {
            get { return m_Viewport != null ? m_Viewport : (RectTransform)transform; }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_Content != null)
            {
                m_PrevPosition = m_Content.anchoredPosition;
            }
        }

        // Carries on any velocity with inertia and reports a moved content through onValueChanged.
        protected virtual void LateUpdate()
        {
            if (m_Content == null)
            {
                return;
            }
            float dt = Time.unscaledDeltaTime;
            if (m_Velocity != Vector2.zero && dt > 0f)
            {
                if (m_Inertia)
                {
                    m_Content.anchoredPosition += m_Velocity * dt;
                    m_Velocity *= (float)Math.Pow(m_DecelerationRate, dt);
                    if (Math.Abs(m_Velocity.x) < 1f && Math.Abs(m_Velocity.y) < 1f)
                    {
                        m_Velocity = Vector2.zero;
                    }
                }
                else
                {
                    m_Velocity = Vector2.zero;
                }
            }
            if (m_Content.anchoredPosition != m_PrevPosition)
            {
                m_PrevPosition = m_Content.anchoredPosition;
                m_OnValueChanged.Invoke(normalizedPosition);
            }
        }

        // Content and view extents on one axis, in the view's local space.
        private void GetExtents(int axis, out float viewMin, out float viewSize, out float contentMin, out float contentSize)
        {
            var view = viewRect;
            var rect = view.rect;
            viewMin = axis == 0 ? rect.xMin : rect.yMin;
            viewSize = axis == 0 ? rect.width : rect.height;
            var corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            var a = view.InverseTransformPoint(corners[0]);
            var b = view.InverseTransformPoint(corners[2]);
            float a1 = axis == 0 ? a.x : a.y;
            float b1 = axis == 0 ? b.x : b.y;
            contentMin = Math.Min(a1, b1);
            contentSize = Math.Abs(b1 - a1);
        }

        private float GetNormalizedPosition(int axis)
        {
            if (m_Content == null)
            {
                return 0f;
            }
            GetExtents(axis, out float viewMin, out float viewSize, out float contentMin, out float contentSize);
            float hidden = contentSize - viewSize;
            if (hidden <= 0f)
            {
                return viewMin > contentMin ? 1f : 0f;
            }
            return (viewMin - contentMin) / hidden;
        }

        private void SetNormalizedPosition(float value, int axis)
        {
            if (m_Content == null)
            {
                return;
            }
            GetExtents(axis, out float viewMin, out float viewSize, out float contentMin, out float contentSize);
            float hidden = contentSize - viewSize;
            float target = viewMin - value * hidden;
            float delta = target - contentMin;
            if (Math.Abs(delta) > 0.01f)
            {
                var position = m_Content.anchoredPosition;
                if (axis == 0)
                {
                    position.x += delta;
                }
                else
                {
                    position.y += delta;
                }
                m_Content.anchoredPosition = position;
            }
            if (axis == 0)
            {
                m_Velocity.x = 0f;
            }
            else
            {
                m_Velocity.y = 0f;
            }
        }
    }
}
