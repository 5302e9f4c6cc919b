/*
 * Display data for a bundle: name, sprite, bonus coins and an offset that ShopBundleUI adds to the
 * coin label.
 */
using UnityEngine;

namespace Follower
{
    [System.Serializable]
    public class ShopBundle : ShopItem
    {
        public string name;
        public Sprite sprite;
        public int coinValue;
        public Vector3 textCoinOffset;
    }
}
