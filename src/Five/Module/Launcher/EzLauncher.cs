using System;

namespace Five.Module.Launcher
{
    /// <summary>
    /// Starts the SDKs one by one and reports the progress from 0 to exactly 1f.
    /// </summary>
    public static class EzLauncher
    {
        public static Action<float> onProgress;

        public static void Launch(ILauncher[] launchers)
        {
            for (int i = 0; i < launchers.Length; i++)
            {
                launchers[i].Launch();
                if (onProgress != null) { onProgress(i == launchers.Length - 1 ? 1f : (i + 1f) / launchers.Length); }
            }
        }
    }
}
