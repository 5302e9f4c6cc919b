/*
 * Holds one object's detection settings, plus the collider buffer and hit count that
 * DetectionSystem fills in.
 */
using UnityEngine;

namespace Follower
{
    public class DetectionComponent : MonoBehaviour
    {
        public Player currentLeader = null;
        public Collider[] colliders = new Collider[10];
        public int collidersHitAmount = 0;
        public float detectionRadius = 0;
        public bool isDetectionEnabled = false;
    }
}
