using System.Collections.Generic;
using System.Linq;
using Five;
using UnityEngine;

namespace Follower
{
    /// <summary>
    /// Map scene: the players' spawn areas and the follower spawn points (position = centre,
    /// localScale x and z = size). mapCenter / mapRadius bound the points AvailablePath returns.
    /// </summary>
    public class LevelController : SceneSingleton<LevelController>
    {
        [System.Serializable]
        public struct PlayerSpawnerPosition
        {
            public Vector3 center;
            public float radius;
        }

        [System.Serializable]
        public struct FollowersSpawnerPosition
        {
            public Vector3 center;
            public Vector3 size;
            public int percentage;
        }

        public List<PlayerSpawnerPosition> playersSpawnerPosition = new List<PlayerSpawnerPosition>();
        public List<FollowersSpawnerPosition> followersSpawnerPosition = new List<FollowersSpawnerPosition>();
        public FollowerSpawnpoint[] followerSpawnpoints = new FollowerSpawnpoint[0];
        public Vector3 mapCenter = Vector3.zero;
        public float mapRadius = 45f;

        /// <summary>
        /// Each FollowerSpawnpoint becomes a follower spawn area weighted by its FinalPercentage.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            for (int i = 0; i < followerSpawnpoints.Length; i++)
            {
                Transform t = followerSpawnpoints[i].transform;
                followersSpawnerPosition.Add(new FollowersSpawnerPosition
                {
                    center = t.position,
                    size = t.localScale,
                    percentage = followerSpawnpoints[i].FinalPercentage,
                });
            }
        }

        /// <summary>
        /// A copy of the follower spawn areas, highest percentage first (ties keep map order).
        /// </summary>
        public List<FollowersSpawnerPosition> GetFollowersSpawnerPositionSortedPercentage()
        {
            return followersSpawnerPosition.OrderByDescending(p => p.percentage).ToList();
        }

        /// <summary>
        /// The destination pulled back along the line from the map centre until it lies within
        /// mapRadius, so a fleeing bot never aims outside the map. `from` keeps the bot's height.
        /// </summary>
        public Vector3 AvailablePath(Vector3 destination, Vector3 from)
        {
            Vector3 offset = new Vector3(destination.x - mapCenter.x, 0, destination.z - mapCenter.z);
            if (offset.magnitude > mapRadius)
            {
                offset = offset.normalized * mapRadius;
            }
            return new Vector3(mapCenter.x + offset.x, from.y, mapCenter.z + offset.z);
        }
    }
}
