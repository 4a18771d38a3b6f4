// Stand-in for UnityEngine's built-in components as plain state holders (no rendering, physics or sound output):
// Camera, Canvas, CanvasGroup, CanvasRenderer, renderers, colliders (a 2D circle's overlap test); plus RectOffset, RectTransformUtility,
// Gizmos, LayerMask and Physics2D queries against the live colliders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    [Serializable]
    public class RectOffset
    {
        public RectOffset()
        {
        }

        public RectOffset(int left, int right, int top, int bottom)
        {
            this.left = left;
            this.right = right;
            this.top = top;
            this.bottom = bottom;
        }

        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }
        public int horizontal => left + right;
        public int vertical => top + bottom;

        public override string ToString() => $"RectOffset (l:{left} r:{right} t:{top} b:{bottom})";
    }

    public sealed class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public float aspect => pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public Rect pixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);
        public int pixelWidth => (int)pixelRect.width;
        public int pixelHeight => (int)pixelRect.height;

        // Orthographic projection: the camera sees orthographicSize world units up and down from its position.
        float UnitsPerPixel => pixelHeight == 0 ? 1f : orthographicSize * 2f / pixelHeight;

        /// <summary>
        /// This always projects as an orthographic camera, at orthographicSize*2/pixelHeight world
        /// units per pixel (size 5 over 1000 pixels gives 0.01). Unity uses a perspective
        /// projection when the camera is perspective.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = transform.InverseTransformPoint(position);
            float u = UnitsPerPixel;
            return new Vector3(local.x / u + pixelRect.x + pixelWidth / 2f, local.y / u + pixelRect.y + pixelHeight / 2f, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float u = UnitsPerPixel;
            var local = new Vector3((position.x - pixelRect.x - pixelWidth / 2f) * u, (position.y - pixelRect.y - pixelHeight / 2f) * u, position.z);
            return transform.TransformPoint(local);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            return ScreenToWorldPoint(new Vector3(position.x * pixelWidth + pixelRect.x, position.y * pixelHeight + pixelRect.y, position.z));
        }

    }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
        public Canvas rootCanvas => transform.parent == null ? this : transform.parent.GetComponentInParent<Canvas>()?.rootCanvas ?? this;

    }

    public sealed class CanvasGroup : Behaviour, ICanvasRaycastFilter
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }

        public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
        {
            return blocksRaycasts;
        }
    }

    public sealed class CanvasRenderer : Component
    {
        float _alpha = 1f;
        Color _color = Color.white;

        public bool cull { get; set; }

        /// <summary>
        /// This always returns 1 in this stub, as nothing here writes the alpha. In Unity it
        /// returns what SetAlpha last set.
        /// </summary>
        public float GetAlpha() => _alpha;
    }

    public static class RectTransformUtility
    {
        static Vector2 ToLocal(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector3 world = cam == null ? new Vector3(screenPoint.x, screenPoint.y, 0f) : cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 0f));
            Vector3 local = rect.InverseTransformPoint(world);
            return new Vector2(local.x, local.y);
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            return rect != null && rect.rect.Contains(ToLocal(rect, screenPoint, cam));
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect == null ? Vector2.zero : ToLocal(rect, screenPoint, cam);
            return rect != null;
        }

        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            Vector3 s = cam == null ? worldPoint : cam.WorldToScreenPoint(worldPoint);
            return new Vector2(s.x, s.y);
        }

    }

    public class Renderer : Component
    {
        Material[] _materials = new Material[0];

        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;
        public Rendering.ReflectionProbeUsage reflectionProbeUsage { get; set; } = Rendering.ReflectionProbeUsage.BlendProbes;
        public Rendering.LightProbeUsage lightProbeUsage { get; set; } = Rendering.LightProbeUsage.BlendProbes;

        [Obsolete("Use lightProbeUsage")]
        public bool useLightProbes
        {
            get { return lightProbeUsage != Rendering.LightProbeUsage.Off; }
            set { lightProbeUsage = value ? Rendering.LightProbeUsage.BlendProbes : Rendering.LightProbeUsage.Off; }
        }

        public Material material
        {
            // This returns the assigned material itself, or null when none is assigned. Unity's
            // getter instead returns a copy made for this renderer.
            get { return _materials.Length > 0 ? _materials[0] : null; }
            set { _materials = new[] { value }; }
        }

    }

    public sealed class MeshRenderer : Renderer
    {
    }

    public sealed class MeshFilter : Component
    {
        Mesh _mesh;

        // As in Unity, reading mesh gives the filter its own mesh when it has none.
        public Mesh mesh { get { return _mesh ?? (_mesh = new Mesh()); } set { _mesh = value; } }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
    }

    public sealed class LineRenderer : Renderer
    {
        Vector3[] _positions = new Vector3[0];

        [Obsolete]
        public void SetWidth(float start, float end)
        {
            startWidth = start;
            endWidth = end;
        }

        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;

        public void SetPositions(Vector3[] positions) { _positions = (Vector3[])positions.Clone(); }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        /// <summary>
        /// The draw calls do nothing in this stub. In Unity they draw in the Scene view from gizmo
        /// callbacks.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawIcon(Vector3 center, string name) { }
        public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
    }

    [Serializable]
    public struct LayerMask
    {
        static readonly string[] Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        [SerializeField] int m_Mask;

        /// <summary>
        /// Only the built-in names in the table above are known, so a layer named in the project's
        /// settings gives -1 here, unlike in Unity.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            int i = Array.IndexOf(Names, layerName);
            return string.IsNullOrEmpty(layerName) ? -1 : i;
        }

    }

    public class Collider : Component
    {
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }

        /// <summary>
        /// Only CircleCollider2D overrides this here, so other colliders never report an overlap.
        /// Unity tests each collider's actual shape.
        /// </summary>
        public virtual bool OverlapPoint(Vector2 point)
        {
            return false;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        public override bool OverlapPoint(Vector2 point)
        {
            Vector3 c = transform.TransformPoint(offset);
            float r = radius * Math.Max(Math.Abs(transform.lossyScale.x), Math.Abs(transform.lossyScale.y));
            return ((Vector2)c - point).sqrMagnitude <= r * r;
        }
    }

    public struct RaycastHit2D
    {
        public float distance { get; set; }
        public Collider2D collider { get; set; }
    }

    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
    }

    // 2D queries against the live Collider2D components (point containment tests along the sweep).
    public static class Physics2D
    {
        public const int DefaultRaycastLayers = -5;

        static IEnumerable<Collider2D> Colliders(int layerMask)
        {
            return Object.FindObjectsOfType<Collider2D>().Where(c => c.isActiveAndEnabled && (layerMask & (1 << c.gameObject.layer)) != 0);
        }

        /// <summary>
        /// This samples the sweep instead of casting it. An infinite distance becomes 1000 units,
        /// and the path is split into steps about one radius long (radius 0.5 over 10 units gives
        /// 20 steps of 0.5). A hit's distance is that of the first step whose centre, or whose
        /// point one radius toward the collider's transform position, lies in the collider. Unlike
        /// Unity, hits are not exact contacts and carry no point or normal.
        /// </summary>
        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit2D>();
            Vector2 dir = direction.normalized;
            float len = float.IsInfinity(distance) ? 1000f : distance;
            int steps = Math.Max(1, (int)Math.Ceiling(len / Math.Max(radius, 0.01f)));
            foreach (Collider2D c in Colliders(layerMask))
            {
                for (int i = 0; i <= steps; i++)
                {
                    float d = len * i / steps;
                    Vector2 p = origin + dir * d;
                    Vector2 toCenter = (Vector2)c.transform.position - p;
                    Vector2 probe = toCenter.sqrMagnitude > radius * radius ? p + toCenter.normalized * radius : (Vector2)c.transform.position;
                    if (c.OverlapPoint(p) || c.OverlapPoint(probe))
                    {
                        hits.Add(new RaycastHit2D { collider = c, distance = d });
                        break;
                    }
                }
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
    public enum ReflectionProbeUsage { Off = 0, BlendProbes = 1, BlendProbesAndSkybox = 2, Simple = 3 }
    public enum LightProbeUsage { Off = 0, BlendProbes = 1, UseProxyVolume = 2 }
}
