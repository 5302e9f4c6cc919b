/*
 * Each frame, for every entity with a FollowingPlayerComponent, places that player's followers in
 * rings around the player on the XZ plane and steers each one toward its slot. Positions,
 * velocities, seeds and collider flags are copied into temporary native arrays. A parallel
 * CalculateJob turns them into damped velocities and collider states. Unless the game mode is
 * Stay, the results are written back to the followers' transforms, rigidbodies and colliders.
 * Arrays are created and disposed per player within one update, so no state carries over between
 * frames.
 */
using Unity.Collections;
using Unity.Entities;
using Unity.Jobs;
using Unity.Mathematics;
using UnityEngine;

namespace Follower
{
    public class FollowingPlayerSystem : ComponentSystem
    {
        public struct Filter
        {
            public readonly int Length;
            public ComponentArray<FollowingPlayerComponent> data;
        }

        /// <summary>
        /// Injected by the entity system; Length and data index the same matching entities.
        /// </summary>
        [Inject] private Filter filter;

        /// <summary>
        /// Runs once per follower index, so every array must share the same index order and length.
        /// </summary>
        struct CalculateJob : IJobParallelFor
        {
            [ReadOnly] public NativeArray<float2> followersPosition;
            [ReadOnly] public NativeArray<float2> targetsPosition;
            [ReadOnly] public NativeArray<float> followersSeed;
            [ReadOnly] public float followerBaseSpeed;
            [ReadOnly] public float maxDistanceBetweenPlayerAndFollower;

            public NativeArray<int> isColliderEnabled;

            public NativeArray<float2> followersVelocity;

            public void Execute(int i)
            {
                float2 diff = targetsPosition[i] - followersPosition[i];
                // Half the distance to the slot; a follower 2 units away gets a pull of 1.
                float pullStrength = math.length(diff) * 0.5f;

                // With the limit of 3 set below, a follower 6 or more units from its slot has its
                // collider turned off.
                if (pullStrength >= maxDistanceBetweenPlayerAndFollower)
                {
                    isColliderEnabled[i] = 0;
                }
                else
                {
                    isColliderEnabled[i] = 1;
                }

                // Dead zone: within 0.1 units of the slot no pull is added and the existing
                // velocity only decays.
                if (pullStrength < 0.05f)
                {
                    pullStrength = 0;
                }

                // The seed scales the shared base speed, so followers with different seeds close
                // in at different rates.
                float baseSpeed = followersSeed[i] * followerBaseSpeed;
                float2 direction = math.normalize(diff) * pullStrength;

                // Velocity accumulates and is then multiplied by 0.8; e.g. a velocity of 0 with a
                // pull term of 5 becomes 4, and with no further pull it falls to 3.2, then 2.56.
                followersVelocity[i] += new float2(direction.x * baseSpeed, direction.y * baseSpeed);
                followersVelocity[i] *= 0.8f;
            }
        }

        private NativeArray<float2> followersVelocity;
        private NativeArray<float2> followersPosition;
        private NativeArray<float> followersSeed;
        private NativeArray<float2> targetsPosition;

        private NativeArray<int> isColliderEnabled;

        private CalculateJob calculateJob;
        private JobHandle jobHandle;

        /// <summary>
        /// Pull limit for the job; because the pull is half the distance, this equals a distance of
        /// 6 units.
        /// </summary>
        private readonly float maxDistanceBetweenPlayerAndFollower = 3;

