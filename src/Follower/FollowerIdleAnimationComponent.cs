using DG.Tweening;
using UnityEngine;

namespace Follower
{
    /// <summary>
    /// Idle hop settings read by FollowerIdleAnimationSystem, which hops child 0 while systemEnabled.
    /// animationTimer starts at float.MaxValue, meaning "never run".
    /// </summary>
    public class FollowerIdleAnimationComponent : MonoBehaviour
    {
        public bool systemEnabled;
        public float animationTimer = float.MaxValue;
        public float minAnimationTimer = 2f;
        public float maxAnimationTimer = 5f;
        public float jumpPower = 0.5f;

        [System.NonSerialized]
        public Tweener tween;
    }
}
