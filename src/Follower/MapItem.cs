/*
 * Map entry whose mission, unlock and new-item state come from the current mission set and the
 * SecurePrefs flags written by Map.
 */
using Five;

namespace Follower
{
    public class MapItem : MapBase
    {
        public override bool isMission()
        {
            return MissionSet.Current.HasMission(id);
        }
        public override bool isUnlocked()
        {
            return SecurePrefs.GetBool("user_map_"+id);
        }

        public override bool isNewAndNotEquipped()
        {
            return SecurePrefs.GetBool("user_new_equipped" + id);
        }
    }
}
