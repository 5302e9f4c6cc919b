using System.Collections.Generic;
using TMPro;

using Five;
using MobileGame;

namespace Follower
{
    /// <summary>
    /// The EventReward scene: grants an event's rewards and shows them.
    /// Scene: one EventRewardController with a title and a reward text, a PlayerMeshUpdater that
    /// previews a skin reward, and a close button calling Close.
    /// </summary>
    public class EventRewardController : SceneSingleton<EventRewardController>
    {
        public TextMeshProUGUI textTitle;
        public TextMeshProUGUI textReward;
        public PlayerMeshUpdater playerMesh;

        /// <summary>
        /// Every reward of an active event is unlocked once and flagged new; an unknown or
        /// inactive event grants nothing.
        /// </summary>
        public void Show(string eventId)
        {
            textTitle.text = eventId;
            textReward.text = "NO REWARD";

            if (!EventController.IsEventActive(eventId))
            {
                return;
            }

            List<EventController.EventData> events = EventController.GetAllEvents();
            for (int i = 0; i < events.Count; i++)
            {
                if (events[i].id != eventId)
                {
                    continue;
                }

                for (int j = 0; j < events[i].subEvents.Length; j++)
                {
                    Grant(events[i].subEvents[j].rewardId);
                }
            }

            MobileController.Instance.SaveProgress();
        }

        private void Grant(string rewardId)
        {
            string unlockKey;
            switch (Cosmetics.GetType(rewardId))
            {
                case Cosmetics.CosmeticType.Cosmetics:
                    unlockKey = "user_cosmetic_";
                    textReward.text = "NEW SKIN";
                    playerMesh.UpdateMesh(rewardId);
                    break;
                case Cosmetics.CosmeticType.Circle:
                    unlockKey = "user_circle_";
                    textReward.text = "NEW CIRCLE";
                    break;
                case Cosmetics.CosmeticType.Faces:
                    unlockKey = "user_face_";
                    textReward.text = "NEW FACE";
                    break;
                default:
                    return;
            }

            if (!SecurePrefs.GetBool(unlockKey + rewardId))
            {
                SecurePrefs.SetBool(unlockKey + rewardId, true);
                SecurePrefs.SetBool("user_new_equipped" + rewardId, true);
            }
        }

        public void Close()
        {
            Singleton<AdditiveSceneManager>.Instance.Back();
            SceneSingleton<MenuController>.Instance.ShowUserInterface();
        }
    }
}
