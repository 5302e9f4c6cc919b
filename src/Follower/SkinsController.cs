using UnityEngine;

namespace Follower
{
    /// <summary>
    /// The skin screen's card states (SkinsBodyItem shows one panel per state).
    /// </summary>
    public class SkinsController : MonoBehaviour
    {
        public enum State
        {
            Locked,
            Unlocked,
            Equipped
        }
    }
}
