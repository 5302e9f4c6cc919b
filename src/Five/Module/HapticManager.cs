using UnityEngine;

namespace Five.Module
{
    /// <summary>
    /// Taptic feedback. The caller checks the player's vibration setting first; the device only
    /// offers its plain vibration, whatever the requested power.
    /// </summary>
    public class HapticManager
    {
        public void Execute(float power)
        {
            Handheld.Vibrate();
        }
    }
}
