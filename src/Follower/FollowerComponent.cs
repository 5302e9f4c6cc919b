/*
 * Per-follower data: the leading Player, which is null when standalone, physics handles, and a
 * seed that scales movement speed.
 */
using UnityEngine;

namespace Follower
{
    public class FollowerComponent : MonoBehaviour
    {
        public float colliderSize = 0.4f;

        public Player currentLeader;
        public Rigidbody rb;
        public Collider col;
        public float seed;
        public Transform heal;

        [HideInInspector]
        public bool isColliderSizeInitialized;
    }
}
