/*
 * Holds a fixed mission list and keeps its progress in SecurePrefs, so progress lasts only as long
 * as the caller serializes SecurePrefs. Counters are shared per kind: the four WatchAd missions,
 * with targets 3, 5, 5 and 10, all advance from one counter. Advance raises a counter and unlocks
 * items, while HasMission, GetData and ToString look a mission up by item id.
 */
using System.Collections.Generic;
using Five;
using UnityEngine;

namespace Follower
{
    /// <summary>
    /// The missions that unlock cosmetics and maps. Each kind of deed has one counter in SecurePrefs
    /// ("mission_" + kind); a mission is finished when its kind's counter reaches its target, which
    /// unlocks its item and marks it new.
    /// </summary>
    public class MissionSet
    {
        public enum Kind
        {
            PlayGame,
            RankFirst,
            GetFollower,
            GetFollowerFromOtherPlayer,
            Kill,
            ReachAllMapCorners,
            WatchAd,
        }

        public class Mission
        {
            /// <summary>
            /// Find matches on this id and takes the first mission that has it.
            /// </summary>
            public string itemId;
            // The prefs key prefix that marks the item unlocked, as its catalogue reads it.
            public string unlockKey;
            public Kind kind;
            public int target;
            public string description;
        }

        /// <summary>
        /// Filled by GetData with the capped counter and the target, both as floats.
        /// </summary>
        public class MissionData
        {
            public float value;
            public float target;
        }

        /// <summary>
        /// One shared instance, created with the type; MissionManager and WatchAd both go through
        /// it.
        /// </summary>
        public static MissionSet Current { get; } = new MissionSet();

        private List<Mission> missions = new List<Mission>
        {
            new Mission { itemId = "cosmetic_2", unlockKey = "user_cosmetic_", kind = Kind.PlayGame, target = 5, description = "Play 5 games" },
            new Mission { itemId = "cosmetic_6", unlockKey = "user_cosmetic_", kind = Kind.Kill, target = 20, description = "Eliminate 20 players" },
            new Mission { itemId = "circle_2", unlockKey = "user_circle_", kind = Kind.GetFollower, target = 500, description = "Gather 500 followers" },
            new Mission { itemId = "face_2", unlockKey = "user_face_", kind = Kind.GetFollowerFromOtherPlayer, target = 100, description = "Take 100 followers from other players" },
            new Mission { itemId = "map_2", unlockKey = "user_map_", kind = Kind.ReachAllMapCorners, target = 1, description = "Reach every corner of a map" },
            new Mission { itemId = "map_3", unlockKey = "user_map_", kind = Kind.RankFirst, target = 3, description = "Finish first 3 times" },
            new Mission { itemId = "cosmetic_4", unlockKey = "user_cosmetic_", kind = Kind.WatchAd, target = 3, description = "Watch 3 ads" },
            new Mission { itemId = "cosmetic_7", unlockKey = "user_cosmetic_", kind = Kind.WatchAd, target = 10, description = "Watch 10 ads" },
            new Mission { itemId = "circle_3", unlockKey = "user_circle_", kind = Kind.WatchAd, target = 5, description = "Watch 5 ads" },
            new Mission { itemId = "face_3", unlockKey = "user_face_", kind = Kind.WatchAd, target = 5, description = "Watch 5 ads" },
        };

        public bool HasMission(string itemId)
        {
            return Find(itemId) != null;
        }

        /// <summary>
        /// Progress of the item's mission, the value capped at the target.
        /// </summary>
        public MissionData GetData(string itemId)
        {
            // An item with no mission gives null here, so GetData throws a NullReferenceException;
            // HasMission tells whether the call is allowed.
            Mission mission = Find(itemId);
            // For example, after 7 kills the Kill mission (target 20) reports 7 of 20, and after
            // 25 kills it reports 20 of 20.
            return new MissionData
            {
                value = System.Math.Min(Counter(mission.kind), mission.target),
                target = mission.target,
            };
        }

        public string ToString(string itemId)
        {
            Mission mission = Find(itemId);
            // Unlike GetData, an unknown item gives an empty string rather than throwing.
            return mission == null ? string.Empty : mission.description;
        }

        public void WatchAd()
        {
            Advance(Kind.WatchAd);
        }

        /// <summary>
        /// Adds one to the kind's counter and unlocks every item whose mission it finishes.
        /// </summary>
        public void Advance(Kind kind)
        {
            // The counter keeps growing past every target. For example, WatchAd count 3 unlocks
            // cosmetic_4, count 5 unlocks circle_3 and face_3, and count 10 unlocks cosmetic_7.
            int count = SecurePrefs.AddInt(CounterKey(kind), 1);

            for (int i = 0; i < missions.Count; i++)
            {
                Mission mission = missions[i];
                // Using >= together with the unlock check sets the "new" flag only at the first
                // crossing, and it still unlocks an item whose counter passed its target before
                // the item was listed.
                if (mission.kind == kind && count >= mission.target && !SecurePrefs.GetBool(mission.unlockKey + mission.itemId))
                {
                    // The key joins prefix and id with no separator, so cosmetic_2 is stored as
                    // user_cosmetic_cosmetic_2.
                    SecurePrefs.SetBool(mission.unlockKey + mission.itemId, true);
                    // This key also has no separator: cosmetic_2 is flagged under
                    // user_new_equippedcosmetic_2.
                    SecurePrefs.SetBool("user_new_equipped" + mission.itemId, true);
                    Debug.Log("Mission done: " + mission.description + ", unlocked " + mission.itemId);
                }
            }
        }

        private int Counter(Kind kind)
        {
            return SecurePrefs.GetInt(CounterKey(kind));
        }

        private string CounterKey(Kind kind)
        {
            // The enum member's name becomes part of the key, for example mission_WatchAd.
            // Renaming a member makes its saved counter read 0 again.
            return "mission_" + kind;
        }

        private Mission Find(string itemId)
        {
            for (int i = 0; i < missions.Count; i++)
            {
                if (missions[i].itemId == itemId)
                {
                    return missions[i];
                }
            }
            return null;
        }
    }
}
