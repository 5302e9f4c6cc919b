using System.Collections;
using Five;
using UnityEngine;

namespace Follower
{
    /// <summary>
    /// Game scene: makes the short-lived effects shown over a follower that changes leader. The host
    /// sets the two prefabs.
    /// </summary>
    public class Spawner : SceneSingleton<Spawner>
    {
        public GameObject heartPrefab;
        public GameObject brokenHeartPrefab;
        public float effectLifetime = 1f;

        /// <summary>
        /// "heart" or "broken_heart"; any other key gives null. The instance is destroyed after
        /// effectLifetime seconds.
        /// </summary>
        public GameObject Spawn(string key)
        {
            GameObject prefab = null;
            switch (key)
            {
                case "heart":
                    prefab = heartPrefab;
                    break;
                case "broken_heart":
                    prefab = brokenHeartPrefab;
                    break;
            }

            if (prefab == null)
            {
                return null;
            }

            GameObject effect = Instantiate(prefab);
            effect.SetActive(true);
            StartCoroutine(DestroyLater(effect));
            return effect;
        }

        private IEnumerator DestroyLater(GameObject effect)
        {
            yield return new WaitForSeconds(effectLifetime);
            if (effect != null)
            {
                Destroy(effect);
            }
        }
    }
}
