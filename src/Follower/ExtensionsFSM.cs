/*
 * Extension that classifies an NPC by the follower it is currently near, found through
 * NearbyMagnet, and by that follower's leader. The checks run in a fixed order, so earlier cases
 * win. No NPC or no nearby follower gives NoTarget. After that come a leaderless follower, one led
 * by the NPC's own player, and either side having no followers. Last comes a comparison of the two
 * leaders' CurrentLevel.
 */
using UnityEngine;

#pragma warning disable IDE1006, RCS1110

namespace Follower
{

    public static class ExtensionsFSM
    {

        public static Condition GetCondition(this NPC npc)
        {
            if (npc != null)
            {
                FollowerComponent nearFollower = npc.NearbyMagnet;
                try
                {
                    if (nearFollower == null) return Condition.NoTarget;
                    else if (nearFollower.currentLeader == null)
                    {
                        return Condition.TargetFollowerStandalone;
                    }
                    else if (nearFollower.currentLeader == npc.PlayerInstance)
                    {
                        return Condition.TargetFollowerSelf;
                    }
                    else if (npc.PlayerInstance.FollowersCount <= 0)
                    {
                        return Condition.PlayerFollowerNo;
                    }
                    else if (nearFollower.currentLeader.FollowersCount <= 0)
                    {
                        return Condition.TargetPlayerFollowerNo;
                    }
                    else if (nearFollower.currentLeader.CurrentLevel == npc.PlayerInstance.CurrentLevel)
                    {
                        return Condition.TargetPlayerFollowerSame;
                    }
                    else if (nearFollower.currentLeader.CurrentLevel < npc.PlayerInstance.CurrentLevel)
                    {
                        return Condition.TargetPlayerFollowerFewer;
                    }
                    else
                    {
                        return Condition.TargetPlayerFollowerMore;
                    }
                }
                catch (System.NullReferenceException)
                {
                    // Pauses the editor when a null inside the chain throws, such as a missing
                    // PlayerInstance, then reports PlayerFollowerNo.
                    Debug.Break();
                    return Condition.PlayerFollowerNo;
                }
            }
            else
            {
                return Condition.NoTarget;
            }
        }
    }
}
