using System.Collections.Generic;

namespace Five
{
    /// <summary>
    /// Remote configuration by collection and key, with defaults registered through Add. The
    /// remote config SDK is not part of this build, so the registered defaults are what is served.
    /// </summary>
    public static class RemoteVars
    {
        private static readonly Dictionary<string, object> defaults = new Dictionary<string, object>();

        public static void Add<T>(string collection, string key, T defaultValue)
        {
            defaults[collection + "/" + key] = defaultValue;
        }

        /// <summary>
        /// The registered default, else defaultValue.
        /// </summary>
        public static T Get<T>(string collection, string key, T defaultValue = default(T))
        {
            object value;
            return defaults.TryGetValue(collection + "/" + key, out value) ? (T)value : defaultValue;
        }
    }
}
