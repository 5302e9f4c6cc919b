/*
 * Coin pack entry holding the number of coins it grants and its card sprite.
 */
using UnityEngine;

namespace Follower
{
    public class ShopCoin : ShopItem
    {
        public Sprite sprite;
        public int amount;
    }
}