        protected override void OnUpdate()
        {
            for (int i = 0; i < filter.Length; i++)
            {
                int followerCount = filter.data[i].player.FollowersList.Count;

                if (followerCount > 0)
                {
                    // Sized by the follower count read above and disposed at the end of this
                    // block, so the list must keep its size through this update.
                    followersPosition = new NativeArray<float2>(followerCount,
                        Allocator.TempJob, NativeArrayOptions.UninitializedMemory);

                    followersVelocity = new NativeArray<float2>(followerCount,
                        Allocator.TempJob, NativeArrayOptions.UninitializedMemory);

                    targetsPosition = new NativeArray<float2>(followerCount,
                        Allocator.TempJob, NativeArrayOptions.UninitializedMemory);

                    followersSeed = new NativeArray<float>(followerCount,
                        Allocator.TempJob, NativeArrayOptions.UninitializedMemory);

                    isColliderEnabled = new NativeArray<int>(followerCount,
                        Allocator.TempJob, NativeArrayOptions.UninitializedMemory);

                    // Slot layout: the first ring has 11 slots at radius 0.7. Each full ring adds
                    // 0.4 to the radius and 8 slots, so followers 0–10 sit at 0.7, the next 19 at
                    // 1.1 and the next 27 at 1.5. The angle is not reset between rings.
                    float angle = 0;
                    float total = 11;
                    int totalCircle = 0;
                    float angleStep = (Mathf.PI * 2) / total;
                    float radius = 0.7f;

                    for (int index = 0; index < filter.data[i].player.FollowersList.Count; index++)
                    {
                        // New jitter of up to 0.1 per axis is drawn every frame, so slot targets
                        // shift slightly from frame to frame.
                        float xOffset = UnityEngine.Random.Range(-0.1f, 0.1f);
                        float yOffset = UnityEngine.Random.Range(-0.1f, 0.1f);

                        // World X maps to float2.x and world Z to float2.y; height is ignored
                        // throughout.
                        float2 targetPosition = new float2(filter.data[i].player.transform.position.x + (Mathf.Sin(angle) * radius) + xOffset, filter.data[i].player.transform.position.z + (Mathf.Cos(angle) * radius) + yOffset);

                        targetsPosition[index] = targetPosition;

                        FollowerComponent currentFollower = filter.data[i].player.FollowersList[index];

                        followersPosition[index] = new float2(currentFollower.transform.position.x, currentFollower.transform.position.z);
                        followersVelocity[index] = new float2(currentFollower.rb.velocity.x, currentFollower.rb.velocity.z);
                        followersSeed[index] = currentFollower.seed;

                        isColliderEnabled[index] = currentFollower.col.enabled ? 1 : 0;

                        angle += angleStep;
                        totalCircle++;
                        if (totalCircle >= total)
                        {
                            radius += 0.4f;
                            totalCircle = 0;
                            total += 8;
                            angleStep = (Mathf.PI * 2) / total;
                        }
                    }

                    calculateJob = new CalculateJob()
                    {
                        followersPosition = followersPosition,
                        targetsPosition = targetsPosition,
                        followersSeed = followersSeed,
                        followersVelocity = followersVelocity,
                        followerBaseSpeed = GameController.Instance.FollowerBaseSpeed,
                        isColliderEnabled = isColliderEnabled,
                        maxDistanceBetweenPlayerAndFollower = maxDistanceBetweenPlayerAndFollower
                    };

                    // Batches of 64 indices; Complete blocks at once, so the results are read on
                    // the main thread in this same update.
                    jobHandle = calculateJob.Schedule(followerCount, 64);

                    jobHandle.Complete();

                    // In Stay mode the computed velocities and collider flags are dropped and
                    // followers are left unchanged.
                    if (GameController.gameMode != GameController.GameMode.Stay)
                    {
                        for (int index = 0; index < filter.data[i].player.FollowersList.Count; index++)
                        {
                            FollowerComponent currentFollower = filter.data[i].player.FollowersList[index];

                            // Kinematic bodies are moved with Translate, which by default works in
                            // the follower's local space; other bodies get the velocity directly,
                            // with its Y set to 0.
                            if (currentFollower.rb.isKinematic)
                            {
                                Vector3 velocity = new Vector3(calculateJob.followersVelocity[index].x, 0, calculateJob.followersVelocity[index].y) * Time.deltaTime;
                                currentFollower.transform.Translate(velocity);
                            }
                            else
                            {
                                currentFollower.rb.velocity = new Vector3(calculateJob.followersVelocity[index].x, 0, calculateJob.followersVelocity[index].y);
                            }
                            currentFollower.col.enabled = calculateJob.isColliderEnabled[index] == 1;
                            Transform visual = currentFollower.transform.GetChild(0);
                            // Turns the first child to the player's movement direction, changing
                            // only its yaw; a zero direction is skipped.
                            if (visual != null && filter.data[i].player.CurrentDirection != Vector3.zero)
                            {
                                var playerRotation = Quaternion.LookRotation(filter.data[i].player.CurrentDirection, Vector3.up);
                                visual.rotation = Quaternion.Euler(visual.eulerAngles.x, playerRotation.eulerAngles.y, visual.eulerAngles.z);
                            }
                        }
                    }
                    // Released before the next player is handled, because each iteration allocates
                    // new arrays into the same fields.
                    followersPosition.Dispose();
                    followersVelocity.Dispose();
                    followersSeed.Dispose();
                    targetsPosition.Dispose();
                    isColliderEnabled.Dispose();
                }
            }
        }
    }
}
