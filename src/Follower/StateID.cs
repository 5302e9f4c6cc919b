/*
 * Names the Patrol, Chase and Runaway states, with NullStateID as the default value 0.
 */
namespace Follower
{
    public enum StateID
    {
        NullStateID,
        Patrol,
        Chase,
        Runaway,
    }
}
