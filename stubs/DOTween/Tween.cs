// Stand-in for DOTween (DG.Tweening): tweens and sequences that really run, advanced each frame by a hidden
// "[DOTween]" MonoBehaviour (Time.deltaTime, or the unscaled delta after SetUpdate(true)); killed on completion.
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Core.Enums;
using UnityEngine;

namespace DG.Tweening.Core
{
    /// <summary>
    /// Tweens live in one static active list, and the hidden host's Update walks that list each
    /// frame. For each tween, Update first uses up its delay, then advances its position and
    /// applies it through Goto. Completion or a kill takes the tween out of the list. A sequence
    /// removes the tweens it nests from that list and drives them with its own local time.
    /// EaseCurves maps normalized time for plain tweens and sequences alike.
    /// </summary>
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    // The hidden host whose Update drives every playing tween.
    internal sealed class DOTweenComponent : MonoBehaviour
    {
        private void Update()
        {
            // Every tween advances in Update here. DOTween can also update tweens in LateUpdate or
            // FixedUpdate.
            DOTween.Tick();
        }
    }
}

namespace DG.Tweening.Core.Enums
{
    internal enum TweenState
    {
        Playing,
        Paused,
        Complete,
        Killed
    }
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Unset, Linear,
        InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce
    }

    public enum RotateMode
    {
        Fast,
        FastBeyond360
    }

    public enum PathType
    {
        Linear
    }

    public enum PathMode
    {
        Full3D
    }

    public abstract class Tween
    {
        public float timeScale = 1f;

        internal object id;
        internal object target;
        internal float delay;
        internal float duration;
        internal Ease ease = Ease.OutQuad;
        internal bool independentUpdate;
        internal bool speedBased;
        internal bool nested;
        internal TweenCallback onComplete;
        internal TweenCallback onStep;
        internal TweenState state = TweenState.Playing;
        internal bool started;
        internal float elapsedDelay;
        internal float position;

        internal bool Alive => state != TweenState.Killed;

        // Captures the start values the first time the tween moves.
        internal abstract void Startup();

        // Applies the tween at a time in [0, duration].
        internal abstract void Goto(float time, bool fireCallbacks);

        // Puts the target back to its start values (nested tweens included).
        internal virtual void RewindValues()
        {
            if (started)
            {
                Goto(0f, false);
            }
        }

        internal void Update(float deltaTime)
        {
            if (state != TweenState.Playing)
            {
                return;
            }
            deltaTime *= timeScale;
            if (elapsedDelay < delay)
            {
                elapsedDelay += deltaTime;
                if (elapsedDelay < delay)
                {
                    return;
                }
                deltaTime = elapsedDelay - delay;
                elapsedDelay = delay;
            }
            EnsureStarted();
            position = Math.Min(duration, position + deltaTime);
            Goto(position, true);
            // There are no loops here: a tween finishes once its position reaches duration.
            // DOTween can restart it instead when SetLoops is used.
            if (state == TweenState.Playing && position >= duration)
            {
                Finish();
            }
        }

        // Driven by a parent sequence with the local time of this tween.
        internal void UpdateNested(float time)
        {
            EnsureStarted();
            position = time;
            Goto(time, true);
            if (time >= duration && state != TweenState.Complete)
            {
                state = TweenState.Complete;
                onStep?.Invoke();
                onComplete?.Invoke();
            }
            else if (time < duration)
            {
                state = TweenState.Playing;
            }
        }

        internal void EnsureStarted()
        {
            if (!started)
            {
                started = true;
                Startup();
            }
        }

        internal void Finish()
        {
            state = TweenState.Complete;
            onStep?.Invoke();
            onComplete?.Invoke();
            if (state == TweenState.Complete && !nested)
            {
                DOTween.Remove(this);
            }
        }

        internal void Complete(bool withCallbacks)
        {
            if (state == TweenState.Killed || state == TweenState.Complete)
            {
                return;
            }
            EnsureStarted();
            elapsedDelay = delay;
            position = duration;
            Goto(duration, withCallbacks);
            Finish();
        }

        internal void Rewind(bool includeDelay)
        {
            if (state == TweenState.Killed)
            {
                return;
            }
            RewindValues();
            position = 0f;
            if (includeDelay)
            {
                elapsedDelay = 0f;
            }
            state = TweenState.Paused;
        }

        internal bool Matches(object targetOrId)
        {
            return (id != null && id.Equals(targetOrId)) || (target != null && ReferenceEquals(target, targetOrId));
        }
    }

    public abstract class Tweener : Tween
    {
        // Turns the tween into a FROM tween: the target jumps to the given value and tweens back to where it was.
        internal abstract void MakeFrom();
    }

    // A tweener over one value of type T: calc(start, end, easedTime) gives the value to set.
    internal sealed class ValueTweener<T> : Tweener
    {
        private readonly DOGetter<T> _getter;
        private readonly DOSetter<T> _setter;
        private readonly Func<T, T, float, T> _calc;
        private readonly Func<T, T, float> _distance;
        private T _start;
        private T _end;
        private bool _hasStart;

        internal ValueTweener(DOGetter<T> getter, DOSetter<T> setter, T end, float duration,
            Func<T, T, float, T> calc, Func<T, T, float> distance)
        {
            _getter = getter;
            _setter = setter;
            _end = end;
            _calc = calc;
            _distance = distance;
            this.duration = duration;
        }

        internal override void Startup()
        {
            if (!_hasStart)
            {
                _start = _getter();
                _hasStart = true;
            }
            if (speedBased && _distance != null)
            {
                duration = duration > 0f ? _distance(_start, _end) / duration : 0f;
            }
        }

        internal override void Goto(float time, bool fireCallbacks)
        {
            float t = duration > 0f ? Math.Clamp(time / duration, 0f, 1f) : 1f;
            _setter(_calc(_start, _end, EaseCurves.Evaluate(ease, t)));
        }

        internal override void MakeFrom()
        {
            T from = _end;
            _end = _getter();
            _start = from;
            _hasStart = true;
            _setter(from);
        }
    }

    public sealed class Sequence : Tween
    {
        private struct Item
        {
            public float Start;
            public Tween Tween;
            public TweenCallback Callback;
        }

        private readonly List<Item> _items = new List<Item>();
        private float _lastInsert;
        private float _lastTime = -1f;

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        public Sequence Append(Tween t)
        {
            return Nest(t, duration);
        }

        public Sequence Join(Tween t)
        {
            return Nest(t, _lastInsert);
        }

        public Sequence Insert(float atPosition, Tween t)
        {
            return Nest(t, atPosition);
        }

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            return InsertCallback(duration, callback);
        }

        public Sequence InsertCallback(float atPosition, TweenCallback callback)
        {
            _items.Add(new Item { Start = atPosition, Callback = callback });
            duration = Math.Max(duration, atPosition);
            return this;
        }

        private Sequence Nest(Tween t, float atPosition)
        {
            if (t == null || t.nested || !t.Alive)
            {
                return this;
            }
            DOTween.Remove(t);
            t.state = TweenState.Playing;
            t.nested = true;
            t.speedBased = false;
            _lastInsert = atPosition;
            atPosition += t.delay;
            t.delay = t.elapsedDelay = 0f;
            _items.Add(new Item { Start = atPosition, Tween = t });
            duration = Math.Max(duration, atPosition + t.duration);
            return this;
        }

        internal override void Startup()
        {
        }

        internal override void Goto(float time, bool fireCallbacks)
        {
            if (duration > 0f && ease != Ease.Linear)
            {
                time = EaseCurves.Evaluate(ease, time / duration) * duration;
            }
            float previous = _lastTime;
            _lastTime = time;
            foreach (Item item in _items.ToArray())
            {
                if (item.Tween != null)
                {
                    Tween t = item.Tween;
                    bool done = t.state == TweenState.Complete && time >= item.Start + t.duration;
                    if (time >= item.Start && !done)
                    {
                        t.UpdateNested(Math.Min(t.duration, time - item.Start));
                    }
                }
                else if (fireCallbacks && previous < item.Start && item.Start <= time)
                {
                    item.Callback?.Invoke();
                }
                if (!Alive)
                {
                    return;
                }
            }
        }

        internal override void RewindValues()
        {
            for (int i = _items.Count - 1; i >= 0; i--)
            {
                Tween t = _items[i].Tween;
                if (t != null && t.started)
                {
                    t.RewindValues();
                    t.position = 0f;
                    t.state = TweenState.Playing;
                }
            }
            _lastTime = -1f;
        }
    }

    public static class DOTween
    {
        private static readonly List<Tween> _active = new List<Tween>();
        private static DOTweenComponent _host;

        public static Sequence Sequence()
        {
            return Register(new Sequence());
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Register(new ValueTweener<float>(getter, setter, endValue, duration, TweenMath.Lerp, TweenMath.Distance));
        }

        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            float current = startValue;
            return To(() => current, v =>
            {
                current = v;
                setter(v);
            }, endValue, duration);
        }

        public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            return To(() => getter().a, a =>
            {
                Color c = getter();
                c.a = a;
                setter(c);
            }, endValue, duration);
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            int count = 0;
            foreach (Tween t in Find(targetOrId))
            {
                if (complete)
                {
                    t.Complete(true);
                }
                Remove(t);
                count++;
            }
            return count;
        }

        public static int Complete(object targetOrId, bool withCallbacks = false)
        {
            int count = 0;
            foreach (Tween t in Find(targetOrId))
            {
                if (t.Alive && t.state != TweenState.Complete)
                {
                    t.Complete(withCallbacks);
                    count++;
                }
            }
            return count;
        }

        public static int Rewind(object targetOrId, bool includeDelay = true)
        {
            int count = 0;
            foreach (Tween t in Find(targetOrId))
            {
                t.Rewind(includeDelay);
                count++;
            }
            return count;
        }

        internal static T Register<T>(T t) where T : Tween
        {
            if (_host == null)
            {
                // A new host means a fresh engine world: tweens of the old one are dropped.
                foreach (Tween old in _active)
                {
                    old.state = TweenState.Killed;
                }
                _active.Clear();
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                _host = go.AddComponent<DOTweenComponent>();
            }
            _active.Add(t);
            return t;
        }

        internal static void Remove(Tween t)
        {
            t.state = TweenState.Killed;
            _active.Remove(t);
        }

        internal static void Tick()
        {
            foreach (Tween t in _active.ToArray())
            {
                if (!t.Alive)
                {
                    continue;
                }
                // Like DOTween's safe mode: a tween whose target was destroyed or that throws is killed.
                if (t.target is UnityEngine.Object o && o == null)
                {
                    Remove(t);
                    continue;
                }
                try
                {
                    t.Update(t.independentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Remove(t);
                }
            }
        }

        internal static Coroutine WaitFor(Tween t)
        {
            return _host.StartCoroutine(WaitRoutine(t));
        }

        private static IEnumerator WaitRoutine(Tween t)
        {
            while (t.Alive && t.state != TweenState.Complete)
            {
                yield return null;
            }
        }

        private static List<Tween> Find(object targetOrId)
        {
            var found = new List<Tween>();
            if (targetOrId != null)
            {
                foreach (Tween t in _active)
                {
                    if (t.Alive && t.Matches(targetOrId))
                    {
                        found.Add(t);
                    }
                }
            }
            return found;
        }
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            Sequence s = DOTween.Sequence().AppendInterval(delay);
            s.onStep = callback;
            s.independentUpdate = ignoreTimeScale;
            return s;
        }
    }

    internal static class EaseCurves
    {
        private const float BackOvershoot = 1.70158f;

        internal static float Evaluate(Ease ease, float t)
        {
            if (ease == Ease.Linear)
            {
                return t;
            }
            // Unset and any value outside the table fall back to OutQuad. The enum here also lacks
            // the Flash eases that DOTween offers.
            if (ease < Ease.InSine || ease > Ease.InOutBounce)
            {
                ease = Ease.OutQuad;
            }
            int family = ((int)ease - 2) / 3;
            switch (((int)ease - 2) % 3)
            {
                case 0:
                    return In(family, t);
                case 1:
                    return 1f - In(family, 1f - t);
                default:
                    return t < 0.5f ? In(family, 2f * t) / 2f : 1f - In(family, 2f - 2f * t) / 2f;
            }
        }

        // The "In" curve of each family: Sine, Quad, Cubic, Quart, Quint, Expo, Circ, Elastic, Back, Bounce.
        private static float In(int family, float t)
        {
            switch (family)
            {
                case 0:
                    return 1f - MathF.Cos(t * MathF.PI / 2f);
                case 1:
                case 2:
                case 3:
                case 4:
                    return MathF.Pow(t, family + 1);
                case 5:
                    return t <= 0f ? 0f : MathF.Pow(2f, 10f * (t - 1f));
                case 6:
                    return 1f - MathF.Sqrt(Math.Max(0f, 1f - t * t));
                case 7:
                    return t <= 0f || t >= 1f ? t : -MathF.Pow(2f, 10f * (t - 1f)) * MathF.Sin((t - 1.075f) * 2f * MathF.PI / 0.3f);
                case 8:
                    return t * t * ((BackOvershoot + 1f) * t - BackOvershoot);
                default:
                    return 1f - BounceOut(1f - t);
            }
        }

        private static float BounceOut(float t)
        {
            if (t < 1f / 2.75f)
            {
                return 7.5625f * t * t;
            }
            if (t < 2f / 2.75f)
            {
                t -= 1.5f / 2.75f;
                return 7.5625f * t * t + 0.75f;
            }
            if (t < 2.5f / 2.75f)
            {
                t -= 2.25f / 2.75f;
                return 7.5625f * t * t + 0.9375f;
            }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }
    }
}
