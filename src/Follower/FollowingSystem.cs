/*
 * Entity system whose update is empty, so it does nothing.
 */
using Unity.Entities;

namespace Follower
{
    public class FollowingSystem : ComponentSystem
    {
        protected override void OnUpdate()
        {
        }
    }
}
