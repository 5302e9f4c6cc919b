using DG.Tweening;
using Unity.Entities;
using UnityEngine;

namespace Follower
{
    public class FollowerIdleAnimationSystem : ComponentSystem
    {
        public struct Filter
        {
            public Transform transform;
            public FollowerIdleAnimationComponent data;
        }

        /// <summary>
        /// Gives each visible follower a hop at random intervals between the min and max timer.
        /// </summary>
        protected override void OnUpdate()
        {
            float deltaTime = Time.deltaTime;

            foreach (var spawnpoint in GetEntities<Filter>())
            {
                if (spawnpoint.data.systemEnabled)
                {
                    // float.MaxValue marks a timer that has never run. The first wait is drawn
                    // from 0 to max, which staggers followers that became visible together.
                    if (spawnpoint.data.animationTimer == float.MaxValue)
                    {
                        spawnpoint.data.animationTimer = Random.Range(0f, spawnpoint.data.maxAnimationTimer);
                    }
                    spawnpoint.data.animationTimer -= deltaTime;
                    if (spawnpoint.data.animationTimer <= 0)
                    {
                        spawnpoint.data.animationTimer = Random.Range(spawnpoint.data.minAnimationTimer, spawnpoint.data.maxAnimationTimer);

                        // The tween is built once with auto-kill off so later hops can restart it
                        // instead of allocating a new one.
                        if (spawnpoint.data.tween == null)
                        {
                            // The tween punches child 0, the visual, so the root's physics
                            // position is left alone.
                            spawnpoint.data.tween = spawnpoint.transform.GetChild(0).DOPunchPosition(Vector3.up * spawnpoint.data.jumpPower, 0.5f, 1, 1f).SetAutoKill(false);
                        }
                        else
                        {
                            spawnpoint.data.tween.Restart();
                        }
                    }
                }
            }
        }
    }
}
