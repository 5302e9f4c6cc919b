using Five;
using UnityEngine;

namespace Follower
{
    /// <summary>
    /// Boot scene (optional): the holiday event's missions, counted in SecurePrefs while the event
    /// (this class's eventId) is in progress. MissionStatus turns 1 once every one of them has
    /// reached its target.
    /// </summary>
    public class HolidayEventController : Singleton<HolidayEventController>
    {
        public string eventId = "winter_2018";

        [Header("Targets")]
        public int playGameTarget = 5;
        // Highest follower count reached in one round.
        public int followersTarget = 100;
        public int differentSkinTarget = 3;
        public int differentCircleTarget = 3;
        public int winTarget = 1;
        public int loseTarget = 3;
        // Eliminations in one round.
        public int killTarget = 3;

        public bool IsActive => EventController.IsEventActive(eventId);

        public int MissionStatus => SecurePrefs.GetInt("holiday_mission_status");

        public void MissionPlayGame(int highestFollowerCount)
        {
            SecurePrefs.AddInt("holiday_play", 1);
            Best("holiday_best_followers", highestFollowerCount);
            UpdateStatus();
        }

        public void MissionPlayGameDifferentSkin(string skinId)
        {
            Distinct("holiday_skin_", skinId, "holiday_skins");
        }

        public void MissionPlayGameDifferentCircle(string circleId)
        {
            Distinct("holiday_circle_", circleId, "holiday_circles");
        }

        public void MissionLose()
        {
            SecurePrefs.AddInt("holiday_lose", 1);
            UpdateStatus();
        }

        /// <summary>
        /// timeLeft is the round's remaining time; the best one is kept.
        /// </summary>
        public void MissionWin(float timeLeft)
        {
            SecurePrefs.AddInt("holiday_win", 1);
            if (timeLeft > SecurePrefs.GetFloat("holiday_best_time_left"))
            {
                SecurePrefs.SetFloat("holiday_best_time_left", timeLeft);
            }
            UpdateStatus();
        }

        public void MissionKill(int killCount)
        {
            Best("holiday_best_kill", killCount);
            UpdateStatus();
        }

        private void Best(string key, int value)
        {
            if (value > SecurePrefs.GetInt(key))
            {
                SecurePrefs.SetInt(key, value);
            }
        }

        // Counts an id once: the first round played with it adds one to countKey.
        private void Distinct(string seenPrefix, string id, string countKey)
        {
            if (!SecurePrefs.GetBool(seenPrefix + id))
            {
                SecurePrefs.SetBool(seenPrefix + id, true);
                SecurePrefs.AddInt(countKey, 1);
            }
            UpdateStatus();
        }

        private void UpdateStatus()
        {
            bool done = SecurePrefs.GetInt("holiday_play") >= playGameTarget
                && SecurePrefs.GetInt("holiday_best_followers") >= followersTarget
                && SecurePrefs.GetInt("holiday_skins") >= differentSkinTarget
                && SecurePrefs.GetInt("holiday_circles") >= differentCircleTarget
                && SecurePrefs.GetInt("holiday_win") >= winTarget
                && SecurePrefs.GetInt("holiday_lose") >= loseTarget
                && SecurePrefs.GetInt("holiday_best_kill") >= killTarget;
            SecurePrefs.SetInt("holiday_mission_status", done ? 1 : 0);
        }
    }
}
