using UnityEngine;

namespace MobileGame.UI
{
    /// <summary>
    /// The cross-promotion ads.
    /// </summary>
    public static class CrossPromo
    {
        /// <summary>
        /// The cross-promotion thumbnail: one creative at a time, shown in a screen rect given as
        /// fractions of the screen from the top-left corner. No ad server is reachable here, so
        /// the creatives are only counted.
        /// </summary>
        public static class Thumbnail
        {
            public static bool IsLoaded { get; private set; }
            public static bool IsVisible { get; private set; }
            public static int Creative { get; private set; }
            public static Rect ScreenRect { get; private set; }
            public static float Rotation { get; private set; }

            public static void Preload(bool force)
            {
                if (IsLoaded && force == false) { return; }

                IsLoaded = true;
                Debug.Log("Cross promo thumbnail loaded, creative " + Creative);
            }

            public static void Show(float x, float y, float width, float height, float rotation)
            {
                if (IsLoaded == false) { return; }

                ScreenRect = new Rect(x, y, width, height);
                Rotation = rotation;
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
                Creative++;
                IsLoaded = true;
                Debug.Log("Cross promo thumbnail refreshed, creative " + Creative);
            }
        }
    }
}
