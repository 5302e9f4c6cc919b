/*
 * Spawns snowman copies of a prefab, but only once the game controller signals that it is
 * initialized, only while the event is in progress, and only in Classic mode. Each spawn picks a
 * random spawn area and places the copy at a random point within the area's radius, at the height
 * of the centre. It then removes that area, so no two snowmen share one.
 */
using System.Collections.Generic;
using Five;
using UnityEngine;

namespace Follower
{
    public class EventSnowmanController : EventBase
    {
        public GameObject prefab;
        public List<SnowmanSpawnerPosition> snowmanSpawnpoint;

        [System.Serializable]
        public struct SnowmanSpawnerPosition
        {
            public Vector3 center;
            public float radius;
        }

        private int totalSpawn = 10;

        private void Awake()
        {
            SceneSingleton<GameController>.Instance.OnInitialized.AddListener(Initialize);
        }

        public void Initialize()
        {
            isActive = EventController.IsEventActive(eventId);

            if (!isActive)
            {
                return;
            }

            if (SceneSingleton<GameController>.Instance.CurrentGameMode != GameController.GameMode.Classic)
            {
                return;
            }

            // Working on a copy leaves the configured list untouched; the copy needs at least
            // totalSpawn (10) entries.
            var spawnPositions = new List<SnowmanSpawnerPosition>(snowmanSpawnpoint);

            for (var i = 0; i < totalSpawn; i++)
            {
                var chosenSpawner = UnityEngine.Random.Range(0, spawnPositions.Count);
                var snowman = GameObject.Instantiate(prefab);
                // The circle's x and y become the x and z offsets; for example, a radius of 2 puts
                // a snowman up to 2 units from the centre.
                var offset = UnityEngine.Random.insideUnitCircle * spawnPositions[chosenSpawner].radius;
                snowman.transform.position = spawnPositions[chosenSpawner].center + new Vector3(offset.x, 0, offset.y);
                snowman.transform.rotation = Quaternion.identity;
                snowman.transform.localScale = Vector3.one * 0.5f;
                snowman.SetActive(true);
                
                SceneSingleton<GameController>.Instance.AddToInstantiatedList(snowman);

                spawnPositions.RemoveAt(chosenSpawner);
            }
        }
    }
}
