/*
 * Spawn percentage is the set value when customPercentage is on; otherwise it is the floor of
 * localScale x times z, e.g. 2.5 × 3 gives 7.
 */
using UnityEngine;

namespace Follower
{
    public class FollowerSpawnpoint : MonoBehaviour
    {
        public bool customPercentage;
        public int percentage;
        public GameObject go;

        public int FinalPercentage { get { return customPercentage ? percentage : Mathf.FloorToInt(transform.localScale.x * transform.localScale.z); } }
    }
}
