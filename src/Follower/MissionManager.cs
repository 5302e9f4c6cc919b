/*
 * Each method adds one to the matching counter through the shared MissionSet.Current, which also
 * unlocks any item whose mission that count finishes. The class holds no state of its own and
 * needs no call order.
 */
using Five;

namespace Follower
{
    /// <summary>
    /// Game scene: turns the human's deeds in a round into mission progress (MissionSet).
    /// </summary>
    public class MissionManager : SceneSingleton<MissionManager>
    {
        /// <summary>
        /// Five calls in total unlock cosmetic_2, whose mission targets 5.
        /// </summary>
        public void PlayGame()
        {
            MissionSet.Current.Advance(MissionSet.Kind.PlayGame);
        }

        public void PlayerRankFirst()
        {
            MissionSet.Current.Advance(MissionSet.Kind.RankFirst);
        }

        public void PlayerGetFollower()
        {
            MissionSet.Current.Advance(MissionSet.Kind.GetFollower);
        }

        public void PlayerGetFollowerFromOtherPlayer()
        {
            MissionSet.Current.Advance(MissionSet.Kind.GetFollowerFromOtherPlayer);
        }

        public void PlayerKill()
        {
            MissionSet.Current.Advance(MissionSet.Kind.Kill);
        }

        public void PlayerReachAllMapCorners()
        {
            MissionSet.Current.Advance(MissionSet.Kind.ReachAllMapCorners);
        }
    }
}
