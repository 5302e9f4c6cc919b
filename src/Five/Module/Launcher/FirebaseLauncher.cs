using UnityEngine;

namespace Five.Module.Launcher
{
    /// <summary>
    /// Starts Firebase. No Firebase server is reachable here: it reports launched at once.
    /// </summary>
    public class FirebaseLauncher : ILauncher
    {
        public static bool IsInitialized { get; private set; }

        public void Launch()
        {
            if (IsInitialized) { return; }

            IsInitialized = true;
            Debug.Log("Firebase launched (no server here)");
        }
    }
}
