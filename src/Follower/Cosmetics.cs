using System.Collections.Generic;
using UnityEngine;

namespace Follower
{
    /// <summary>
    /// Static catalogue of skins, circles and faces, like Shop and Skins; Init must run once
    /// before any lookup. Every kind has free and premium entries; the skins cover every unlock
    /// type, and cosmetic_40, the winter event's reward, stays hidden until it is granted.
    /// </summary>
    public static class Cosmetics
    {
        /// <summary>
        /// None is the kind of an empty or unknown id.
        /// </summary>
        public enum CosmeticType
        {
            None,
            Cosmetics,
            Circle,
            Faces
        }

        private static Dictionary<string, CosmeticsItem> cosmeticsDict = new Dictionary<string, CosmeticsItem>();
        private static Dictionary<string, CircleItems> circlesDict = new Dictionary<string, CircleItems>();
        private static Dictionary<string, FaceItems> facesDict = new Dictionary<string, FaceItems>();

        public static List<CosmeticsItem> allCosmetics;
        public static List<CircleItems> allCircles;
        public static List<FaceItems> allFaces;

        public static void Init()
        {
            // Skins; cosmetic_0 is the one every player starts with.
            allCosmetics = new List<CosmeticsItem>
            {
                new CosmeticsItem { id = "cosmetic_0", price = 0, rarityType = CosmeticsBase.RarityType.Free, unlockType = CosmeticsBase.UnlockedType.Coin },
                new CosmeticsItem { id = "cosmetic_1", price = 150, rarityType = CosmeticsBase.RarityType.Free, unlockType = CosmeticsBase.UnlockedType.Coin },
                new CosmeticsItem { id = "cosmetic_2", price = 0, rarityType = CosmeticsBase.RarityType.Free, unlockType = CosmeticsBase.UnlockedType.Mission },
                new CosmeticsItem { id = "cosmetic_3", price = 0, rarityType = CosmeticsBase.RarityType.Free, unlockType = CosmeticsBase.UnlockedType.RateToUnlock },
                new CosmeticsItem { id = "cosmetic_4", price = 0, rarityType = CosmeticsBase.RarityType.Free, unlockType = CosmeticsBase.UnlockedType.Ad },
                new CosmeticsItem { id = "cosmetic_5", price = 1000, rarityType = CosmeticsBase.RarityType.Premium, unlockType = CosmeticsBase.UnlockedType.Coin },
                new CosmeticsItem { id = "cosmetic_6", price = 0, rarityType = CosmeticsBase.RarityType.Premium, unlockType = CosmeticsBase.UnlockedType.Mission },
                new CosmeticsItem { id = "cosmetic_7", price = 0, rarityType = CosmeticsBase.RarityType.Premium, unlockType = CosmeticsBase.UnlockedType.Ad },
                new CosmeticsItem { id = "cosmetic_40", price = 3000, rarityType = CosmeticsBase.RarityType.Premium, unlockType = CosmeticsBase.UnlockedType.Coin, isLockHidden = true }
            };

            // Circles; circle_0 is the starting one.
            allCircles = new List<CircleItems>
            {
                new CircleItems { id = "circle_0", price = 0, color = Color.white, rarityType = CosmeticsBase.RarityType.Free, unlockType = CosmeticsBase.UnlockedType.Coin },
                new CircleItems { id = "circle_1", price = 100, color = new Color(1f, 0.25f, 0.25f, 1f), rarityType = CosmeticsBase.RarityType.Free, unlockType = CosmeticsBase.UnlockedType.Coin },
                new CircleItems { id = "circle_2", price = 0, color = new Color(0.25f, 1f, 0.25f, 1f), rarityType = CosmeticsBase.RarityType.Free, unlockType = CosmeticsBase.UnlockedType.Mission },
                new CircleItems { id = "circle_3", price = 0, color = new Color(1f, 0.9f, 0.2f, 1f), rarityType = CosmeticsBase.RarityType.Free, unlockType = CosmeticsBase.UnlockedType.Ad },
                new CircleItems { id = "circle_4", price = 500, color = new Color(0.7f, 0.3f, 1f, 1f), rarityType = CosmeticsBase.RarityType.Premium, unlockType = CosmeticsBase.UnlockedType.Coin }
            };

            // Faces; face_0 is the starting one. The index picks the face picture.
            allFaces = new List<FaceItems>
            {
                new FaceItems { id = "face_0", index = 0, price = 0, rarityType = CosmeticsBase.RarityType.Free, unlockType = CosmeticsBase.UnlockedType.Coin },
                new FaceItems { id = "face_1", index = 1, price = 100, rarityType = CosmeticsBase.RarityType.Free, unlockType = CosmeticsBase.UnlockedType.Coin },
                new FaceItems { id = "face_2", index = 2, price = 0, rarityType = CosmeticsBase.RarityType.Free, unlockType = CosmeticsBase.UnlockedType.Mission },
                new FaceItems { id = "face_3", index = 3, price = 0, rarityType = CosmeticsBase.RarityType.Free, unlockType = CosmeticsBase.UnlockedType.Ad },
                new FaceItems { id = "face_4", index = 4, price = 500, rarityType = CosmeticsBase.RarityType.Premium, unlockType = CosmeticsBase.UnlockedType.Coin }
            };

            // Dictionary.Add throws on a repeated id, so Init runs once.
            PutArrayToDictionary(allCosmetics, cosmeticsDict);
            PutArrayToDictionary(allCircles, circlesDict);
            PutArrayToDictionary(allFaces, facesDict);
        }

        private static void PutArrayToDictionary<T>(List<T> ts, Dictionary<string, T> dict) where T : CosmeticsBase
        {
            for (int i = 0; i < ts.Count; i++)
            {
                dict.Add(ts[i].id, ts[i]);
            }
        }

        /// <summary>
        /// The Get*All methods return copies, so callers can remove entries without touching the
        /// catalogue.
        /// </summary>
        public static List<CosmeticsItem> GetAllCosmetics()
        {
            return new List<CosmeticsItem>(allCosmetics);
        }

        public static List<FaceItems> GetAllFaces()
        {
            return new List<FaceItems>(allFaces);
        }

        public static List<CircleItems> GetAllCircles()
        {
            return new List<CircleItems>(allCircles);
        }

        public static CosmeticType GetType(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return CosmeticType.None;
            }

            if (cosmeticsDict.ContainsKey(id))
            {
                return CosmeticType.Cosmetics;
            }

            if (circlesDict.ContainsKey(id))
            {
                return CosmeticType.Circle;
            }

            if (facesDict.ContainsKey(id))
            {
                return CosmeticType.Faces;
            }

            return CosmeticType.None;
        }

        /// <summary>
        /// An empty or unknown id gives the first (starting) circle.
        /// </summary>
        public static CircleItems GetCircle(string id)
        {
            CircleItems circle = null;
            if (circlesDict.TryGetValue(id, out circle)) return circle;
            return allCircles[0];
        }

        /// <summary>
        /// An empty or unknown id gives the first (starting) face.
        /// </summary>
        public static FaceItems GetFace(string id)
        {
            FaceItems face = null;
            if (facesDict.TryGetValue(id, out face)) return face;
            return allFaces[0];
        }

        /// <summary>
        /// An empty or unknown id gives the first (starting) skin.
        /// </summary>
        public static CosmeticsItem GetCosmetic(string id)
        {
            CosmeticsItem cosmetic = null;
            if (cosmeticsDict.TryGetValue(id, out cosmetic)) return cosmetic;
            return allCosmetics[0];
        }
    }
}
