/*
 * Answers a cosmetic's status queries: mission status from the current mission set, and unlock,
 * new-item and rate-to-unlock state from boolean preference flags keyed by id.
 */
namespace Follower
{
    public class CosmeticsItem : CosmeticsBase
    {

        public override bool isMission()
        {
            return MissionSet.Current.HasMission(id);
        }

        public override bool isUnlocked()
        {
            return Five.SecurePrefs.GetBool("user_cosmetic_" + id);
        }

        public override bool isNewAndNotEquipped()
        {
            return Five.SecurePrefs.GetBool("user_new_equipped" + id);
        }

        public override bool isRateToUnlock()
        {
            return !Five.SecurePrefs.GetBool("rate_key");
        }
    }
}
