using UnityEngine;

namespace Five.Module.Launcher
{
    /// <summary>
    /// Starts the AppLovin MAX ads SDK. No ad server is reachable here: it reports launched at once.
    /// </summary>
    public class MaxLauncher : ILauncher
    {
        public static bool IsLaunched { get; private set; }

        public void Launch()
        {
            if (IsLaunched) { return; }

            IsLaunched = true;
            Debug.Log("MAX launched (no server here)");
        }
    }
}
