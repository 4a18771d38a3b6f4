// Stand-in for UnityEngine.UI graphics (Graphic, MaskableGraphic, Image, RawImage): plain components that hold
// what they would draw (color, sprite, fill, texture, uv rect) and answer raycasts from their rect; no drawing.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform), typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        internal static readonly List<Graphic> s_Active = new List<Graphic>();

        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public virtual bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform ?? GetComponent<RectTransform>(); }
        }

        public Canvas canvas
        {
            get { return GetComponentInParent<Canvas>(); }
        }

        public CanvasRenderer canvasRenderer
        {
            get
            {
                var renderer = GetComponent<CanvasRenderer>();
                return renderer != null ? renderer : gameObject.AddComponent<CanvasRenderer>();
            }
        }

        public virtual void SetNativeSize()
        {
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!s_Active.Contains(this))
            {
                s_Active.Add(this);
            }
        }

        protected override void OnDisable()
        {
            s_Active.Remove(this);
            base.OnDisable();
        }

        // True when this graphic takes raycasts, its rect holds the point and no filter or canvas group up
        // the hierarchy refuses it.
        internal bool IsRaycastHit(Vector2 screenPoint)
        {
            if (!raycastTarget || !IsActive() || rectTransform == null)
            {
                return false;
            }
            var rootCanvas = canvas != null ? canvas.rootCanvas : null;
            // A World Space canvas with no worldCamera gets a null camera here, where Unity's
            // GraphicRaycaster falls back to Camera.main.
            Camera eventCamera = rootCanvas != null && rootCanvas.renderMode != RenderMode.ScreenSpaceOverlay
                ? rootCanvas.worldCamera
                : null;
            if (!RectTransformUtility.RectangleContainsScreenPoint(rectTransform, screenPoint, eventCamera))
            {
                return false;
            }
            bool ignoreParentGroups = false;
            bool continueTraversal = true;
            for (var t = transform; t != null && continueTraversal; t = t.parent)
            {
                foreach (var component in t.GetComponents<Component>())
                {
                    if (component is Canvas c && c.overrideSorting)
                    {
                        continueTraversal = false;
                    }
                    if (!(component is ICanvasRaycastFilter filter) || component is Behaviour b && !b.enabled)
                    {
                        continue;
                    }
                    if (component is CanvasGroup group)
                    {
                        if (ignoreParentGroups)
                        {
                            continue;
                        }
                        ignoreParentGroups = group.ignoreParentGroups;
                    }
                    if (!filter.IsRaycastLocationValid(screenPoint, eventCamera))
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    /// <summary>
    /// Unlike Unity's Image, this does not implement ICanvasRaycastFilter, so there is no alpha hit
    /// test and any point in the rect is a hit.
    /// </summary>
    public class Image : MaskableGraphic, ILayoutElement
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }

        public override void SetNativeSize()
        {
            if (m_Sprite == null)
            {
                return;
            }
            // Unity divides the sprite's size by its pixels per unit over the canvas reference;
            // here a 200-pixel sprite at 200 per unit, reference 100, gets 200 rather than Unity's
            // 100.
            var rt = rectTransform;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = new Vector2(m_Sprite.rect.width, m_Sprite.rect.height);
        }

        void ILayoutElement.CalculateLayoutInputHorizontal()
        {
        }

        void ILayoutElement.CalculateLayoutInputVertical()
        {
        }

        float ILayoutElement.minWidth => 0f;
        float ILayoutElement.preferredWidth => m_Sprite != null ? m_Sprite.rect.width : 0f;
        float ILayoutElement.flexibleWidth => -1f;
        float ILayoutElement.minHeight => 0f;
        float ILayoutElement.preferredHeight => m_Sprite != null ? m_Sprite.rect.height : 0f;
        float ILayoutElement.flexibleHeight => -1f;
        int ILayoutElement.layoutPriority => 0;
    }

    /// <summary>
    /// Has no SetNativeSize override, so Graphic's empty one runs, where Unity's RawImage sizes to
    /// the texture times uvRect.
    /// </summary>
    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;
        [SerializeField] private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

        public Texture texture
        {
            get { return m_Texture; }
            set { m_Texture = value; }
        }

        public Rect uvRect
        {
            get { return m_UVRect; }
            set { m_UVRect = value; }
        }
    }
}
