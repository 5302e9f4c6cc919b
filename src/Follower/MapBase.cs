/*
 * Static registry of the playable maps. Init builds the map list and an id lookup; the other
 * methods read that lookup, cache icons loaded from Resources, and persist unlock and equip state
 * through SecurePrefs under per-id keys that MapItem reads back. Init must run first, since
 * allMaps starts null.
 */
using System.Collections.Generic;
using Five;
using UnityEngine;

namespace Follower
{
    public static class Map
    {

        public static List<MapItem> allMaps = null;
        private static Dictionary<string, MapItem> mapDict = new Dictionary<string, MapItem>();
        private static Dictionary<string, Sprite> mapIconDict = new Dictionary<string, Sprite>();

        private const string PathMapIcon = "MapsIcon/";
        public static void Init()
        {
            // Only the first map takes its scene name from remote config; the other two use fixed
            // scene names.
            allMaps = new List<MapItem>{
                new MapItem { id="map_1", mapName="School", mapSceneName=RemoteVars.Get<string>("map_1", "scene_name"), price=0, isIAPItem=false },
                new MapItem { id="map_2", mapName="Shopping Mall", mapSceneName="Level2", price=0, isIAPItem=false },
                new MapItem { id="map_3", mapName="Winter Carnival", mapSceneName="Level3", price=0, isIAPItem=false }
            };

            PutArrayToDictionary<MapItem>(allMaps, mapDict);
        }

        private static void PutArrayToDictionary<T>(List<T> ts, Dictionary<string, T> dict) where T : MapBase
        {
            for (int i = 0; i < ts.Count; i++)
            {
                // Add throws on a repeated key, so every id must be unique.
                dict.Add(ts[i].id, ts[i]);
            }
        }

        
        public static List<MapItem> GetAllMaps()
        {
            // Returns a copy, so callers can reorder or trim it without changing the registry.
            return new List<MapItem>(allMaps);
        }

        public static Sprite GetMapIcon(string id)
        {
            if (mapIconDict.ContainsKey(id))
            {
                return mapIconDict[id];
            }
            // A missing sprite is not cached, so each lookup for that id tries Resources again and
            // returns null.
            var sprite = Resources.Load<Sprite>(PathMapIcon + id);
            if (sprite != null)
            {
                mapIconDict.Add(id, sprite);
            }
            return sprite;
        }
        public static void UnlockMap(string id)
        {
            // Unknown ids are ignored and nothing is saved.
            if (!mapDict.ContainsKey(id)) {
                return;
            }
            SecurePrefs.SetBool( "user_map_" + id, true);
            MobileGame.MobileController.Instance.SaveProgress();
        }
        public static void EquipMap(string id)
        {
            if (!mapDict.ContainsKey(id))
            {
                return;
            }
            // Clears the new-item flag that isNewAndNotEquipped reads and stores this map's scene
            // name under user_map_scene_name.
            SecurePrefs.SetBool("user_new_equipped" + id, false);
            SecurePrefs.SetString("user_map_scene_name", mapDict[id].mapSceneName);
            MobileGame.MobileController.Instance.SaveProgress();
        }
    }

    public class MapBase
    {
        public string id;
        public string mapSceneName;
        public string mapName;
        public long price;
        public bool isIAPItem;

        /// <summary>
        /// Base defaults report not a mission, locked and not new; MapItem overrides them with
        /// saved state.
        /// </summary>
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
    }
}
