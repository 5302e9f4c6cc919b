using System.Collections;
using System.Collections.Generic;
using Five;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace Follower
{
    /// <summary>
    /// Game scene: runs the round; it wakes before the objects that read it in Awake. `flow` is the
    /// scene's ClassicFlowController. The follower prefab's root (layer "Movable") holds
    /// FollowerComponent, a kinematic Rigidbody, a trigger collider and the idle hop; child 0 is the
    /// visual (FollowerController).
    /// </summary>
    public class GameController : SceneSingleton<GameController>
    {
        public enum GameMode
        {
            Classic,
            Stay,
        }

        public static GameMode gameMode;

        [Header("Round")]
        public GameMode mode = GameMode.Classic;
        public GameFlowController flow;
        public GameObject playerPrefab;
        public GameObject botPrefab;
        public GameObject followerPrefab;

        [Header("Rules")]
        public float followerBaseSpeed = 5f;
        public float followerSeedMin = 0.8f;
        public float followerSeedMax = 1.2f;
        // Used when the flow spawns players in a circle.
        public Vector3 spawnCircleCenter = Vector3.zero;
        public float spawnCircleRadius = 15f;
        // The chest shows after every n-th classic round (SecurePrefs "classic_play").
        public int chestEveryRounds = 3;
        public string[] botNames = { "Alex", "Sam", "Max", "Leo", "Mia", "Zoe", "Kai", "Ivy", "Jay", "Eli", "Ada", "Ben" };
        public Color[] playerColors =
        {
            new Color(0.2f, 0.6f, 1f, 1f),
            new Color(1f, 0.3f, 0.3f, 1f),
            new Color(0.3f, 0.9f, 0.3f, 1f),
            new Color(1f, 0.8f, 0.2f, 1f),
            new Color(0.7f, 0.4f, 1f, 1f),
            new Color(1f, 0.5f, 0.1f, 1f),
            new Color(0.2f, 0.9f, 0.9f, 1f),
            new Color(1f, 0.4f, 0.8f, 1f),
        };

        public UnityEvent OnInitialized = new UnityEvent();

        private List<Player> players = new List<Player>();
        private List<GameObject> instantiatedObjects = new List<GameObject>();
        private Player currentPlayer;
        private int totalFollowers;
        private bool gameStarted;

        public GameMode CurrentGameMode => gameMode;
        public GameFlowController GetFlow => flow;
        public Player CurrentPlayer => currentPlayer;
        public string CurrentPlayerSkinId => SecurePrefs.GetString("user_equipped_cosmetic");
        public string CurrentPlayerColorId => SecurePrefs.GetString("user_equipped_circle");
        public bool ShouldShowChest => SecurePrefs.GetInt("classic_play") % chestEveryRounds == 0;
        public float FollowerBaseSpeed => followerBaseSpeed;
        public int TotalFollowers => totalFollowers;
        public bool GameStarted => gameStarted;

        protected override void Awake()
        {
            base.Awake();
            gameMode = mode;
        }

        private IEnumerator Start()
        {
            // Before the first frame's LateUpdate, which the flow runs from its first frame on.
            flow.InitializeGame();

            // The equipped map (the first launch equips the first one).
            SceneManager.LoadScene(SecurePrefs.GetString("user_map_scene_name"), LoadSceneMode.Additive);

            while (LevelController.Instance == null)
            {
                yield return null;
            }

            SpawnPlayers();
            SpawnFollowers();

            if (flow.StartsWithFollower())
            {
                for (int i = 0; i < players.Count; i++)
                {
                    GiveFollower(players[i], SpawnFollower(players[i].transform.position - Vector3.forward));
                }
            }

            for (int i = 0; i < players.Count; i++)
            {
                if (players[i].IsBot)
                {
                    NPCManager.Instance.AddNPC(players[i].GetComponent<NPC>());
                }
            }
            NPCManager.Instance.Setup();

            OnInitialized.Invoke();

            flow.SetAllInstantiatedObject(instantiatedObjects);
            flow.OnInstantiatedGameObjectEvent += AddToInstantiatedList;
            flow.OnGameStartedEvent += OnGameStarted;
            flow.OnGameEndedEvent += OnGameEnded;

            flow.InitializeAfterPlayerSpawned(currentPlayer, players);
        }

        public void AddToInstantiatedList(GameObject gameObject)
        {
            instantiatedObjects.Add(gameObject);
        }

        /// <summary>
        /// The human first, then the bots with names, colours and a difficulty drawn from the win rate.
        /// With IsRandomizePOV the human takes a random spawn slot, else the first one.
        /// </summary>
        private void SpawnPlayers()
        {
            int total = flow.TotalPlayers();
            List<Vector3> positions = SpawnPositions(total);
            int humanSlot = flow.IsRandomizePOV() ? UnityEngine.Random.Range(0, total) : 0;
            List<string> names = Shuffled(botNames);
            float winRate = flow.GetWinRate();

            for (int i = 0; i < total; i++)
            {
                bool human = i == 0;
                int slot = human ? humanSlot : (i - 1 < humanSlot ? i - 1 : i);

                GameObject go = Instantiate(human ? playerPrefab : botPrefab);
                go.transform.position = positions[slot];

                Player p = go.GetComponent<Player>();
                p.Init(names[i % names.Count], playerColors[i % playerColors.Length], flow.IsSpeedConstant());

                if (human)
                {
                    currentPlayer = p;
                }
                else
                {
                    go.GetComponent<NPC>().Difficulty = DifficultyFor(winRate);
                }

                players.Add(p);
                AddToInstantiatedList(go);
            }
        }

        // SpawnInCircle: evenly on a circle. SpawnSeparately: one spawn area each, in order.
        // Otherwise: a random spawn area each. Inside an area the point is random within its radius.
        private List<Vector3> SpawnPositions(int total)
        {
            List<LevelController.PlayerSpawnerPosition> spawners = LevelController.Instance.playersSpawnerPosition;
            List<Vector3> positions = new List<Vector3>(total);

            for (int i = 0; i < total; i++)
            {
                if (flow.SpawnInCircle())
                {
                    float angle = Mathf.PI * 2 * i / total;
                    positions.Add(spawnCircleCenter + new Vector3(Mathf.Sin(angle), 0, Mathf.Cos(angle)) * spawnCircleRadius);
                }
                else
                {
                    int index = flow.SpawnSeparately() ? i % spawners.Count : UnityEngine.Random.Range(0, spawners.Count);
                    Vector2 offset = UnityEngine.Random.insideUnitCircle * spawners[index].radius;
                    positions.Add(spawners[index].center + new Vector3(offset.x, 0, offset.y));
                }
            }

            return positions;
        }

        // P(Hard) = winRate / 2, P(Normal) = 1 / 2, P(Easy) = (1 - winRate) / 2.
        private Difficulty DifficultyFor(float winRate)
        {
            float roll = UnityEngine.Random.Range(0f, 1f);
            if (roll < winRate / 2)
            {
                return Difficulty.Hard;
            }
            if (roll < 0.5f + winRate / 2)
            {
                return Difficulty.Normal;
            }
            return Difficulty.Easy;
        }

        /// <summary>
        /// The flow's follower count, shared out over the follower spawn areas in proportion to their
        /// percentage; what rounding leaves over goes to the area with the highest percentage.
        /// </summary>
        private void SpawnFollowers()
        {
            List<LevelController.FollowersSpawnerPosition> areas = LevelController.Instance.followersSpawnerPosition;
            int total = flow.TotalFollowers();
            int sum = 0;
            for (int i = 0; i < areas.Count; i++)
            {
                sum += areas[i].percentage;
            }

            int spawned = 0;
            for (int i = 0; i < areas.Count; i++)
            {
                int count = total * areas[i].percentage / sum;
                SpawnInArea(areas[i], count);
                spawned += count;
            }
            SpawnInArea(LevelController.Instance.GetFollowersSpawnerPositionSortedPercentage()[0], total - spawned);
        }

        private void SpawnInArea(LevelController.FollowersSpawnerPosition area, int count)
        {
            for (int i = 0; i < count; i++)
            {
                float x = UnityEngine.Random.Range(-area.size.x / 2, area.size.x / 2);
                float z = UnityEngine.Random.Range(-area.size.z / 2, area.size.z / 2);
                SpawnFollower(area.center + new Vector3(x, 0, z));
            }
        }

        private FollowerComponent SpawnFollower(Vector3 position)
        {
            GameObject go = Instantiate(followerPrefab);
            go.transform.position = position;

            FollowerComponent follower = go.GetComponent<FollowerComponent>();
            follower.seed = UnityEngine.Random.Range(followerSeedMin, followerSeedMax);

            totalFollowers++;
            AddToInstantiatedList(go);
            return follower;
        }

        // The same steps MagnetSystem takes when a leader captures a follower.
        private void GiveFollower(Player player, FollowerComponent follower)
        {
            follower.currentLeader = player;
            follower.rb.isKinematic = false;
            follower.col.isTrigger = false;
            follower.heal.gameObject.SetActive(false);
            player.AddFollower(follower, false);
        }

        private List<string> Shuffled(string[] source)
        {
            List<string> list = new List<string>(source);
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = UnityEngine.Random.Range(0, i + 1);
                string temp = list[i];
                list[i] = list[j];
                list[j] = temp;
            }
            return list;
        }

        private void OnGameStarted()
        {
            gameStarted = true;
        }

        private void OnGameEnded(int playerRank)
        {
            Debug.Log("Round over, rank " + playerRank);
        }
    }
}
