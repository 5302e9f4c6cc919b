using UnityEngine;

namespace Five.Module.Launcher
{
    /// <summary>
    /// Starts the Facebook SDK. The SDK is not part of this build, so the launcher reports
    /// launched at once.
    /// </summary>
    public class FacebookLauncher : ILauncher
    {
        private bool launched;

        public void Launch()
        {
            if (launched) { return; }

            launched = true;
            Debug.Log("Facebook launched");
        }
    }
}
