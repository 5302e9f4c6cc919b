namespace Follower
{
    /// <summary>
    /// Wanders (NPC.GetPath picks a random point or heads for the human) until a follower worth
    /// taking or a stronger crowd comes in sight.
    /// </summary>
    public class PatrolState : FSMState
    {
        public PatrolState()
        {
            stateID = StateID.Patrol;
        }

        public override void Act(NPC npc)
        {
            DropPathOnce(npc);

            npc.GetPath();
            npc.GoTo(npc.PlayerInstance.CurrentRadius);
        }

        public override void Reason(NPC npc)
        {
            switch (npc.GetCondition())
            {
                case Condition.TargetFollowerStandalone:
                    npc.SetTransition(Transition.SawFollowerStandalone);
                    break;
                case Condition.TargetPlayerFollowerFewer:
                    npc.SetTransition(Transition.SawFollowerEnemyWeak);
                    break;
                case Condition.TargetPlayerFollowerMore:
                    npc.SetTransition(Transition.SawFollowerEnemyStrong);
                    break;
            }
        }
    }
}
