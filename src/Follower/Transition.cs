/*
 * Names four transitions, with NullTransition as the default value 0.
 */
namespace Follower
{
    public enum Transition
    {
        NullTransition,
        SawFollowerEnemyWeak,
        SawFollowerStandalone,
        SawFollowerEnemyStrong,
        LostFollower,
    }
}
