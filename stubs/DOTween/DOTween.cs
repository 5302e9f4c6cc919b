// Stand-in for the DOTween library (DG.Tweening): the DOTween entry points, the ease curves and the per-frame tick.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        /// <summary>Free-standing tweens, in creation order. Nested tweens are driven by their Sequence.</summary>
        internal static readonly List<Tween> tweens = new List<Tween>();

#pragma warning disable CA2255 // the stand-in hooks itself into the engine's frame loop on load
        [ModuleInitializer]
        internal static void HookIntoFrameLoop()
        {
            Engine.tweenTick = Tick;
            Engine.onReset += tweens.Clear;
        }
#pragma warning restore CA2255

        /// <summary>Advances every free-standing tween once per frame; tweens created during the tick wait for the next one.
        /// A tween whose Unity target was destroyed is killed without callbacks (safe mode).</summary>
        internal static void Tick()
        {
            if (tweens.Count == 0)
            {
                return;
            }
            foreach (Tween tween in tweens.ToArray())
            {
                if (!tween.active || tween.isSequenced)
                {
                    continue;
                }
                if (!tween.TargetAlive())
                {
                    tween.DoKill();
                    continue;
                }
                tween.Update(tween.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
            }
        }

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return ShortcutExtensions.Create(null, getter, setter, endValue, duration, (a, b, e) => a + ((b - a) * e));
        }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return ShortcutExtensions.Create(null, getter, setter, endValue, duration, (a, b, e) => (int)Math.Round(a + ((b - a) * e)));
        }

        /// <summary>True while a free-standing tween with this target is alive (a completed tween without auto-kill counts).</summary>
        public static bool IsTweening(object targetOrId)
        {
            foreach (Tween tween in tweens)
            {
                if (tween.active && ReferenceEquals(tween.target, targetOrId))
                {
                    return true;
                }
            }
            return false;
        }

        internal static void Fire(TweenCallback callback)
        {
            if (callback == null)
            {
                return;
            }
            try
            {
                callback();
            }
            catch (Exception e)
            {
                LogCaught(e);
            }
        }

        internal static void LogCaught(Exception e)
        {
            Debug.LogError("DOTween safe mode caught an error inside a tween: " + e);
        }

        /// <summary>Eased progress for a fraction of the duration (0..1); the Back eases overshoot.</summary>
        internal static float Evaluate(Ease ease, float t)
        {
            const float overshoot = 1.70158f;
            switch (ease)
            {
                case Ease.InQuad:
                    return t * t;
                case Ease.OutQuad:
                    return -t * (t - 2f);
                case Ease.OutQuart:
                    t -= 1f;
                    return -((t * t * t * t) - 1f);
                case Ease.InBack:
                    return t * t * (((overshoot + 1f) * t) - overshoot);
                case Ease.OutBack:
                    t -= 1f;
                    return (t * t * (((overshoot + 1f) * t) + overshoot)) + 1f;
                default:
                    return t;
            }
        }
    }
}
