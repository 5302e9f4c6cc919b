/*
 * Cosmetic face item whose mission and unlock flags are read from MissionSet and SecurePrefs,
 * keyed by the inherited id.
 */
using Five;
namespace Follower
{
    public class FaceItems : CosmeticsBase
    {
        public int index;

        public override bool isMission()
        {
            return MissionSet.Current.HasMission(id);
        }

        public override bool isUnlocked()
        {
            return SecurePrefs.GetBool("user_face_" + id);
        }

        public override bool isNewAndNotEquipped()
        {
            return SecurePrefs.GetBool("user_new_equipped" + id);
        }
    }
}
