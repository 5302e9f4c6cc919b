/*
 * Lists three difficulty levels, from Easy (0) to Hard (2).
 */
namespace Follower
{
    public enum Difficulty
    {
        Easy,
        Normal,
        Hard,
    }
}
