namespace Follower
{
    /// <summary>
    /// Heads for the nearby follower, re-aiming every frame since it moves, until it is gone or
    /// belongs to a stronger crowd.
    /// </summary>
    public class ChaseState : FSMState
    {
        public ChaseState()
        {
            stateID = StateID.Chase;
        }

        public override void Act(NPC npc)
        {
            FollowerComponent target = npc.NearbyMagnet;
            if (target == null)
            {
                return;
            }

            npc.EnablePathCalculation();
            npc.GetPath(target.transform.position);
            npc.GoTo(npc.PlayerInstance.CurrentRadius);
        }

        public override void Reason(NPC npc)
        {
            switch (npc.GetCondition())
            {
                case Condition.TargetFollowerStandalone:
                case Condition.TargetPlayerFollowerFewer:
                    break;
                case Condition.TargetPlayerFollowerMore:
                    npc.SetTransition(Transition.SawFollowerEnemyStrong);
                    break;
                default:
                    npc.SetTransition(Transition.LostFollower);
                    break;
            }
        }
    }
}
