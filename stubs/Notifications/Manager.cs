// Stand-in for the UTNotifications plugin (UTNotifications.Manager): keeps what is scheduled; nothing is delivered.
using System;
using System.Collections.Generic;

using UnityEngine;

namespace UTNotifications
{
    /// <summary>
    /// A button of a notification.
    /// </summary>
    public class Button
    {
        public string title;
    }

    /// <summary>
    /// A notification waiting for its time.
    /// </summary>
    public class ScheduledNotification
    {
        public DateTime triggerDateTime;
        public string title;
        public string text;
        public int id;
        public IDictionary<string, string> userData;
        public string notificationProfile;
        public int badgeNumber;
    }

    /// <summary>
    /// Local notifications. Scheduled ones are kept in Scheduled; none is ever delivered here.
    /// </summary>
    public class Manager
    {
        private static Manager instance;

        public static Manager Instance
        {
            get
            {
                if (instance == null) { instance = new Manager(); }
                return instance;
            }
        }

        public readonly List<ScheduledNotification> Scheduled = new List<ScheduledNotification>();

        public bool Initialized { get; private set; }

        public bool Initialize(bool willHandleReceivedNotifications, int startId = 0, bool incrementalId = false)
        {
            Initialized = true;
            return true;
        }

        public void ScheduleNotification(DateTime triggerDateTime, string title, string text, int id, IDictionary<string, string> userData = null, string notificationProfile = null, int badgeNumber = -1, ICollection<Button> buttons = null)
        {
            Scheduled.RemoveAll(n => n.id == id);
            Scheduled.Add(new ScheduledNotification
            {
                triggerDateTime = triggerDateTime,
                title = title,
                text = text,
                id = id,
                userData = userData,
                notificationProfile = notificationProfile,
                badgeNumber = badgeNumber
            });
            Debug.Log("Notification " + id + " scheduled for " + triggerDateTime.ToString("u") + ": " + title);
        }

        public void CancelAllNotifications()
        {
            Scheduled.Clear();
        }

        /// <summary>
        /// Clears the shown notifications; as none is ever delivered here, there is none to clear.
        /// </summary>
        public void HideAllNotifications()
        {
            Debug.Log("Notifications: none shown to hide");
        }
    }
}
