using UnityEngine;

namespace MobileGame.UI
{
    /// <summary>
    /// The cross-promotion ads.
    /// </summary>
    public static class CrossPromo
    {
        /// <summary>
        /// The cross-promotion thumbnail, shown in a screen rect given as fractions of the screen
        /// from the top-left corner. The cross-promo SDK is not part of this build, so nothing is
        /// drawn.
        /// </summary>
        public static class Thumbnail
        {
            public static bool IsLoaded { get; private set; }
            public static bool IsVisible { get; private set; }

            public static void Preload(bool force)
            {
                if (IsLoaded && force == false) { return; }

                IsLoaded = true;
                Debug.Log("Cross promo thumbnail loaded");
            }

            public static void Show(float x, float y, float width, float height, float rotation)
            {
                if (IsLoaded == false) { return; }

                IsVisible = true;
            }

            public static void Hide()
            {
                IsVisible = false;
            }

            /// <summary>
            /// Loads the next creative.
            /// </summary>
            public static void Refresh()
            {
                IsLoaded = true;
                Debug.Log("Cross promo thumbnail refreshed");
            }
        }
    }
}
