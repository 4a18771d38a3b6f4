// Stand-in for UnityEngine.UI layout (LayoutElement, LayoutGroup, HorizontalLayoutGroup, GridLayoutGroup,
// LayoutUtility, AspectRatioFitter): layout groups measure their children and place them (anchors, size,
// position) each LateUpdate, as Unity's layout rebuild does before drawing.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    internal interface ILayoutElement
    {
        void CalculateLayoutInputHorizontal();
        void CalculateLayoutInputVertical();
        float minWidth { get; }
        float preferredWidth { get; }
        float flexibleWidth { get; }
        float minHeight { get; }
        float preferredHeight { get; }
        float flexibleHeight { get; }
        int layoutPriority { get; }
    }

    public class LayoutElement : UIBehaviour, ILayoutElement
    {
        [SerializeField] private bool m_IgnoreLayout;
        [SerializeField] private float m_MinWidth = -1f;
        [SerializeField] private float m_MinHeight = -1f;
        [SerializeField] private float m_PreferredWidth = -1f;
        [SerializeField] private float m_PreferredHeight = -1f;
        [SerializeField] private float m_FlexibleWidth = -1f;
        [SerializeField] private float m_FlexibleHeight = -1f;

        public bool ignoreLayout { get { return m_IgnoreLayout; } set { m_IgnoreLayout = value; } }
        public float minWidth { get { return m_MinWidth; } set { m_MinWidth = value; } }
        public float minHeight { get { return m_MinHeight; } set { m_MinHeight = value; } }
        public float preferredWidth { get { return m_PreferredWidth; } set { m_PreferredWidth = value; } }
        public float preferredHeight { get { return m_PreferredHeight; } set { m_PreferredHeight = value; } }
        public float flexibleWidth { get { return m_FlexibleWidth; } set { m_FlexibleWidth = value; } }
        public float flexibleHeight { get { return m_FlexibleHeight; } set { m_FlexibleHeight = value; } }

        int ILayoutElement.layoutPriority => 1;

        void ILayoutElement.CalculateLayoutInputHorizontal()
        {
        }

        void ILayoutElement.CalculateLayoutInputVertical()
        {
        }
    }

    public static class LayoutUtility
    {
        public static float GetPreferredHeight(RectTransform rect)
        {
            return Math.Max(GetMinSize(rect, 1), GetProperty(rect, 1, e => e.preferredHeight));
        }

        internal static float GetMinSize(RectTransform rect, int axis)
        {
            return GetProperty(rect, axis, e => axis == 0 ? e.minWidth : e.minHeight);
        }

        internal static float GetPreferredSize(RectTransform rect, int axis)
        {
            return Math.Max(GetMinSize(rect, axis), GetProperty(rect, axis, e => axis == 0 ? e.preferredWidth : e.preferredHeight));
        }

        internal static float GetFlexibleSize(RectTransform rect, int axis)
        {
            return GetProperty(rect, axis, e => axis == 0 ? e.flexibleWidth : e.flexibleHeight);
        }

        internal static bool IgnoresLayout(RectTransform rect)
        {
            foreach (var element in rect.GetComponents<LayoutElement>())
            {
                if (element.isActiveAndEnabled && element.ignoreLayout)
                {
                    return true;
                }
            }
            return false;
        }

        // The value of the highest-priority enabled layout elements on the rect (the largest among equals);
        // negative values do not count.
        private static float GetProperty(RectTransform rect, int axis, Func<ILayoutElement, float> property)
        {
            // Each enabled element has its CalculateLayoutInput methods called here before its
            // value is read. Unity's LayoutUtility does not make these calls; it reads the values
            // as they stand and leaves the input calculation to the layout rebuild.
            if (rect == null)
            {
                return 0f;
            }
            float result = 0f;
            int priority = int.MinValue;
            foreach (var component in rect.GetComponents<Component>())
            {
                if (!(component is ILayoutElement element) || (component is Behaviour b && !b.isActiveAndEnabled))
                {
                    continue;
                }
                if (axis == 0)
                {
                    element.CalculateLayoutInputHorizontal();
                }
                else
                {
                    element.CalculateLayoutInputHorizontal();
                    element.CalculateLayoutInputVertical();
                }
                float value = property(element);
                if (value < 0f)
                {
                    continue;
                }
                if (element.layoutPriority > priority)
                {
                    priority = element.layoutPriority;
                    result = value;
                }
                else if (element.layoutPriority == priority && value > result)
                {
                    result = value;
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Has no childAlignment setting, so children are always placed from the left and top padding
    /// edges. Unity's LayoutGroup instead shifts them by its child alignment when they take less
    /// room than the rect.
    /// </summary>
    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour, ILayoutElement
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();

        private readonly List<RectTransform> m_RectChildren = new List<RectTransform>();
        private Vector2 m_TotalMinSize;
        private Vector2 m_TotalPreferredSize;
        private Vector2 m_TotalFlexibleSize;

        public RectOffset padding
        {
            get { return m_Padding; }
            set { m_Padding = value; }
        }

        protected RectTransform rectTransform
        {
            get { return transform as RectTransform ?? GetComponent<RectTransform>(); }
        }

        protected List<RectTransform> rectChildren
        {
            get { return m_RectChildren; }
        }

        public float minWidth => m_TotalMinSize.x;
        public float preferredWidth => m_TotalPreferredSize.x;
        public float flexibleWidth => m_TotalFlexibleSize.x;
        public float minHeight => m_TotalMinSize.y;
        public float preferredHeight => m_TotalPreferredSize.y;
        public float flexibleHeight => m_TotalFlexibleSize.y;
        int ILayoutElement.layoutPriority => 0;

        // Collects the active child rects that take part in the layout.
        public virtual void CalculateLayoutInputHorizontal()
        {
            m_RectChildren.Clear();
            var t = transform;
            for (int i = 0; i < t.childCount; i++)
            {
                if (t.GetChild(i) is RectTransform child && child.gameObject.activeInHierarchy && !LayoutUtility.IgnoresLayout(child))
                {
                    m_RectChildren.Add(child);
                }
            }
        }

        public abstract void CalculateLayoutInputVertical();
        public abstract void SetLayoutHorizontal();
        public abstract void SetLayoutVertical();

        /// <summary>
        /// The whole layout of this group runs every frame from its own LateUpdate, so nested
        /// groups are laid out independently in whatever order their LateUpdates run. In Unity, a
        /// LayoutRebuilder runs layout only after it is marked dirty, computing inputs bottom-up
        /// across the hierarchy before setting sizes top-down.
        /// </summary>
        protected virtual void LateUpdate()
        {
            if (rectTransform == null)
            {
                return;
            }
            CalculateLayoutInputHorizontal();
            SetLayoutHorizontal();
            CalculateLayoutInputVertical();
            SetLayoutVertical();
        }

        protected void SetLayoutInputForAxis(float totalMin, float totalPreferred, float totalFlexible, int axis)
        {
            if (axis == 0)
            {
                m_TotalMinSize.x = totalMin;
                m_TotalPreferredSize.x = totalPreferred;
                m_TotalFlexibleSize.x = totalFlexible;
            }
            else
            {
                m_TotalMinSize.y = totalMin;
                m_TotalPreferredSize.y = totalPreferred;
                m_TotalFlexibleSize.y = totalFlexible;
            }
        }

        protected float GetTotalMinSize(int axis) => axis == 0 ? m_TotalMinSize.x : m_TotalMinSize.y;
        protected float GetTotalPreferredSize(int axis) => axis == 0 ? m_TotalPreferredSize.x : m_TotalPreferredSize.y;
        protected float GetTotalFlexibleSize(int axis) => axis == 0 ? m_TotalFlexibleSize.x : m_TotalFlexibleSize.y;

        // Anchors the child to the left (axis 0) or top (axis 1) edge, at pos from it, with the given size.
        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
        {
            if (rect != null)
            {
                rect.SetInsetAndSizeFromParentEdge(axis == 0 ? RectTransform.Edge.Left : RectTransform.Edge.Top, pos, size);
            }
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;
        [SerializeField] protected bool m_ChildForceExpandWidth = true;
        [SerializeField] protected bool m_ChildForceExpandHeight = true;
        [SerializeField] protected bool m_ChildControlWidth = true;
        [SerializeField] protected bool m_ChildControlHeight = true;

        private void GetChildSizes(RectTransform child, int axis, out float min, out float preferred, out float flexible)
        {
            bool control = axis == 0 ? m_ChildControlWidth : m_ChildControlHeight;
            bool expand = axis == 0 ? m_ChildForceExpandWidth : m_ChildForceExpandHeight;
            if (!control)
            {
                min = preferred = child.sizeDelta[axis];
                flexible = 0f;
            }
            else
            {
                min = LayoutUtility.GetMinSize(child, axis);
                preferred = LayoutUtility.GetPreferredSize(child, axis);
                flexible = LayoutUtility.GetFlexibleSize(child, axis);
            }
            if (expand)
            {
                flexible = Math.Max(flexible, 1f);
            }
        }

        protected void CalcAlongAxis(int axis, bool isVertical)
        {
            float combinedPadding = axis == 0 ? padding.horizontal : padding.vertical;
            float totalMin = combinedPadding, totalPreferred = combinedPadding, totalFlexible = 0f;
            bool alongOtherAxis = isVertical ^ (axis == 1);
            foreach (var child in rectChildren)
            {
                GetChildSizes(child, axis, out float min, out float preferred, out float flexible);
                if (alongOtherAxis)
                {
                    totalMin = Math.Max(min + combinedPadding, totalMin);
                    totalPreferred = Math.Max(preferred + combinedPadding, totalPreferred);
                    totalFlexible = Math.Max(flexible, totalFlexible);
                }
                else
                {
                    totalMin += min + m_Spacing;
                    totalPreferred += preferred + m_Spacing;
                    totalFlexible += flexible;
                }
            }
            if (!alongOtherAxis && rectChildren.Count > 0)
            {
                totalMin -= m_Spacing;
                totalPreferred -= m_Spacing;
            }
            SetLayoutInputForAxis(totalMin, Math.Max(totalMin, totalPreferred), totalFlexible, axis);
        }

        protected void SetChildrenAlongAxis(int axis, bool isVertical)
        {
            float size = rectTransform.rect.size[axis];
            bool control = axis == 0 ? m_ChildControlWidth : m_ChildControlHeight;
            float start = axis == 0 ? padding.left : padding.top;
            bool alongOtherAxis = isVertical ^ (axis == 1);
            if (alongOtherAxis)
            {
                float inner = size - (axis == 0 ? padding.horizontal : padding.vertical);
                foreach (var child in rectChildren)
                {
                    GetChildSizes(child, axis, out float min, out float preferred, out float flexible);
                    float space = Mathf.Clamp(inner, min, flexible > 0f ? size : preferred);
                    SetChildAlongAxis(child, axis, start, control ? space : child.sizeDelta[axis]);
                }
                return;
            }
            float pos = start;
            float flexibleMultiplier = 0f;
            float surplus = size - GetTotalPreferredSize(axis);
            if (surplus > 0f && GetTotalFlexibleSize(axis) > 0f)
            {
                flexibleMultiplier = surplus / GetTotalFlexibleSize(axis);
            }
            float lerp = 0f;
            if (GetTotalMinSize(axis) != GetTotalPreferredSize(axis))
            {
                lerp = Mathf.Clamp01((size - GetTotalMinSize(axis)) / (GetTotalPreferredSize(axis) - GetTotalMinSize(axis)));
            }
            foreach (var child in rectChildren)
            {
                GetChildSizes(child, axis, out float min, out float preferred, out float flexible);
                float childSize = min + (preferred - min) * lerp + flexible * flexibleMultiplier;
                SetChildAlongAxis(child, axis, pos, control ? childSize : child.sizeDelta[axis]);
                pos += childSize + m_Spacing;
            }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override void CalculateLayoutInputHorizontal()
        {
            base.CalculateLayoutInputHorizontal();
            CalcAlongAxis(0, false);
        }

        public override void CalculateLayoutInputVertical()
        {
            CalcAlongAxis(1, false);
        }

        public override void SetLayoutHorizontal()
        {
            SetChildrenAlongAxis(0, false);
        }

        public override void SetLayoutVertical()
        {
            SetChildrenAlongAxis(1, false);
        }
    }

    /// <summary>
    /// Lacks Unity's startCorner, startAxis and constraint settings, so it always behaves like
    /// Unity's defaults: cells fill row by row from the upper left, and the column count follows
    /// the rect width.
    /// </summary>
    public class GridLayoutGroup : LayoutGroup
    {
        [SerializeField] protected Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] protected Vector2 m_Spacing = Vector2.zero;

        public Vector2 cellSize
        {
            get { return m_CellSize; }
            set { m_CellSize = value; }
        }

        public Vector2 spacing
        {
            get { return m_Spacing; }
            set { m_Spacing = value; }
        }

        public override void CalculateLayoutInputHorizontal()
        {
            base.CalculateLayoutInputHorizontal();
            int preferredColumns = Mathf.CeilToInt((float)Math.Sqrt(rectChildren.Count));
            SetLayoutInputForAxis(
                padding.horizontal + m_CellSize.x,
                padding.horizontal + (m_CellSize.x + m_Spacing.x) * preferredColumns - m_Spacing.x,
                -1f, 0);
        }

        public override void CalculateLayoutInputVertical()
        {
            int rows = Mathf.CeilToInt(rectChildren.Count / (float)ColumnCount());
            float space = padding.vertical + (m_CellSize.y + m_Spacing.y) * rows - m_Spacing.y;
            SetLayoutInputForAxis(space, space, -1f, 1);
        }

        public override void SetLayoutHorizontal()
        {
            foreach (var child in rectChildren)
            {
                child.anchorMin = new Vector2(0f, 1f);
                child.anchorMax = new Vector2(0f, 1f);
                child.sizeDelta = m_CellSize;
            }
        }

        // Fills the cells row by row from the upper left corner.
        public override void SetLayoutVertical()
        {
            int columns = ColumnCount();
            for (int i = 0; i < rectChildren.Count; i++)
            {
                SetChildAlongAxis(rectChildren[i], 0, padding.left + (m_CellSize.x + m_Spacing.x) * (i % columns), m_CellSize.x);
                SetChildAlongAxis(rectChildren[i], 1, padding.top + (m_CellSize.y + m_Spacing.y) * (i / columns), m_CellSize.y);
            }
        }

        private int ColumnCount()
        {
            float width = rectTransform.rect.width;
            return Math.Max(1, Mathf.FloorToInt((width - padding.horizontal + m_Spacing.x + 0.001f) / (m_CellSize.x + m_Spacing.x)));
        }
    }

    /// <summary>
    /// Has no aspect mode or ratio and never resizes its rect. Unity's AspectRatioFitter sets the
    /// RectTransform's size to keep the chosen aspect ratio.
    /// </summary>
    [DisallowMultipleComponent]
    public class AspectRatioFitter : UIBehaviour
    {
    }
}
