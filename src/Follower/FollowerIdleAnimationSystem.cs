/*
 * Entity system that makes each enabled follower hop now and then by punching its first child
 * upward. The timer value float.MaxValue marks a follower that has not started yet. Its first
 * countdown is drawn from zero to the maximum, so followers begin out of step. Every later
 * countdown is drawn between the minimum and the maximum.
 */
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

        protected override void OnUpdate()
        {
            float deltaTime = Time.deltaTime;

            foreach (var follower in GetEntities<Filter>())
            {
                if (follower.data.systemEnabled)
                {
                    if (follower.data.animationTimer == float.MaxValue)
                    {
                        follower.data.animationTimer = Random.Range(0f, follower.data.maxAnimationTimer);
                    }
                    follower.data.animationTimer -= deltaTime;
                    if (follower.data.animationTimer <= 0)
                    {
                        follower.data.animationTimer = Random.Range(follower.data.minAnimationTimer, follower.data.maxAnimationTimer);

                        if (follower.data.tween == null)
                        {
                            // Created once with auto-kill off, so later hops restart the same
                            // tween instead of building new ones.
                            follower.data.tween = follower.transform.GetChild(0).DOPunchPosition(Vector3.up * follower.data.jumpPower, 0.5f, 1, 1f).SetAutoKill(false);
                        }
                        else
                        {
                            follower.data.tween.Restart();
                        }
                    }
                }
            }
        }
    }
}
