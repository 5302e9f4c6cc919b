using UnityEngine;

using Five;

namespace Follower
{
    /// <summary>
    /// A circle drawn under the player, in its own colour.
    /// </summary>
    public class CircleItems : CosmeticsBase
    {
        public Color color;

        public override bool isMission()
        {
            return MissionSet.Current.HasMission(id);
        }

        public override bool isUnlocked()
        {
            return SecurePrefs.GetBool("user_circle_" + id);
        }

        public override bool isNewAndNotEquipped()
        {
            return SecurePrefs.GetBool("user_new_equipped" + id);
        }
    }
}
