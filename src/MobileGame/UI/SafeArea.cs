using UnityEngine;

namespace MobileGame.UI
{
    /// <summary>
    /// The safe-area padding every screen applies on top of the device's safe area; the
    /// MobileController sets it to make room for a banner ad.
    /// </summary>
    public static class SafeArea
    {
        public static Rect globalSafeAreaPadding;
    }
}
