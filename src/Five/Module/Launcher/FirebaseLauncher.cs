using UnityEngine;

namespace Five.Module.Launcher
{
    /// <summary>
    /// Starts Firebase. The SDK is not part of this build, so the launcher reports
    /// launched at once.
    /// </summary>
    public class FirebaseLauncher : ILauncher
    {
        public static bool IsInitialized { get; private set; }

        public void Launch()
        {
            if (IsInitialized) { return; }

            IsInitialized = true;
            Debug.Log("Firebase launched");
        }
    }
}
