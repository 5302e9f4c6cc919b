// Stand-in for the DOTween library (DG.Tweening): chained tween settings, Sequence building and tween control.
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.easeType = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (!t.creationLocked)
            {
                t.delay = delay;
                t.delayComplete = delay <= 0f;
            }
            return t;
        }

        /// <summary>loops = -1 repeats forever.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (!t.creationLocked)
            {
                t.loops = loops < -1 ? -1 : (loops == 0 ? 1 : loops);
                t.loopType = loopType;
            }
            return t;
        }

        /// <summary>true: the tween runs on unscaled time, ignoring Time.timeScale.</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.isIndependentUpdate = isIndependentUpdate;
            return t;
        }

        /// <summary>false: the tween stays alive after completing, so it can be restarted or rewound.</summary>
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
        {
            if (!t.creationLocked)
            {
                t.autoKill = autoKillOnCompletion;
            }
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStart = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onUpdate = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            s.AddTween(atPosition, t);
            return s;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            s.AddTween(s.duration, t);
            return s;
        }

        /// <summary>Inserts at the start time of the tween inserted or appended just before.</summary>
        public static Sequence Join(this Sequence s, Tween t)
        {
            s.AddTween(s.lastTweenInsertTime, t);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            if (s.active && !s.creationLocked)
            {
                s.duration += interval;
            }
            return s;
        }

        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback)
        {
            s.AddCallback(atPosition, callback);
            return s;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>Jumps to the end (not for infinite loops) and fires OnComplete; killed after if auto-kill is on.
        /// withCallbacks: a Sequence also fires the internal callbacks it jumps over.</summary>
        public static void Complete(this Tween t, bool withCallbacks = false)
        {
            if (!t.active || t.isSequenced || t.loops == -1 || t.isComplete)
            {
                return;
            }
            t.delayComplete = true;
            t.isBackwards = false;
            t.Advance(t.FullDuration, withCallbacks);
        }

        /// <summary>Kills the tween; complete: completes it first (firing OnComplete).</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (!t.active || t.isSequenced)
            {
                return;
            }
            if (complete)
            {
                t.Complete();
                if (!t.active)
                {
                    return;
                }
            }
            t.DoKill();
        }

        /// <summary>Rewinds to the start values (delay included) and plays again; for tweens kept alive with SetAutoKill(false).</summary>
        public static void Restart(this Tween t)
        {
            if (!t.active || t.isSequenced)
            {
                return;
            }
            t.isBackwards = false;
            if (t.startupDone && !t.Goto(0f, false))
            {
                t.DoKill();
                return;
            }
            t.fullPosition = 0f;
            t.isComplete = false;
            t.elapsedDelay = 0f;
            t.delayComplete = t.delay <= 0f;
            t.isPlaying = true;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t.active && !t.isSequenced)
            {
                t.isPlaying = true;
            }
            return t;
        }

        /// <summary>Plays the tween backwards from where it is to its start; it pauses there.</summary>
        public static void SmoothRewind(this Tween t)
        {
            if (!t.active || t.isSequenced)
            {
                return;
            }
            t.delayComplete = true;
            t.isBackwards = true;
            t.isPlaying = true;
        }

        /// <summary>Duration without the delay; includeLoops: times the loops (infinite loops: Infinity).</summary>
        public static float Duration(this Tween t, bool includeLoops = true)
        {
            return includeLoops ? t.FullDuration : t.duration;
        }

        public static CustomYieldInstruction WaitForCompletion(this Tween t)
        {
            return new WaitForTweenCompletion(t);
        }
    }
}
