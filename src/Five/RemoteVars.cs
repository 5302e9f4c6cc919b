using System;
using System.Collections.Generic;
using System.Globalization;

namespace Five
{
    /// <summary>
    /// Remote configuration by collection and key, with defaults registered through Add. No remote
    /// config server is reachable here, so no value is ever fetched and the registered defaults
    /// are what is served.
    /// </summary>
    public static class RemoteVars
    {
        private static readonly Dictionary<string, object> defaults = new Dictionary<string, object>();

        public static void Add<T>(string collection, string key, T defaultValue)
        {
            defaults[collection + "/" + key] = defaultValue;
        }

        /// <summary>
        /// The registered default (no fetched value can exist), else defaultValue. A number
        /// registered as one type may be read as another.
        /// </summary>
        public static T Get<T>(string collection, string key, T defaultValue = default(T))
        {
            string id = collection + "/" + key;
            object value;
            if (defaults.TryGetValue(id, out value))
            {
                if (value is T) { return (T)value; }
                if (value != null) { return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture); }
            }
            return defaultValue;
        }
    }
}
