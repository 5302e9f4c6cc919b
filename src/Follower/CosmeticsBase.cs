namespace Follower
{
    /// <summary>
    /// Catalogue entry of a skin, circle or face. The base answers like MapBase: no mission,
    /// locked, not new and not rate-to-unlock; the subclasses read the saved state.
    /// </summary>
    public class CosmeticsBase
    {
        public enum RarityType
        {
            Free,
            Premium
        }

        public enum UnlockedType
        {
            Coin,
            Mission,
            RateToUnlock,
            Ad
        }

        public string id;
        public long price;
        public RarityType rarityType;
        public UnlockedType unlockType;

        // A hidden item is left out of the cosmetics screen until it is unlocked.
        public bool isLockHidden;

        public virtual bool isMission()
        {
            return false;
        }

        public virtual bool isUnlocked()
        {
            return false;
        }

        public virtual bool isNewAndNotEquipped()
        {
            return false;
        }

        public virtual bool isRateToUnlock()
        {
            return false;
        }
    }
}
