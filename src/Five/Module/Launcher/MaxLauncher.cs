using UnityEngine;

namespace Five.Module.Launcher
{
    /// <summary>
    /// Starts the AppLovin MAX ads SDK. The SDK is not part of this build, so the launcher reports
    /// launched at once.
    /// </summary>
    public class MaxLauncher : ILauncher
    {
        public static bool IsLaunched { get; private set; }

        public void Launch()
        {
            if (IsLaunched) { return; }

            IsLaunched = true;
            Debug.Log("MAX launched");
        }
    }
}
