/*
 * Lists the currency kinds: coin and experience.
 */
namespace Follower
{
    public enum CurrencyType
    {
        coin,
        experience,
    }
}
