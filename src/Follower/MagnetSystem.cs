/*
 * Runs every frame over each entity that has a DetectionComponent and a Transform, reads the
 * colliders its detector has hit, and lets that detector's leader take over any follower it
 * touches. For each follower it decides whether a switch is allowed and spawns a heart or broken
 * heart marker. It then moves the follower from its old leader to the new one. When the old leader
 * is left with no followers, the new leader kills it and the kill is recorded. Last, the follower
 * is pushed toward its new leader as a solid physics body.
 */
using Unity.Entities;
using UnityEngine;

namespace Follower
{
    public class MagnetSystem : ComponentSystem
    {
        int lastIndex = 0;

        /// <summary>
        /// Filled by the entity system before each update; Length is the number of matching
        /// entities, and index i lines up across both arrays.
        /// </summary>
        [Inject] Filter filter;

        readonly float disableTimerNonLeader = .1f;
        readonly float disableTimerLeader = .25f;
        /// <summary>
        /// Speed given to a newly captured follower; the direction is normalized, so this is its
        /// full speed toward the leader.
        /// </summary>
        readonly float followerBaseSpeed = 1f;

        readonly float detectionStep = 125;

        bool isDone = true;

        public struct Filter
        {
            public readonly int Length;
            public ComponentArray<DetectionComponent> detectionData;
            public ComponentArray<Transform> transform;
        }

        protected override void OnUpdate()
        {
            for (int i = 0; i < filter.Length; i++)
            {
                if (filter.detectionData[i] == null)
                {
                    continue;
                }
                DetectionComponent d = filter.detectionData[i];

                int hitAmount = filter.detectionData[i].collidersHitAmount;
                // Only the first collidersHitAmount slots are read, and a null slot ends the scan
                // early, so hits must be packed at the front of the array.
                for (int j = 0; j < hitAmount; j++)
                {
                    Collider col = d.colliders[j];
                    if (col == null)
                    {
                        break;
                    }
                    FollowerComponent follower = col.GetComponent<FollowerComponent>();
                    if (follower != null)
                    {
                        // Captured before any leader change, so the later branches still know
                        // whether the follower was taken from another leader.
                        bool followerHasLeader = follower.currentLeader != null;
                        bool canFollow = false;
                        // A free follower can always be taken; an owned one only in Stay mode or
                        // when the new leader's CurrentLevel is strictly higher, e.g. level 4
                        // takes from level 3 but level 3 cannot take from level 3.
                        if (followerHasLeader)
                        {
                            if (GameController.gameMode == GameController.GameMode.Stay)
                            {
                                canFollow = true;
                            }
                            else if (d.currentLeader.CurrentLevel > follower.currentLeader.CurrentLevel)
                            {
                                canFollow = true;
                            }
                        }
                        else
                        {
                            canFollow = true;
                        }
                        // Also skips followers already held by this leader, so continued contact
                        // does not repeat the transfer.
                        if (canFollow && follower.currentLeader != d.currentLeader)
                        {
                            GameObject spawnedObj = null;
                            // Heart when a human leader gains a follower that was free or a bot's;
                            // broken heart when a bot takes one from a human; the two cases need
                            // opposite IsBot values for the new leader, so at most one marker
                            // spawns.
                            if (follower.currentLeader == null || follower.currentLeader.IsBot)
                            {
                                if (!filter.detectionData[i].currentLeader.IsBot)
                                {
                                    spawnedObj = Spawner.Instance.Spawn("heart");
                                }
                            }

                            if (filter.detectionData[i].currentLeader.IsBot && follower.currentLeader != null && !follower.currentLeader.IsBot)
                            {
                                spawnedObj = Spawner.Instance.Spawn("broken_heart");
                            }

                            if (spawnedObj != null)
                            {
                                // Parented so the marker moves with the follower, 1.5 units above
                                // it.
                                spawnedObj.transform.SetParent(follower.transform);
                                spawnedObj.transform.localPosition = Vector3.up * 1.5f;
                            }

                            // The follower's currentLeader still points at the old leader until it
                            // is reassigned further down, which lets the removal and kill check
                            // below act on the old leader.
                            d.currentLeader.AddFollower(follower, true);
                            if (followerHasLeader)
                            {
                                if (!d.currentLeader.IsBot)
                                {
                                    MissionManager.Instance.PlayerGetFollowerFromOtherPlayer();
                                }

                                follower.currentLeader.RemoveFollower(follower, true);
                                
                                GameFlowController flow = GameController.Instance.GetFlow;

                                //kill old leader if dead
                                if (follower.currentLeader.gameObject.activeSelf && follower.currentLeader.FollowersCount <= 0)
                                {
                                    // killedBy is set before KillPlayer runs, so the killer's name
                                    // is already stored during the kill.
                                    follower.currentLeader.killedBy = d.currentLeader.PlayerName;
                                    d.currentLeader.KillPlayer(follower.currentLeader);
                                    follower.currentLeader.KillPlayer();

                                    if (d != null)
                                    {
                                        // The mission, event and announcement below get the
                                        // incremented count, e.g. a leader's second kill passes 2.
                                        d.currentLeader.killCount++;
                                        if (!d.currentLeader.IsBot)
                                        {
                                            string victimName = follower.currentLeader.PlayerName;
                                            int currentKillCount = d.currentLeader.killCount;
                                            if (GameController.gameMode == GameController.GameMode.Classic)
                                            {
                                                MissionManager.Instance.PlayerKill();
                                                
                                                if (HolidayEventController.Instance != null && HolidayEventController.Instance.IsActive)
                                                {
                                                    HolidayEventController.Instance.MissionKill(currentKillCount);
                                                }
                                                ((ClassicFlowController)flow).AnnounceKill(currentKillCount, victimName);
                                            }
                                        }
                                    }
                                }
                            }
                            if (d != null)
                            {
                                follower.rb.velocity = (d.currentLeader.transform.position - follower.transform.position).normalized * followerBaseSpeed;
                            }
                            // A non-kinematic body and solid collider let physics carry the
                            // follower along the velocity set above and make it collide with
                            // others.
                            follower.rb.isKinematic = false;
                            follower.col.isTrigger = false;

                            if (d != null)
                            {
                                // Reassigned only here, after every use of the old leader above.
                                follower.currentLeader = d.currentLeader;
                                follower.heal.gameObject.SetActive(false);
                                if (!d.currentLeader.IsBot)
                                {
                                    MissionManager.Instance.PlayerGetFollower();
                                }
                            }
                            if (d != null && !d.currentLeader.IsBot)
                            {
                                // Haptic feedback is given only for a human leader's captures.
                                MobileGame.MobileController.Instance.TriggerTaptic(2f);
                            }
                        }
                    }
                }
            }
        }
    }
}
