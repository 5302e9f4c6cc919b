using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

using Five;
using UnityEngine;

namespace MobileGame
{
    /// <summary>
    /// Analytics: events are logged as one console line each, with their payloads merged into one
    /// string-valued dictionary. Events logged before the tracker is ready wait in a queue until
    /// FlushLogQueue. The analytics SDK is not part of this build, so nothing is sent.
    /// </summary>
    public class Tracker : Singleton<Tracker>
    {
        private const string PrefsSessionId = "session_id";
        private const string PrefsPlayTimeTotal = "play_time_total";

        /// <summary>
        /// Every handler must answer true for the tracker to be ready.
        /// </summary>
        public static Func<bool> isReadyValidation;
        public static Action<string, Dictionary<string, string>> onEventLogged;
        public static Action<Dictionary<string, string>> onUserPropertiesUpdated;
        public static Action<Dictionary<string, string>> onUserPropertiesReady;

        private static bool sessionStarted;
        private static long currentPlayTimeActive;
        private static readonly List<KeyValuePair<string, Dictionary<string, string>>> logQueue = new List<KeyValuePair<string, Dictionary<string, string>>>();

        /// <summary>
        /// Play time over all sessions, in ticks.
        /// </summary>
        public static long PlayTimeTotal
        {
            get { return SecurePrefs.GetLong(PrefsPlayTimeTotal); }
        }

        /// <summary>
        /// Play time of the current session, in ticks.
        /// </summary>
        public static long CurrentPlayTimeActive
        {
            get { return currentPlayTimeActive; }
        }

        public static bool IsReady
        {
            get
            {
                if (Instance == null || sessionStarted == false) { return false; }
                if (isReadyValidation != null)
                {
                    foreach (Func<bool> validation in isReadyValidation.GetInvocationList())
                    {
                        if (validation() == false) { return false; }
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Starts a session: counts it in SecurePrefs and restarts the session clock.
        /// </summary>
        public static void InitializeSession()
        {
            SecurePrefs.AddInt(PrefsSessionId, 1);
            currentPlayTimeActive = 0L;
            sessionStarted = true;
        }

        public static Dictionary<string, object> PayloadBasic()
        {
            return new Dictionary<string, object>
            {
                { "session_id", SecurePrefs.GetInt(PrefsSessionId) },
                { "session_time", currentPlayTimeActive / TimeSpan.TicksPerSecond },
                { "play_time_total", PlayTimeTotal / TimeSpan.TicksPerSecond }
            };
        }

        /// <summary>
        /// The purchase's product, currency and price; withRevenue adds the price as revenue.
        /// </summary>
        public static Dictionary<string, object> PayloadIAP(string productId, string isoCurrencyCode, decimal localizedPrice, bool withRevenue)
        {
            Dictionary<string, object> payload = new Dictionary<string, object>
            {
                { "product_id", productId },
                { "currency", isoCurrencyCode },
                { "price", localizedPrice }
            };
            if (withRevenue)
            {
                payload["revenue"] = localizedPrice;
            }
            return payload;
        }

        public void Log(string eventId, params Dictionary<string, object>[] payloads)
        {
            Dictionary<string, string> merged = new Dictionary<string, string>();
            foreach (Dictionary<string, object> payload in payloads)
            {
                if (payload == null) { continue; }
                foreach (KeyValuePair<string, object> pair in payload)
                {
                    merged[pair.Key] = Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                }
            }

            if (IsReady)
            {
                Send(eventId, merged);
            }
            else
            {
                logQueue.Add(new KeyValuePair<string, Dictionary<string, string>>(eventId, merged));
            }
        }

        /// <summary>
        /// Sends the queued events in order, once the tracker is ready.
        /// </summary>
        public void FlushLogQueue()
        {
            if (IsReady == false) { return; }

            List<KeyValuePair<string, Dictionary<string, string>>> queued = new List<KeyValuePair<string, Dictionary<string, string>>>(logQueue);
            logQueue.Clear();
            foreach (KeyValuePair<string, Dictionary<string, string>> entry in queued)
            {
                Send(entry.Key, entry.Value);
            }
        }

        /// <summary>
        /// Recomputes the user properties, lets the handlers amend them, and logs them.
        /// </summary>
        public void UpdateUserProperties()
        {
            Dictionary<string, string> properties = new Dictionary<string, string>
            {
                { "user.sessionId", SecurePrefs.GetInt(PrefsSessionId).ToString(CultureInfo.InvariantCulture) },
                { "user.playTimeTotal", (PlayTimeTotal / TimeSpan.TicksPerSecond).ToString(CultureInfo.InvariantCulture) }
            };

            if (onUserPropertiesUpdated != null) { onUserPropertiesUpdated(properties); }
            Debug.Log("Tracker user properties: " + Describe(properties));
            if (onUserPropertiesReady != null) { onUserPropertiesReady(properties); }
        }

        /// <summary>
        /// Restarts the session clock (a new session after the app comes back).
        /// </summary>
        public void ForceResetInstantiateTime()
        {
            currentPlayTimeActive = 0L;
        }

        private void Update()
        {
            long ticks = (long)(Time.unscaledDeltaTime * TimeSpan.TicksPerSecond);
            currentPlayTimeActive += ticks;
            SecurePrefs.AddLong(PrefsPlayTimeTotal, ticks);
        }

        protected override void OnDestroy()
        {
            if (Instance == this)
            {
                // The tracker's run is over: its session, queue and listeners go with it.
                sessionStarted = false;
                currentPlayTimeActive = 0L;
                logQueue.Clear();
                isReadyValidation = null;
                onEventLogged = null;
                onUserPropertiesUpdated = null;
                onUserPropertiesReady = null;
            }
            base.OnDestroy();
        }

        private static void Send(string eventId, Dictionary<string, string> payload)
        {
            Debug.Log("Tracker event " + eventId + " " + Describe(payload));
            if (onEventLogged != null) { onEventLogged(eventId, payload); }
        }

        private static string Describe(Dictionary<string, string> values)
        {
            StringBuilder text = new StringBuilder("{");
            foreach (KeyValuePair<string, string> pair in values)
            {
                if (text.Length > 1) { text.Append(", "); }
                text.Append(pair.Key).Append('=').Append(pair.Value);
            }
            return text.Append('}').ToString();
        }
    }
}
