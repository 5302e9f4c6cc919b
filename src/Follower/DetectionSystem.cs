/*
 * Each update, for every entity with a Transform and a DetectionComponent whose detection is
 * enabled, checks a sphere of the component's radius around the entity, on the listed layers, and
 * writes the hits and their count back to that component.
 */
using Unity.Entities;
using UnityEngine;

namespace Follower
{
    public class DetectionSystem : ComponentSystem
    {
        readonly int mask = LayerMask.GetMask("Movable", "OutsideScreen");

        public struct Filter
        {
            public Transform transform;
            public DetectionComponent detectionData;
        }

        protected override void OnUpdate()
        {
            foreach (var entity in GetEntities<Filter>())
            {
                if (!entity.detectionData.isDetectionEnabled)
                    continue;

                // The count is capped at the buffer's length, and slots past the count keep
                // results from earlier frames.
                entity.detectionData.collidersHitAmount =
                    Physics.OverlapSphereNonAlloc(entity.transform.position, entity.detectionData.detectionRadius,
                        entity.detectionData.colliders, mask);
            }
        }
    }
}
