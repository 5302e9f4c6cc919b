namespace Follower
{
    /// <summary>
    /// Base of the head and body skin entries; the id is the lookup and save key.
    /// </summary>
    public class SkinsItem
    {
        public string id;
        public int price;
    }
}
