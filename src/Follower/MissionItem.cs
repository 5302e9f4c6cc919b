using UnityEngine;

namespace Follower
{
    /// <summary>
    /// A map object that a human player can hit once for a mission (MapCorner). MapCornerManager
    /// reads the hit through isHitByPlayer.
    /// </summary>
    public class MissionItem : MonoBehaviour
    {
        public bool isEnabled;
        public bool hitByPlayer;
        public Player player;

        public bool isHitByPlayer => hitByPlayer;

        protected virtual void Start()
        {
            isEnabled = true;
            hitByPlayer = false;
        }
    }
}
