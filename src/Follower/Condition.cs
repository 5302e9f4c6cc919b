namespace Follower
{
    /// <summary>
    /// What a bot's nearest follower means to it (ExtensionsFSM.GetCondition).
    /// </summary>
    public enum Condition
    {
        NoTarget,
        TargetFollowerStandalone,
        TargetFollowerSelf,
        PlayerFollowerNo,
        TargetPlayerFollowerNo,
        TargetPlayerFollowerSame,
        TargetPlayerFollowerFewer,
        TargetPlayerFollowerMore,
    }
}
