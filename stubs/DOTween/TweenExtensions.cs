// Stand-in for DOTween (DG.Tweening): the settings and control extensions that the game chains on tweens
// (SetEase, SetId, SetDelay, SetUpdate, SetSpeedBased, OnComplete, From, Play, WaitForCompletion).
using DG.Tweening.Core.Enums;
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetId<T>(this T t, object id) where T : Tween
        {
            t.id = id;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.independentUpdate = isIndependentUpdate;
            return t;
        }

        // The duration becomes a speed (units per second); no effect on tweens nested in a Sequence.
        public static T SetSpeedBased<T>(this T t) where T : Tween
        {
            if (!t.started)
            {
                t.speedBased = true;
            }
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static Tweener From(this Tweener t)
        {
            t.MakeFrom();
            return t;
        }
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween
        {
            if (t.state == TweenState.Paused)
            {
                t.state = TweenState.Playing;
            }
            return t;
        }

        // A coroutine that ends when the tween completes or is killed.
        public static YieldInstruction WaitForCompletion(this Tween t)
        {
            return DOTween.WaitFor(t);
        }
    }
}
