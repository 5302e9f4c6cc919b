/*
 * Builds a static catalog of shop bundles and coin packs. Each kind is kept both as an ordered
 * public list and as a private dictionary keyed by id. Init must run once before any getter: it
 * fills the lists with fixed entries, loads their sprites from Resources, then indexes the lists
 * by id. The getters look ids up in the dictionaries and fall back to the first list entry when
 * the id is missing. The limited-bundle helpers pick out ShopBundleLimited entries by their
 * runtime type name.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Follower
{
    public static class Shop
    {
        /// <summary>
        /// Prefix for Resources.Load, so "shop-13" loads the sprite at Shop/shop-13 inside a
        /// Resources folder.
        /// </summary>
        private static string pathSprites = "Shop/";

        /// <summary>
        /// Id indexes filled only by Init. They are never cleared, so a second Init call adds
        /// duplicate keys and Dictionary.Add throws ArgumentException.
        /// </summary>
        private static Dictionary<string, ShopBundle> bundlesDict = new Dictionary<string, ShopBundle>();
        private static Dictionary<string, ShopCoin> coinsDict = new Dictionary<string, ShopCoin>();

        public static List<ShopBundle> allBundles;
        public static List<ShopCoin> allCoins;

        public static void Init()
        {
            // Bundles

            allBundles = new List<ShopBundle>();

            allBundles.Add(new ShopBundle
            {
                id = "bundle.influencer.new",
                name = "Influencer Pack",
                sprite = Resources.Load<Sprite>(pathSprites + "shop-13"),
                coinValue = 1000,
                textCoinOffset = Vector3.zero
            });

            allBundles.Add(new ShopBundle
            {
                id = "bundle.fan.new",
                name = "Fan Pack",
                sprite = Resources.Load<Sprite>(pathSprites + "shop-12"),
                coinValue = 3000,
                textCoinOffset = new Vector3(-95f, 20f, 0f)
            });

            allBundles.Add(new ShopBundle
            {
                id = "bundle.megastar",
                name = "Megastar Pack",
                sprite = Resources.Load<Sprite>(pathSprites + "shop-10"),
                coinValue = 5000,
                textCoinOffset = new Vector3(-165f, -5f, 0f)
            });

            // Created as ShopBundleLimited so IsBundleLimited picks it out. Its coinValue of 0
            // makes ShopBundleUI hide the coin label, and its promo window is read from the named
            // remote collection.
            allBundles.Add(new ShopBundleLimited
            {
                id = "bundle.winter2018",
                name = "Xmas Pack",
                sprite = Resources.Load<Sprite>(pathSprites + "shop-14"),
                coinValue = 0,
                remoteVarsCollection = "winter2018",
                particlePositions = new Vector3[]
                {
                    new Vector3 (-190f, 0f),
                    new Vector3 (0f, 0f),
                    new Vector3 (190f, 0f)
                }
            });

            PutArrayToDictionary(allBundles, bundlesDict);

            // Coins

            allCoins = new List<ShopCoin>();

            allCoins.Add(new ShopCoin {
                id = "coins.1",
                amount = 200,
                sprite = Resources.Load<Sprite>(pathSprites + "shop-03")
            });

            allCoins.Add(new ShopCoin
            {
                id = "coins.2",
                amount = 1000,
                sprite = Resources.Load<Sprite>(pathSprites + "shop-02")
            });

            allCoins.Add(new ShopCoin
            {
                id = "coins.3",
                amount = 5000,
                sprite = Resources.Load<Sprite>(pathSprites + "shop-04")
            });

            allCoins.Add(new ShopCoin
            {
                id = "coins.4",
                amount = 75,
                sprite = Resources.Load<Sprite>(pathSprites + "shop-01")
            });

            allCoins.Add(new ShopCoin
            {
                id = "coins.5",
                amount = 8000,
                sprite = Resources.Load<Sprite>(pathSprites + "shop-11")
            });

            PutArrayToDictionary(allCoins, coinsDict);
        }

        /// <summary>
        /// Adds each item under its id; two items with the same id make Dictionary.Add throw.
        /// </summary>
        private static void PutArrayToDictionary<T>(List<T> ts, Dictionary<string, T> dict) where T : ShopItem
        {
            for (int i = 0; i < ts.Count; i++)
            {
                dict.Add(ts[i].id, ts[i]);
            }
        }

        public static List<ShopBundle> GetAllBundles()
        {
			// Returns a new list, so callers can reorder or remove entries without touching
			// allBundles; the bundle objects themselves are shared.
			return new List<ShopBundle>(allBundles);
		}

        public static ShopBundle GetBundle(string id)
        {
            ShopBundle bundle = null;
            // An unknown id falls back to the first bundle, so callers get a non-null result once
            // Init has run. A null id makes TryGetValue throw ArgumentNullException.
            if (bundlesDict.TryGetValue(id, out bundle)) return bundle;
            return allBundles[0];
        }

        public static ShopBundleLimited GetBundleLimited(string id)
        {
            ShopBundle bundle;
            // Returns null both for unknown ids and for ids of ordinary bundles.
            if (bundlesDict.TryGetValue(id, out bundle) && IsBundleLimited(bundle))
            {
                return (ShopBundleLimited)bundle;
            }
            return null;
        }

        public static bool IsBundleLimited(ShopBundle shopBundle)
        {
            // Matches the exact runtime class name, so a class derived from ShopBundleLimited
            // would not count. A null argument throws NullReferenceException.
            return shopBundle.GetType().Name == "ShopBundleLimited";
        }

        public static List<ShopCoin> GetAllCoins()
        {
            return new List<ShopCoin>(allCoins);
        }

        public static ShopCoin GetCoin(string id)
        {
            ShopCoin coin = null;
            if (coinsDict.TryGetValue(id, out coin)) return coin;
            // Same fallback as GetBundle: an unknown id yields coins.1, the first coin pack in the
            // list.
            return allCoins[0];
        }
    }
}
