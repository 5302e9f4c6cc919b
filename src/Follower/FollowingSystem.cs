using Unity.Entities;
using Unity.Mathematics;
using Unity.Collections;
using Unity.Jobs;

namespace Follower
{
    public class FollowingSystem : ComponentSystem
    {
        protected override void OnUpdate()
        {
        }
    }
}
