// Stand-in for DOTween's shortcut extensions (DG.Tweening): DO* tweens on Transform, RectTransform, CanvasGroup,
// Graphic, Image, LayoutElement, ScrollRect and Slider; punch and shake are simple decaying oscillations.
using System;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Each DO* shortcut turns a getter and setter on its component into a tween. Float properties
    /// go through DOTween.To; vectors and colors go through Make with a component-wise blend;
    /// punch, shake, jump and path supply their own blend of start, end and eased time. Snapping
    /// rounds each value just before it is set. TweenMath holds the shared blend, distance and
    /// rounding helpers.
    /// </summary>
    internal static class TweenMath
    {
        internal static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * t;
        }

        internal static Vector2 Lerp(Vector2 a, Vector2 b, float t)
        {
            return new Vector2(Lerp(a.x, b.x, t), Lerp(a.y, b.y, t));
        }

        internal static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(Lerp(a.x, b.x, t), Lerp(a.y, b.y, t), Lerp(a.z, b.z, t));
        }

        internal static Color Lerp(Color a, Color b, float t)
        {
            return new Color(Lerp(a.r, b.r, t), Lerp(a.g, b.g, t), Lerp(a.b, b.b, t), Lerp(a.a, b.a, t));
        }

        internal static float Distance(float a, float b)
        {
            return Math.Abs(b - a);
        }

        internal static Vector3 Add(Vector3 a, Vector3 b, float scale)
        {
            return new Vector3(a.x + b.x * scale, a.y + b.y * scale, a.z + b.z * scale);
        }

        internal static float Snap(float v, bool snapping)
        {
            return snapping ? MathF.Round(v) : v;
        }

        internal static Vector2 Snap(Vector2 v, bool snapping)
        {
            return snapping ? new Vector2(MathF.Round(v.x), MathF.Round(v.y)) : v;
        }

        internal static Vector3 Snap(Vector3 v, bool snapping)
        {
            return snapping ? new Vector3(MathF.Round(v.x), MathF.Round(v.y), MathF.Round(v.z)) : v;
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// A speed-based flag has no effect on tweens built here, because no distance function
        /// reaches Startup. DOTween does apply speed-based timing to shortcut tweens.
        /// </summary>
        private static Tweener Make<T>(object target, DOGetter<T> getter, DOSetter<T> setter, T end, float duration,
            Func<T, T, float, T> calc, Ease ease = Ease.OutQuad)
        {
            var t = DOTween.Register(new ValueTweener<T>(getter, setter, end, duration, calc, null));
            t.target = target;
            t.ease = ease;
            return t;
        }

        private static Tweener Float(object target, DOGetter<float> getter, DOSetter<float> setter, float end,
            float duration, bool snapping = false)
        {
            Tweener t = DOTween.To(getter, v => setter(TweenMath.Snap(v, snapping)), end, duration);
            t.target = target;
            return t;
        }

        private static Tweener Vector(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 end,
            float duration, bool snapping = false)
        {
            return Make(target, getter, v => setter(TweenMath.Snap(v, snapping)), end, duration, TweenMath.Lerp);
        }

        private static Tweener Vector(object target, DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 end,
            float duration, bool snapping = false)
        {
            return Make(target, getter, v => setter(TweenMath.Snap(v, snapping)), end, duration, TweenMath.Lerp);
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Float(target, () => target.position.y, v =>
            {
                Vector3 p = target.position;
                p.y = v;
                target.position = p;
            }, endValue, duration, snapping);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vector(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, snapping);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Float(target, () => target.localPosition.y, v =>
            {
                Vector3 p = target.localPosition;
                p.y = v;
                target.localPosition = p;
            }, endValue, duration, snapping);
        }

        public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Float(target, () => target.localPosition.z, v =>
            {
                Vector3 p = target.localPosition;
                p.z = v;
                target.localPosition = p;
            }, endValue, duration, snapping);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Func<float, float, float, float> angle = (a, b, t) =>
            {
                float delta = b - a;
                if (mode == RotateMode.Fast)
                {
                    delta = ((delta % 360f) + 540f) % 360f - 180f;
                }
                return a + delta * t;
            };
            return Make(target, () => target.eulerAngles, v => target.eulerAngles = v, endValue, duration,
                (a, b, t) => new Vector3(angle(a.x, b.x, t), angle(a.y, b.y, t), angle(a.z, b.z, t)));
        }

        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            return Punch(target, () => target.localScale, v => target.localScale = v, punch, duration, vibrato, elasticity);
        }

        public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10,
            float elasticity = 1f, bool snapping = false)
        {
            return Punch(target, () => target.localPosition, v => target.localPosition = TweenMath.Snap(v, snapping),
                punch, duration, vibrato, elasticity);
        }

        // Oscillates around the start value with a linearly decaying amplitude; elasticity scales the swing back.
        private static Tweener Punch(Transform target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 punch,
            float duration, int vibrato, float elasticity)
        {
            return Make(target, getter, setter, punch, duration, (start, p, t) =>
            {
                if (t >= 1f)
                {
                    return start;
                }
                float wave = MathF.Sin(Math.Max(1, vibrato) * MathF.PI * t);
                if (wave < 0f)
                {
                    wave *= Math.Clamp(elasticity, 0f, 1f);
                }
                return TweenMath.Add(start, p, wave * (1f - t));
            }, Ease.Linear);
        }

        // Jumps to random offsets (a new one vibrato times per second) whose size decays to zero.
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10,
            float randomness = 90f, bool snapping = false)
        {
            var random = new System.Random();
            int step = -1;
            var offset = new Vector3(0f, 0f, 0f);
            return Make(target, () => target.localPosition, v => target.localPosition = TweenMath.Snap(v, snapping),
                new Vector3(strength, strength, strength), duration, (start, s, t) =>
                {
                    if (t >= 1f)
                    {
                        return start;
                    }
                    int current = (int)(t * duration * Math.Max(1, vibrato));
                    if (current != step)
                    {
                        step = current;
                        float spread = Math.Clamp(randomness, 0f, 180f) / 180f;
                        offset = new Vector3(Rand(random, spread), Rand(random, spread), Rand(random, spread));
                    }
                    return new Vector3(start.x + offset.x * s.x * (1f - t), start.y + offset.y * s.y * (1f - t),
                        start.z + offset.z * s.z * (1f - t));
                }, Ease.Linear);
        }

        private static float Rand(System.Random random, float spread)
        {
            return (float)(random.NextDouble() * 2.0 - 1.0) * Math.Max(spread, 0.1f);
        }

        /// <summary>
        /// In DOTween, DOJump returns a Sequence. Here it is a single Tweener.
        /// </summary>
        public static Tweener DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration,
            bool snapping = false)
        {
            return Jump(target, () => target.position, v => target.position = TweenMath.Snap(v, snapping), endValue,
                jumpPower, numJumps, duration);
        }

        public static Tweener DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps,
            float duration, bool snapping = false)
        {
            return Jump(target, () => target.localPosition, v => target.localPosition = TweenMath.Snap(v, snapping),
                endValue, jumpPower, numJumps, duration);
        }

        // Moves straight to the end while hopping numJumps arcs of height jumpPower on the y axis.
        private static Tweener Jump(Transform target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 end,
            float power, int jumps, float duration)
        {
            return Make(target, getter, setter, end, duration, (a, b, t) =>
            {
                Vector3 v = TweenMath.Lerp(a, b, t);
                v.y += power * Math.Abs(MathF.Sin(Math.Max(1, jumps) * MathF.PI * Math.Clamp(t, 0f, 1f)));
                return v;
            });
        }

        // Follows the waypoints in straight lines (from the current position) at an even speed.
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear,
            PathMode pathMode = PathMode.Full3D, int resolution = 10)
        {
            // pathType, pathMode and resolution are ignored here, so a path is always straight
            // segments. DOTween uses them for curved paths such as CatmullRom and for how finely a
            // path is sampled.
            Vector3[] points = path ?? new Vector3[0];
            Vector3 last = points.Length > 0 ? points[points.Length - 1] : target.position;
            return Make(target, () => target.position, v => target.position = v, last, duration, (start, end, t) =>
            {
                float total = 0f;
                Vector3 from = start;
                foreach (Vector3 p in points)
                {
                    total += Length(from, p);
                    from = p;
                }
                float travelled = Math.Clamp(t, 0f, 1f) * total;
                from = start;
                foreach (Vector3 p in points)
                {
                    float segment = Length(from, p);
                    if (travelled <= segment && segment > 0f)
                    {
                        return TweenMath.Lerp(from, p, travelled / segment);
                    }
                    travelled -= segment;
                    from = p;
                }
                return from;
            }, Ease.OutQuad);
        }

        private static float Length(Vector3 a, Vector3 b)
        {
            return MathF.Sqrt((b.x - a.x) * (b.x - a.x) + (b.y - a.y) * (b.y - a.y) + (b.z - a.z) * (b.z - a.z));
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return Vector(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, snapping);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return Float(target, () => target.anchoredPosition.y, v =>
            {
                Vector2 p = target.anchoredPosition;
                p.y = v;
                target.anchoredPosition = p;
            }, endValue, duration, snapping);
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return Vector(target, () => target.sizeDelta, v => target.sizeDelta = v, endValue, duration, snapping);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Float(target, () => target.alpha, v => target.alpha = v, endValue, duration);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return Float(target, () => target.color.a, v =>
            {
                Color c = target.color;
                c.a = v;
                target.color = c;
            }, endValue, duration);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return Make(target, () => target.color, v => target.color = v, endValue, duration, TweenMath.Lerp);
        }

        public static Tweener DOFillAmount(this Image target, float end, float duration)
        {
            return Float(target, () => target.fillAmount, v => target.fillAmount = Math.Clamp(v, 0f, 1f), end, duration);
        }

        public static Tweener DOPreferredSize(this LayoutElement target, Vector2 endValue, float duration, bool snapping = false)
        {
            return Vector(target, () => new Vector2(target.preferredWidth, target.preferredHeight), v =>
            {
                target.preferredWidth = v.x;
                target.preferredHeight = v.y;
            }, endValue, duration, snapping);
        }

        public static Tweener DOFlexibleSize(this LayoutElement target, Vector2 endValue, float duration, bool snapping = false)
        {
            return Vector(target, () => new Vector2(target.flexibleWidth, target.flexibleHeight), v =>
            {
                target.flexibleWidth = v.x;
                target.flexibleHeight = v.y;
            }, endValue, duration, snapping);
        }

        public static Tweener DOHorizontalNormalizedPos(this ScrollRect target, float endValue, float duration, bool snapping = false)
        {
            return Float(target, () => target.horizontalNormalizedPosition, v => target.horizontalNormalizedPosition = v,
                endValue, duration, snapping);
        }

        public static Tweener DOValue(this Slider target, float endValue, float duration, bool snapping = false)
        {
            return Float(target, () => target.value, v => target.value = v, endValue, duration, snapping);
        }
    }
}
