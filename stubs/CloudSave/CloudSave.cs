// Stand-in for the cloud save service (a player's saved game kept online): the bytes go to a folder of this machine.
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Saved games by name. No server is reachable here, so an upload is written to the "cloud"
/// folder under Application.persistentDataPath and a download reads it back. The callbacks run
/// before the call returns.
/// </summary>
public static class CloudSave
{
    private static string Folder
    {
        get { return Path.Combine(Application.persistentDataPath, "cloud"); }
    }

    public static void Upload(string name, byte[] data, Action<bool> onDone)
    {
        Directory.CreateDirectory(Folder);
        File.WriteAllBytes(Path.Combine(Folder, name), data);
        onDone(true);
    }

    /// <summary>
    /// Reports false and no bytes when nothing was uploaded under that name.
    /// </summary>
    public static void Download(string name, Action<bool, byte[]> onDone)
    {
        string path = Path.Combine(Folder, name);
        if (!File.Exists(path))
        {
            onDone(false, null);
            return;
        }

        onDone(true, File.ReadAllBytes(path));
    }
}
