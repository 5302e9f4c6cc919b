namespace Follower
{
    /// <summary>
    /// Flees from the leader of the stronger crowd it saw, to a point fleeDistance away on the far
    /// side, until the threat is out of sight or something worth chasing shows up.
    /// </summary>
    public class RunawayState : FSMState
    {
        private float fleeDistance = 20f;

        public RunawayState()
        {
            stateID = StateID.Runaway;
        }

        public override void Act(NPC npc)
        {
            DropPathOnce(npc);

            FollowerComponent target = npc.NearbyMagnet;
            if (target == null || target.currentLeader == null)
            {
                npc.GoTo(npc.PlayerInstance.CurrentRadius);
                return;
            }

            UnityEngine.Vector3 away = npc.transform.position - target.currentLeader.transform.position;
            npc.GetPath(npc.transform.position + away.normalized * fleeDistance);
            npc.GoTo(npc.PlayerInstance.CurrentRadius);
        }

        public override void Reason(NPC npc)
        {
            switch (npc.GetCondition())
            {
                case Condition.TargetPlayerFollowerMore:
                    break;
                case Condition.TargetFollowerStandalone:
                    npc.SetTransition(Transition.SawFollowerStandalone);
                    break;
                case Condition.TargetPlayerFollowerFewer:
                    npc.SetTransition(Transition.SawFollowerEnemyWeak);
                    break;
                default:
                    npc.SetTransition(Transition.LostFollower);
                    break;
            }
        }
    }
}
