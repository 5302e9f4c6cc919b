using System.Collections.Generic;
using Five;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace Follower
{
    /// <summary>
    /// A player or bot. The prefab's root (layer "Player") holds a trigger SphereCollider, a
    /// kinematic Rigidbody, DetectionComponent, FollowingPlayerComponent (both pointed at this
    /// Player here) and, for a bot, NPC.
    /// </summary>
    public class Player : MonoBehaviour
    {
        [System.Serializable]
        public class PlayerEvent : UnityEvent<Player>
        {
        }

        [Header("Movement")]
        public float moveSpeed = 6f;
        // Used only when the flow's speed is not constant: the speed is divided by (1 + this * level).
        public float speedLossPerLevel = 0.1f;
        // Distance in pixels from the screen centre under which a touch does not move the human.
        public float touchDeadZone = 10f;

        [Header("Level")]
        // The level is the number of thresholds the follower count has reached.
        public int[] levelThresholds = { 10, 20, 40, 80, 160, 320, 640 };
        public float baseRadius = 2.5f;
        public float scalePerLevel = 0.25f;

        [Header("Display")]
        public TextMeshProUGUI textName;
        public Transform backgroundName;
        public GameObject trophy;
        public GameObject skull;
        public Color radiusColor = Color.white;

        [Header("Round")]
        public int killCount;
        public string killedBy = string.Empty;

        public UnityEvent OnLevelUp;
        public UnityEvent OnLevelDown;
        public PlayerEvent OnKilled;

        private List<FollowerComponent> followers;
        private DetectionComponent detection;
        private Transform cachedTransform;
        private int maskBoundary;
        private string playerName = string.Empty;
        private bool isBot;
        private bool functional;
        private bool constantSpeed = true;
        private int currentLevel;
        private float currentRadius;
        private int highestFollowerCount;
        private Vector3 currentDirection;

        public List<FollowerComponent> FollowersList => followers;
        public int FollowersCount => followers.Count;
        public int CurrentLevel => currentLevel;
        public float CurrentRadius => currentRadius;
        public int HighestFollowerCount => highestFollowerCount;
        public Vector3 CurrentDirection => currentDirection;
        public Transform Transform => cachedTransform;
        public bool IsBot => isBot;
        public string PlayerName => playerName;
        public Color RankColor => radiusColor;

        public bool IsOnScreen
        {
            get
            {
                Vector3 v = CameraController.Instance.MainCamera.WorldToViewportPoint(transform.position);
                return v.z > 0 && v.x >= 0 && v.x <= 1 && v.y >= 0 && v.y <= 1;
            }
        }

        // Events and lists are made here, not in initializers, so that clones of a prefab never share them.
        private void Awake()
        {
            followers = new List<FollowerComponent>();
            OnLevelUp = new UnityEvent();
            OnLevelDown = new UnityEvent();
            OnKilled = new PlayerEvent();
            cachedTransform = transform;
            maskBoundary = LayerMask.GetMask("Border");
            isBot = GetComponent<NPC>() != null;

            detection = GetComponent<DetectionComponent>();
            detection.currentLeader = this;
            GetComponent<FollowingPlayerComponent>().player = this;

            ApplyLevel();
        }

        /// <summary>
        /// Called by GameController when it spawns the player. The human's name comes from SecurePrefs
        /// "player_name" ("You" when none was saved).
        /// </summary>
        public void Init(string botName, Color color, bool isSpeedConstant)
        {
            if (isBot)
            {
                playerName = botName;
            }
            else
            {
                playerName = SecurePrefs.GetString("player_name");
                if (string.IsNullOrEmpty(playerName))
                {
                    playerName = "You";
                }
            }

            radiusColor = color;
            constantSpeed = isSpeedConstant;
            textName.text = playerName;
            textName.color = color;
        }

        private void Update()
        {
            if (isBot || !functional || !Input.GetMouseButton(0))
            {
                return;
            }

            // The human heads from the screen centre towards the finger; screen up is world forward.
            Vector3 mouse = Input.mousePosition;
            Vector3 direction = new Vector3(mouse.x - Screen.width / 2f, 0, mouse.y - Screen.height / 2f);
            if (direction.magnitude <= touchDeadZone)
            {
                return;
            }

            direction = direction.normalized;
            cachedTransform.rotation = Quaternion.LookRotation(direction, Vector3.up);
            Move(direction);
        }

        // Runs after the systems have read CurrentDirection, so it is zero on a frame without Move.
        private void LateUpdate()
        {
            currentDirection = Vector3.zero;
        }

        public void Move(Vector3 direction)
        {
            if (!functional)
            {
                return;
            }

            float speed = constantSpeed ? moveSpeed : moveSpeed / (1 + speedLossPerLevel * currentLevel);
            currentDirection = direction;
            // The map's walls (layer Border) stop the player as their colliders would.
            Vector3 step = direction * speed * Time.deltaTime;
            RaycastHit wall;
            if (!Physics.Raycast(new Ray(cachedTransform.position, step), out wall, step.magnitude, maskBoundary))
            {
                cachedTransform.position += step;
            }
        }

        /// <summary>
        /// Adds the follower and recomputes the level; notify fires OnLevelUp / OnLevelDown. It leaves
        /// follower.currentLeader alone: MagnetSystem sets it.
        /// </summary>
        public void AddFollower(FollowerComponent follower, bool notify)
        {
            followers.Add(follower);
            if (followers.Count > highestFollowerCount)
            {
                highestFollowerCount = followers.Count;
            }
            UpdateLevel(notify);
        }

        public void RemoveFollower(FollowerComponent follower, bool notify)
        {
            followers.Remove(follower);
            UpdateLevel(notify);
        }

        private void UpdateLevel(bool notify)
        {
            int level = 0;
            while (level < levelThresholds.Length && followers.Count >= levelThresholds[level])
            {
                level++;
            }

            if (level == currentLevel)
            {
                return;
            }

            bool up = level > currentLevel;
            currentLevel = level;
            ApplyLevel();

            if (notify)
            {
                if (up)
                {
                    OnLevelUp.Invoke();
                }
                else
                {
                    OnLevelDown.Invoke();
                }
            }
        }

        // Scale and radius grow with the level; the detection reach follows the radius.
        private void ApplyLevel()
        {
            float scale = 1 + scalePerLevel * currentLevel;
            cachedTransform.localScale = Vector3.one * scale;
            currentRadius = baseRadius * scale;
            detection.detectionRadius = currentRadius;
        }

        /// <summary>
        /// Called on the killer with its victim; MagnetSystem counts the kill itself.
        /// </summary>
        public void KillPlayer(Player victim)
        {
            Debug.Log(playerName + " eliminated " + victim.PlayerName);
        }

        /// <summary>
        /// Called on the victim: it is frozen and deactivated, then OnKilled fires.
        /// </summary>
        public void KillPlayer()
        {
            DisableAllFunctionality();
            gameObject.SetActive(false);
            OnKilled.Invoke(this);
        }

        public void Revive(Vector3 position)
        {
            cachedTransform.position = position;
            killedBy = string.Empty;
            gameObject.SetActive(true);
            EnableAllFunctionality();
        }

        // The last hits are dropped too: MagnetSystem would still read them while detection is off.
        public void DisableAllFunctionality()
        {
            functional = false;
            detection.isDetectionEnabled = false;
            detection.collidersHitAmount = 0;
        }

        public void EnableAllFunctionality()
        {
            functional = true;
            detection.isDetectionEnabled = true;
        }

        public void ShowTrophy()
        {
            trophy.SetActive(true);
            skull.SetActive(false);
        }

        public void HideTrophy()
        {
            trophy.SetActive(false);
        }

        public void ShowSkull()
        {
            skull.SetActive(true);
            trophy.SetActive(false);
        }

        public void HideSkull()
        {
            skull.SetActive(false);
        }
    }
}
