/*
 * Stores per-language tables of text items and answers lookups from the current language. The most
 * recently enabled asset becomes the static instance behind every static member, and its OnEnable
 * also builds the placeholder pattern and selects language 0. Switching language swaps the cached
 * table and, in play mode, refreshes each LocalizedText found in the scene. Texts may hold {{key}}
 * placeholders that GetText fills from caller data.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using UnityEngine;

using Object = UnityEngine.Object;

namespace Five
{
    public sealed class Localization : ScriptableObject
    {
        /// <summary>
        /// Static members dereference this unchecked, so an asset must be enabled before any call.
        /// </summary>
        private static Localization instance;
        private static Regex dataRegex;

        /// <summary>
        /// Cached table of the current language, so current-language lookups skip rebuilding it.
        /// </summary>
        private Dictionary<string, Item> itemDict;

        private int currentLanguage;

        [SerializeField]
        private Language[] languages;

        public static bool IsReady => instance != null;

        /// <summary>
        /// Names in asset order; null until an instance is enabled.
        /// </summary>
        public static string[] Languages
        {
            get
            {
                if(!IsReady)
                {
                    return null;
                }

                string[] names = new string[instance.languages.Length];
                for(int i = 0; i < names.Length; i++)
                {
                    names[i] = instance.languages[i].name;
                }

                return names;
            }
        }

        private void OnEnable()
        {
            instance = this;
            dataRegex = new Regex(@"\{\{(\w+)\}\}");

            // Selects the first language only when some exist, since ChangeLanguage(0) indexes the
            // array directly.
            if(languages != null && languages.Length > 0)
            {
                ChangeLanguage(0);
            }
        }

        public static void ChangeLanguage(string name)
        {
            for(int i = 0; i < instance.languages.Length; i++)
            {
                if(instance.languages[i].name == name)
                {
                    ChangeLanguage(i);
                    return;
                }
            }

            // An unknown name falls back to language 0 rather than keeping the current one.
            ChangeLanguage(0);
        }

        public static void ChangeLanguage(int index)
        {
            instance.itemDict = instance.languages[index].Dictionary;
            instance.currentLanguage = index;

            if(Application.isPlaying)
            {
                LocalizedText[] localized = Object.FindObjectsOfType<LocalizedText>();
                for(int i = 0; i < localized.Length; i++)
                {
                    localized[i].Refresh();
                }
            }
        }

        public static void NextLanguage()
        {
            // Steps forward and wraps past the last entry: with three languages, index 2 becomes
            // 0.
            instance.currentLanguage++;

            if(instance.currentLanguage >= instance.languages.Length)
            {
                instance.currentLanguage = 0;
            }

            ChangeLanguage(instance.currentLanguage);
        }

        public static string GetCurrentLanguageName()
        {
            return instance.languages[instance.currentLanguage].name;
        }

        public static bool HasID(string id)
        {
            if(instance.languages.Length == 0)
            {
                return false;
            }

            // Only the first language is checked, so an ID present only in later languages reports
            // false.
            Dictionary<string, Item> dict = instance.languages[0].Dictionary;
            return dict.ContainsKey(id);
        }

        public static bool IsDataRequired(string id)
        {
            if(instance.languages.Length == 0)
            {
                return false;
            }

            Dictionary<string, Item> dict = instance.languages[0].Dictionary;
            // True when the first language's text for this ID contains at least one {{key}}
            // placeholder.
            return dict.ContainsKey(id) && dataRegex.IsMatch(dict[id].text);
        }

        public static string GetText(string id, Dictionary<string, string> data = null)
        {
            if(!instance.itemDict.TryGetValue(id, out Item item))
            {
                Debug.LogWarning(string.Format("String with ID {0} does not exist.", id));
                // A missing ID logs a warning and returns the ID itself as the text.
                return id;
            }

            if(data == null)
            {
                return item.text;
            }

            // Each placeholder is replaced by its value, or by an empty string when the data lacks
            // that key.
            return dataRegex.Replace(item.text, m =>
            {
                // Strips the two braces on each side: for {{name}}, length 8, Substring(2, 4)
                // yields name.
                string key = m.Value.Substring(2, m.Value.Length - 4);
                return data.ContainsKey(key) ? data[key] : string.Empty;
            });
        }

        public static string GetText(string id, int languageIndex, Dictionary<string, string> data = null)
        {
            // Reads the given language's table, rebuilt per call, and warns only in play mode.
            if(!instance.languages[languageIndex].Dictionary.TryGetValue(id, out Item item))
            {
                if(Application.isPlaying)
                {
                    Debug.LogWarning(string.Format("String with ID {0} does not exist.", id));
                }
                return id;
            }

            if(data == null)
            {
                return item.text;
            }

            return dataRegex.Replace(item.text, m =>
            {
                string key = m.Value.Substring(2, m.Value.Length - 4);
                return data.ContainsKey(key) ? data[key] : string.Empty;
            });
        }

        public static float GetScale(string id)
        {
            if(instance.itemDict.TryGetValue(id, out Item item))
            {
                return item.scale;
            }

            // Unknown IDs use a neutral scale of 1.
            return 1f;
        }

        public static float GetScale(string id, int languageIndex)
        {
            if(instance.languages[languageIndex].Dictionary.TryGetValue(id, out Item item))
            {
                return item.scale;
            }

            return 1f;
        }

        [Serializable]
        public class Item
        {
            public string id;
            public string text;
            public float scale;
        }

        [Serializable]
        public class Language
        {
            public string name;
            public Item[] items;

            /// <summary>
            /// Builds a new dictionary on every access; when two items share an ID the later one
            /// wins.
            /// </summary>
            public Dictionary<string, Item> Dictionary
            {
                get
                {
                    var dict = new Dictionary<string, Item>();
                    if(items != null)
                    {
                        foreach(var item in items)
                        {
                            dict[item.id] = item;
                        }
                    }

                    return dict;
                }
            }
        }
    }
}
