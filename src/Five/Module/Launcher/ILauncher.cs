namespace Five.Module.Launcher
{
    /// <summary>
    /// Starts one SDK. Launching again once launched does nothing.
    /// </summary>
    public interface ILauncher
    {
        void Launch();
    }
}
