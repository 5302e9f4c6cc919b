/*
 * A SkinsItem that also carries a resourcesName string.
 */
namespace Follower
{
    public class SkinsHead : SkinsItem
    {
        public string resourcesName;
    }
}
