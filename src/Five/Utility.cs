using System.Globalization;

using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Five
{
    /// <summary>
    /// Helpers for UI intros and outros. Each SetTo* call puts an element in its hidden starting
    /// state and returns the original value, which the caller later tweens back to.
    /// </summary>
    public static class Utility
    {
        public static Vector3 SetToZeroScale(this RectTransform t)
        {
            Vector3 original = t.localScale;
            t.localScale = Vector3.zero;
            return original;
        }

        public static Quaternion SetToZeroRotation(this RectTransform t)
        {
            Quaternion original = t.localRotation;
            t.localRotation = Quaternion.identity;
            return original;
        }

        /// <summary>
        /// Sets the alpha to zero and returns the original colour.
        /// </summary>
        public static Color SetToTransparent(this Graphic g)
        {
            Color original = g.color;
            Color transparent = original;
            transparent.a = 0f;
            g.color = transparent;
            return original;
        }

        public static Vector3 SetToTopLocal(this RectTransform t)
        {
            return MoveLocal(t, Vector3.up * Screen.height);
        }

        public static Vector3 SetToBottomLocal(this RectTransform t)
        {
            return MoveLocal(t, Vector3.down * Screen.height);
        }

        public static Vector3 SetToLeftLocal(this RectTransform t)
        {
            return MoveLocal(t, Vector3.left * Screen.width);
        }

        public static Vector2 SetToTopAnchored(this RectTransform t)
        {
            return MoveAnchored(t, new Vector2(0f, Screen.height));
        }

        public static Vector2 SetToLeftAnchored(this RectTransform t)
        {
            return MoveAnchored(t, new Vector2(-Screen.width, 0f));
        }

        public static Vector2 SetToRightAnchored(this RectTransform t)
        {
            return MoveAnchored(t, new Vector2(Screen.width, 0f));
        }

        public static Vector2 SetToBottomAnchored(this RectTransform t)
        {
            return MoveAnchored(t, new Vector2(0f, -Screen.height));
        }

        /// <summary>
        /// Activates the object for the tween that brings it in and returns the tween.
        /// </summary>
        public static T Show<T>(GameObject go, T tween) where T : Tween
        {
            go.SetActive(true);
            return tween;
        }

        /// <summary>
        /// Deactivates the object once the tween that takes it out completes; returns the tween.
        /// </summary>
        public static T Hide<T>(GameObject go, T tween) where T : Tween
        {
            tween.OnComplete(() => go.SetActive(false));
            return tween;
        }

        /// <summary>
        /// The number with thousands separators, e.g. 12,345.
        /// </summary>
        public static string Format(this int value)
        {
            return value.ToString("#,0", CultureInfo.InvariantCulture);
        }

        public static string Format(this long value)
        {
            return value.ToString("#,0", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Thousands separators and up to two decimals, e.g. 1,234.5 or 0.99.
        /// </summary>
        public static string Format(this float value)
        {
            return value.ToString("#,0.##", CultureInfo.InvariantCulture);
        }

        public static void SetLayerRecursively(this GameObject go, int layer)
        {
            go.layer = layer;
            foreach (Transform child in go.transform)
            {
                child.gameObject.SetLayerRecursively(layer);
            }
        }

        private static Vector3 MoveLocal(RectTransform t, Vector3 offset)
        {
            Vector3 original = t.localPosition;
            t.localPosition = original + offset;
            return original;
        }

        private static Vector2 MoveAnchored(RectTransform t, Vector2 offset)
        {
            Vector2 original = t.anchoredPosition;
            t.anchoredPosition = original + offset;
            return original;
        }
    }
}
