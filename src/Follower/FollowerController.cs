/*
 * Unity visibility callbacks switch the follower's idle hop on or off and move its whole root
 * hierarchy between the "Movable" and "OutsideScreen" layers.
 */
using Five;
using UnityEngine;

namespace Follower
{
    public class FollowerController : MonoBehaviour
    {
        public FollowerIdleAnimationComponent idleComponent;
        public Rigidbody rb;

        private void Start()
        {
            idleComponent = GetComponentInParent<FollowerIdleAnimationComponent>();
            rb = GetComponentInParent<Rigidbody>();
            // Forces the off-screen state at start, so a follower counts as hidden until Unity
            // reports it visible.
            OnBecameInvisible();
        }

        private void OnBecameVisible()
        {
            if (idleComponent != null)
            {
                idleComponent.systemEnabled = true;
            }

            transform.root.gameObject.SetLayerRecursively(LayerMask.NameToLayer("Movable"));
        }

        private void OnBecameInvisible()
        {
            if (idleComponent != null)
            {
                idleComponent.systemEnabled = false;
            }

            transform.root.gameObject.SetLayerRecursively(LayerMask.NameToLayer("OutsideScreen"));
        }
    }
}
