/*
 * Map trigger that marks itself hit by the first non-bot Player to enter, then disables its
 * collider so it stops firing.
 */
using UnityEngine;

namespace Follower
{
    public class MapCorner : MissionItem
    {
        public Collider col;
        protected override void Start()
        {
            base.Start();
            col = GetComponent<Collider>();
        }

        protected virtual void OnTriggerEnter(Collider other)
        {
            if (!isEnabled || hitByPlayer) return;

            var enteringPlayer = other.gameObject.GetComponent<Player>();


            if (enteringPlayer != null)
            {
                // Bots leave the corner enabled, so a human can still claim it later.
                hitByPlayer = !enteringPlayer.IsBot;
                if (hitByPlayer)
                {
                    player = enteringPlayer;
                    isEnabled = false;
                    col.enabled = false;
                }
            }
            
        }
    }
}
