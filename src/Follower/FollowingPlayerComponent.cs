/*
 * Links an entity to the Player whose followers FollowingPlayerSystem moves.
 */
using UnityEngine;

namespace Follower
{
    public class FollowingPlayerComponent : MonoBehaviour
    {
        public Player player;
    }
}
