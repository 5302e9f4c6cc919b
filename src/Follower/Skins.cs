/*
 * Holds the static catalog of head and body skins and stores the player's unlock and equip choices
 * in SecurePrefs. Init must run first: it builds two heads and two bodies, all priced 0, and
 * indexes them by id. Every setter ignores ids missing from the catalog and calls
 * MobileController.SaveProgress after writing. Every query first checks that the id exists, so
 * unknown ids read as locked and unequipped.
 */
using System.Collections.Generic;

using Five;
using MobileGame;

namespace Follower
{
    public static class Skins
    {
        /// <summary>
        /// Never cleared, so a second Init throws on the duplicate ids.
        /// </summary>
        private static Dictionary<string, SkinsHead> headDict = new Dictionary<string, SkinsHead>();
        private static Dictionary<string, SkinsBody> bodyDict = new Dictionary<string, SkinsBody>();

        public static SkinsHead[] allHead;
        public static SkinsBody[] allBody;

        public static void Init()
        {
            // These counts size the arrays filled below. A larger count leaves null slots, and
            // PutArrayToDictionary throws when it reads their id.
            int headCount = 2;
            int bodyCount = 2;

            allHead = new SkinsHead[headCount];
            allBody = new SkinsBody[bodyCount];

            SkinsHead headOne = new SkinsHead
            {
                id = "head_01",
                price = 0,
                resourcesName = "1"
            };
            allHead[0] = headOne;
            SkinsHead headTwo = new SkinsHead
            {
                id = "head_02",
                price = 0,
                resourcesName = "2"
            };
            allHead[1] = headTwo;

            PutArrayToDictionary(allHead, headDict);

            SkinsBody bodyOne = new SkinsBody
            {
                id = "body_01",
                price = 0,
                resourcesName = "1"
            };
            allBody[0] = bodyOne;
            SkinsBody bodyTwo = new SkinsBody
            {
                id = "body_02",
                price = 0,
                resourcesName = "2"
            };
            allBody[1] = bodyTwo;

            PutArrayToDictionary(allBody, bodyDict);
        }

        private static void PutArrayToDictionary<T>(T[] ts, Dictionary<string, T> dict) where T : SkinsItem
        {
            for (int i = 0; i < ts.Length; i++)
            {
                dict.Add(ts[i].id, ts[i]);
            }
        }

        public static SkinsHead GetHead(string id)
        {
            SkinsHead skinsHead = null;
            if (headDict.TryGetValue(id, out skinsHead)) return skinsHead;
            // Unknown ids fall back to head_01, so callers get a non-null result once Init has
            // run.
            return allHead[0];
        }

        public static SkinsBody GetBody(string id)
        {
            SkinsBody skinsBody = null;
            if (bodyDict.TryGetValue(id, out skinsBody)) return skinsBody;
            return allBody[0];
        }

        public static void UnlockHead(string id)
        {
            if (!headDict.ContainsKey(id))
            {
                return;
            }

            // Keys join a prefix and the id, so head_02 is saved under user_head_head_02.
            SecurePrefs.SetBool("user_head_" + id, true);
            MobileController.Instance.SaveProgress();
        }

        public static bool IsHeadUnlocked(string id)
        {
            return headDict.ContainsKey(id) && SecurePrefs.GetBool("user_head_" + id);
        }

        public static bool IsHeadEquipped(string id)
        {
            // A single key stores the equipped id, so at most one head reads as equipped.
            return headDict.ContainsKey(id) && SecurePrefs.GetString("user_equipped_head") == id;
        }

        public static void EquipHead(string id)
        {
            if (!headDict.ContainsKey(id))
            {
                return;
            }

            SecurePrefs.SetString("user_equipped_head", id);
            MobileController.Instance.SaveProgress();
        }

        public static void UnlockBody(string id)
        {
            if (!bodyDict.ContainsKey(id))
            {
                return;
            }

            SecurePrefs.SetBool("user_body_" + id, true);
            MobileController.Instance.SaveProgress();
        }

        public static bool IsBodyUnlocked(string id)
        {
            return bodyDict.ContainsKey(id) && SecurePrefs.GetBool("user_body_" + id);
        }

        public static bool IsBodyEquipped(string id)
        {
            return bodyDict.ContainsKey(id) && SecurePrefs.GetString("user_equipped_body") == id;
        }

        public static void EquipBody(string id)
        {
            if (!bodyDict.ContainsKey(id))
            {
                return;
            }

            // Equipping does not check whether the body is unlocked; SkinsBodyItem.OnClick unlocks
            // a body before equipping it.
            SecurePrefs.SetString("user_equipped_body", id);
            MobileController.Instance.SaveProgress();
        }
    }
}
