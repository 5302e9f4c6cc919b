using Five;

namespace Follower
{
    /// <summary>
    /// The player's coins and experience, kept in SecurePrefs ("user_coin", "user_exp",
    /// "user_level"). With the old level structure (the default) "user_exp" is the total and a level
    /// takes 200 XP; with the new one it is the progress inside the current level, which rolls over
    /// into "user_level" when ExperienceRequired is reached.
    /// </summary>
    public static class UserData
    {
        public static bool usingNewLevelUpData = false;

        // New structure: level n (0-based) needs experienceBase + experienceStep * n.
        public static long experienceBase = 200;
        public static long experienceStep = 100;

        private const long OldExperiencePerLevel = 200;

        public static long Coins => SecurePrefs.GetLong("user_coin");

        public static long Experience => SecurePrefs.GetLong("user_exp");

        public static int Level => usingNewLevelUpData ? SecurePrefs.GetInt("user_level") : (int)(Experience / OldExperiencePerLevel);

        public static long ExperienceRequired => usingNewLevelUpData ? experienceBase + experienceStep * Level : OldExperiencePerLevel;

        /// <summary>
        /// n may be negative (a purchase); callers check the balance first.
        /// </summary>
        public static void AddCoins(long n)
        {
            SecurePrefs.AddLong("user_coin", n);
        }

        public static void AddExperience(int n)
        {
            long experience = SecurePrefs.AddLong("user_exp", n);
            if (!usingNewLevelUpData)
            {
                return;
            }

            while (experience >= ExperienceRequired)
            {
                experience -= ExperienceRequired;
                SecurePrefs.AddInt("user_level", 1);
            }
            SecurePrefs.SetLong("user_exp", experience);
        }
    }
}
