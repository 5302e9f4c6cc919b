// Stand-in for the DOTween library (DG.Tweening): Sequence, a timeline that drives its nested tweens and callbacks.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        private sealed class Item
        {
            public float start;
            public Tween tween;
            public TweenCallback callback;
            public bool fired;
        }

        private List<Item> items = new List<Item>();
        private float lastPosition;
        internal float lastTweenInsertTime;

        internal Sequence()
        {
            easeType = Ease.Linear;
        }

        /// <summary>Adds a tween at a time. Refused (the tween then plays on its own) once the sequence
        /// has started or been killed, or if the tween already runs or belongs to another sequence.</summary>
        internal void AddTween(float atPosition, Tween tween)
        {
            if (!active || creationLocked)
            {
                Debug.LogWarning("DOTween: this Sequence has already started or was killed; the tween is not added and plays on its own");
                return;
            }
            if (!tween.active || tween.isSequenced || tween.creationLocked)
            {
                Debug.LogWarning("DOTween: the tween is killed, nested or already started and cannot be added to a Sequence");
                return;
            }
            DOTween.tweens.Remove(tween);
            tween.isSequenced = true;
            lastTweenInsertTime = atPosition;
            atPosition += tween.delay;
            tween.delay = 0f;
            tween.delayComplete = true;
            items.Add(new Item { start = atPosition, tween = tween });
            float end = atPosition + tween.FullDuration;
            if (end > duration)
            {
                duration = end;
            }
        }

        internal void AddCallback(float atPosition, TweenCallback callback)
        {
            if (!active || creationLocked)
            {
                Debug.LogWarning("DOTween: this Sequence has already started or was killed; the callback is not added");
                return;
            }
            items.Add(new Item { start = atPosition, callback = callback });
            if (atPosition > duration)
            {
                duration = atPosition;
            }
        }

        internal override bool Startup()
        {
            // Stable order by start time, so tweens of one target that follow each other apply in turn.
            List<Item> sorted = new List<Item>(items.Count);
            foreach (Item item in items)
            {
                int index = sorted.Count;
                while (index > 0 && sorted[index - 1].start > item.start)
                {
                    index--;
                }
                sorted.Insert(index, item);
            }
            items = sorted;
            return true;
        }

        internal override bool Apply(float loopPosition, bool updateMode)
        {
            float to = duration > 0f ? EaseFraction(loopPosition / duration) * duration : loopPosition;
            float from = lastPosition;
            lastPosition = to;
            if (to >= from)
            {
                for (int i = 0; i < items.Count && active; i++)
                {
                    Item item = items[i];
                    if (item.start > to)
                    {
                        continue;
                    }
                    if (item.callback != null)
                    {
                        if (!item.fired)
                        {
                            item.fired = true;
                            if (updateMode)
                            {
                                DOTween.Fire(item.callback);
                            }
                        }
                    }
                    else if (item.tween.active && !item.tween.isComplete && !item.tween.Goto(to - item.start, updateMode))
                    {
                        item.tween.active = false;
                    }
                }
            }
            else
            {
                for (int i = items.Count - 1; i >= 0 && active; i--)
                {
                    Item item = items[i];
                    float local = to - item.start;
                    if (local < 0f)
                    {
                        local = 0f;
                    }
                    if (item.callback != null)
                    {
                        if (item.start > to)
                        {
                            item.fired = false;
                        }
                    }
                    else if (item.tween.active && item.tween.startupDone && item.tween.fullPosition > local
                        && !item.tween.Goto(local, updateMode))
                    {
                        item.tween.active = false;
                    }
                }
            }
            return true;
        }

        internal override void DoKill()
        {
            base.DoKill();
            foreach (Item item in items)
            {
                if (item.tween != null)
                {
                    item.tween.active = false;
                }
            }
        }
    }
}
