/*
 * Base for catalog entries; its id is the dictionary key in Shop and the input to the IAP product
 * lookup.
 */
namespace Follower
{
    [System.Serializable]
    public class ShopItem
    {
        public string id;
    }
}
