/*
 * Body skin that loads its clothes sprite from Resources by name, so resourcesName "2" loads
 * Skins/Clothes/clothes_2.
 */
using UnityEngine;

namespace Follower
{
    public class SkinsBody : SkinsItem
    {
        public string resourcesName;

        public Sprite LoadBodySprite()
        {
            return Resources.Load<Sprite>("Skins/Clothes/clothes_" + resourcesName);
        }
    }
}
