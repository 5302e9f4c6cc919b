using UnityEngine;

namespace Five
{
    /// <summary>
    /// Yield helpers for coroutines.
    /// </summary>
    public static class Wait
    {
        public static WaitForSeconds For(float seconds)
        {
            return new WaitForSeconds(seconds);
        }
    }
}
