// Stand-in for the DOTween library (DG.Tweening): shortcut tweens on Transform, RectTransform, UI, Slider and AudioMixer, plus DOKill/DOComplete.
using System;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        /// <summary>A tween from the getter's value (read when the tween starts) to endValue.</summary>
        internal static Tweener Create<T>(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            Tweener tween = new Tweener(target, duration);
            T startValue = default(T);
            tween.startup = () => startValue = getter();
            tween.apply = position => setter(lerp(startValue, endValue, tween.EasedAt(position)));
            return tween;
        }

        private static Tweener Create(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return Create(target, getter, setter, endValue, duration, (a, b, e) => a + ((b - a) * e));
        }

        private static Tweener Create(object target, DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Create(target, getter, setter, endValue, duration, (a, b, e) => a + ((b - a) * e));
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Create(target, () => target.localScale, x => target.localScale = x, endValue, duration);
        }

        /// <summary>
        /// Unlike DOTween, whose DOMove takes an optional snapping flag that rounds the values to
        /// whole numbers, this stub has no snapping parameter and always moves smoothly.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return Create(target, () => target.position, x => target.position = x, endValue, duration);
        }

        /// <summary>snapping: values are rounded to whole numbers.</summary>
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Create(target, () => target.localPosition, x => target.localPosition = snapping
                ? new Vector3((float)Math.Round(x.x), (float)Math.Round(x.y), (float)Math.Round(x.z)) : x, endValue, duration);
        }

        /// <summary>Rotates through euler angles (world rotation). FastBeyond360 keeps the full turn count;
        /// Fast takes each axis the short way.</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Tweener tween = new Tweener(target, duration);
            Vector3 startValue = Vector3.zero;
            Vector3 change = Vector3.zero;
            tween.startup = () =>
            {
                startValue = target.eulerAngles;
                change = endValue - startValue;
                if (mode == RotateMode.Fast)
                {
                    change = new Vector3(ShortestTurn(change.x), ShortestTurn(change.y), ShortestTurn(change.z));
                }
            };
            tween.apply = position => target.rotation = Quaternion.Euler(startValue + (change * tween.EasedAt(position)));
            return tween;
        }

        private static float ShortestTurn(float degrees)
        {
            degrees %= 360f;
            return degrees > 180f ? degrees - 360f : (degrees < -180f ? degrees + 360f : degrees);
        }

        public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            return Punch(target, () => target.localPosition, x => target.localPosition = x, punch, duration, vibrato, elasticity);
        }

        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            return Punch(target, () => target.localScale, x => target.localScale = x, punch, duration, vibrato, elasticity);
        }

        public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            return Punch(target, () => target.localEulerAngles, x => target.localRotation = Quaternion.Euler(x), punch, duration, vibrato, elasticity);
        }

        /// <summary>DOTween's punch: offsets from the start value that swing back and forth with decaying strength
        /// (vibrato swings per second, elasticity = how far the back swings go) and end at the start value.
        /// Each swing lasts longer than the previous one; the ease applies per swing.</summary>
        private static Tweener Punch(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 direction, float duration, int vibrato, float elasticity)
        {
            elasticity = Mathf.Clamp01(elasticity);
            float strength = direction.magnitude;
            int count = Math.Max(2, (int)(vibrato * duration));
            float decay = strength / count;
            float[] durations = new float[count];
            float sum = 0f;
            for (int i = 0; i < count; i++)
            {
                durations[i] = duration * ((i + 1) / (float)count);
                sum += durations[i];
            }
            Vector3[] offsets = new Vector3[count];
            for (int i = 0; i < count; i++)
            {
                durations[i] *= duration / sum;
                if (i == count - 1)
                {
                    offsets[i] = Vector3.zero;
                }
                else if (i == 0)
                {
                    offsets[i] = direction;
                }
                else
                {
                    offsets[i] = ClampMagnitude(direction, i % 2 == 1 ? strength * elasticity : strength) * (i % 2 == 1 ? -1f : 1f);
                }
                strength -= decay;
            }

            Tweener tween = new Tweener(target, duration);
            Vector3 startValue = Vector3.zero;
            tween.startup = () => startValue = getter();
            tween.apply = position =>
            {
                int segment = 0;
                float segmentStart = 0f;
                while (segment < count - 1 && position > segmentStart + durations[segment])
                {
                    segmentStart += durations[segment];
                    segment++;
                }
                Vector3 from = segment == 0 ? Vector3.zero : offsets[segment - 1];
                float fraction = durations[segment] > 0f ? Mathf.Clamp01((position - segmentStart) / durations[segment]) : 1f;
                setter(startValue + from + ((offsets[segment] - from) * tween.EaseFraction(fraction)));
            };
            return tween;
        }

        private static Vector3 ClampMagnitude(Vector3 vector, float maxLength)
        {
            float length = vector.magnitude;
            return length > maxLength && length > 0f ? vector * (maxLength / length) : vector;
        }

        /// <summary>
        /// DOTween's DOAnchorPos also takes an optional snapping flag; this stub has none, so
        /// anchored positions are never rounded.
        /// </summary>
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            return Create(target, () => target.anchoredPosition, x => target.anchoredPosition = x, endValue, duration, (a, b, e) => a + ((b - a) * e));
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Create(target, () => target.alpha, x => target.alpha = x, endValue, duration);
        }

        /// <summary>Fades the alpha of an Image, a TextMeshPro text or any other Graphic; the color's rgb is left as it is.</summary>
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return Create(target, () => target.color.a, x =>
            {
                Color color = target.color;
                color.a = x;
                target.color = color;
            }, endValue, duration);
        }

        /// <summary>
        /// DOTween's DOValue for a Slider takes an optional snapping flag; this stub has none, so
        /// the slider value is never rounded.
        /// </summary>
        public static Tweener DOValue(this Slider target, float endValue, float duration)
        {
            return Create(target, () => target.value, x => target.value = x, endValue, duration);
        }

        public static Tweener DOSetFloat(this AudioMixer target, string floatName, float endValue, float duration)
        {
            return Create(target, () =>
            {
                float value;
                target.GetFloat(floatName, out value);
                return value;
            }, x => target.SetFloat(floatName, x), endValue, duration);
        }

        /// <summary>Kills the free-standing tweens whose target is this component; complete: completes them first.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            int count = 0;
            foreach (Tween tween in DOTween.tweens.ToArray())
            {
                if (tween.active && ReferenceEquals(tween.target, target))
                {
                    tween.Kill(complete);
                    count++;
                }
            }
            return count;
        }

        /// <summary>Completes the free-standing tweens whose target is this component (firing their OnComplete).</summary>
        public static int DOComplete(this Component target, bool withCallbacks = false)
        {
            int count = 0;
            foreach (Tween tween in DOTween.tweens.ToArray())
            {
                if (tween.active && !tween.isComplete && tween.loops != -1 && ReferenceEquals(tween.target, target))
                {
                    tween.Complete(withCallbacks);
                    count++;
                }
            }
            return count;
        }
    }
}
