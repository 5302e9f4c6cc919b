// Stand-in for the DOTween library (DG.Tweening): the tween base with its clock, Tweener and the WaitForCompletion yield.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        public object target;

        internal float duration;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease easeType = Ease.OutQuad;
        internal bool autoKill = true;
        internal bool isIndependentUpdate;
        internal TweenCallback onStart;
        internal TweenCallback onUpdate;
        internal TweenCallback onComplete;

        internal bool active = true;
        internal bool isSequenced;
        internal bool creationLocked;
        internal bool isPlaying = true;
        internal bool isBackwards;
        internal bool isComplete;
        internal bool startupDone;
        internal bool playedOnce;
        internal bool delayComplete;
        internal float elapsedDelay;
        internal float fullPosition;

        internal Tween()
        {
            DOTween.tweens.Add(this);
        }

        internal float FullDuration
        {
            get { return loops == -1 ? float.PositiveInfinity : duration * loops; }
        }

        /// <summary>Captures the start values; false if that failed.</summary>
        internal abstract bool Startup();

        /// <summary>Applies a position inside one loop; false if the target is gone or the setter failed.</summary>
        internal abstract bool Apply(float loopPosition, bool updateMode);

        internal virtual void DoKill()
        {
            active = false;
            DOTween.tweens.Remove(this);
        }

        internal bool TargetAlive()
        {
            UnityEngine.Object unityTarget = target as UnityEngine.Object;
            return (object)unityTarget == null || unityTarget != null;
        }

        internal float EaseFraction(float fraction)
        {
            return DOTween.Evaluate(easeType, fraction);
        }

        /// <summary>One frame of a free-standing tween: delay, then move along its timeline.</summary>
        internal void Update(float deltaTime)
        {
            creationLocked = true;
            if (!isPlaying)
            {
                return;
            }
            if (!delayComplete)
            {
                elapsedDelay += deltaTime;
                if (elapsedDelay < delay)
                {
                    return;
                }
                deltaTime = elapsedDelay - delay;
                delayComplete = true;
            }
            Advance(fullPosition + (isBackwards ? -deltaTime : deltaTime), true);
        }

        /// <summary>Moves a free-standing tween and settles it: killed on failure or on completion
        /// (auto-kill), paused on completion without auto-kill or when a backwards play reaches the start.</summary>
        internal void Advance(float position, bool updateMode)
        {
            if (!Goto(position, updateMode))
            {
                DoKill();
                return;
            }
            if (!active)
            {
                return;
            }
            if (isComplete)
            {
                if (autoKill)
                {
                    DoKill();
                }
                else
                {
                    isPlaying = false;
                }
            }
            else if (isBackwards && fullPosition <= 0f)
            {
                isPlaying = false;
            }
        }

        /// <summary>Goes to a position on the whole timeline (loops included) and fires the tween's callbacks.
        /// updateMode is false for jumps (Complete), which skip OnStart and Sequence-internal callbacks.</summary>
        internal bool Goto(float position, bool updateMode)
        {
            creationLocked = true;
            if (!startupDone)
            {
                if (!TargetAlive() || !Startup())
                {
                    return false;
                }
                startupDone = true;
            }
            if (updateMode && !playedOnce)
            {
                playedOnce = true;
                DOTween.Fire(onStart);
                if (!active)
                {
                    return true;
                }
            }
            float full = FullDuration;
            fullPosition = position < 0f ? 0f : (position > full ? full : position);
            bool wasComplete = isComplete;
            isComplete = loops != -1 && fullPosition >= full;
            int loop;
            float loopPosition;
            if (isComplete)
            {
                loop = loops - 1;
                loopPosition = duration;
            }
            else
            {
                loop = duration > 0f ? (int)(fullPosition / duration) : 0;
                loopPosition = fullPosition - (loop * duration);
            }
            if (loopType == LoopType.Yoyo && loop % 2 == 1)
            {
                loopPosition = duration - loopPosition;
            }
            if (!Apply(loopPosition, updateMode))
            {
                return false;
            }
            DOTween.Fire(onUpdate);
            if (isComplete && !wasComplete && active)
            {
                DOTween.Fire(onComplete);
            }
            return true;
        }
    }

    /// <summary>A tween of one value between its start (read when it starts) and its end.</summary>
    public class Tweener : Tween
    {
        internal Action startup;
        /// <summary>Receives the raw position inside the loop (0..duration) and sets the eased value.</summary>
        internal Action<float> apply;

        internal Tweener(object target, float duration)
        {
            this.target = target;
            this.duration = duration;
        }

        internal override bool Startup()
        {
            try
            {
                startup();
                return true;
            }
            catch (Exception e)
            {
                DOTween.LogCaught(e);
                return false;
            }
        }

        internal override bool Apply(float loopPosition, bool updateMode)
        {
            if (!TargetAlive())
            {
                return false;
            }
            try
            {
                apply(loopPosition);
                return true;
            }
            catch (Exception e)
            {
                DOTween.LogCaught(e);
                return false;
            }
        }

        internal float EasedAt(float loopPosition)
        {
            return EaseFraction(duration > 0f ? loopPosition / duration : 1f);
        }
    }

    /// <summary>What WaitForCompletion returns: keeps a coroutine waiting until the tween completes or is killed.</summary>
    internal sealed class WaitForTweenCompletion : CustomYieldInstruction
    {
        private readonly Tween tween;

        internal WaitForTweenCompletion(Tween tween)
        {
            this.tween = tween;
        }

        public override bool keepWaiting
        {
            get { return tween.active && !tween.isComplete; }
        }
    }
}
