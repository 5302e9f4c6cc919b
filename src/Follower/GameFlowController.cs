using System;
using System.Collections.Generic;
using Five;
using UnityEngine;

namespace Follower
{
    /// <summary>
    /// The rules of one game mode. GameController reads the flags, calls InitializeGame before it
    /// loads the map and InitializeAfterPlayerSpawned with the human first, and listens to the three
    /// delegates, which the subclass invokes (so they are plain fields, not events).
    /// </summary>
    public abstract class GameFlowController : MonoBehaviour
    {
        public Action<GameObject> OnInstantiatedGameObjectEvent;
        public Action OnGameStartedEvent;
        public Action<int> OnGameEndedEvent;

        public abstract bool IsRandomizePOV();

        public abstract bool StartsWithFollower();

        public abstract bool SpawnSeparately();

        public abstract bool SpawnInCircle();

        public abstract int TotalPlayers();

        public abstract bool IsSpeedConstant();

        public abstract int TotalFollowers();

        public abstract void InitializeAfterPlayerSpawned(Player player, List<Player> allPlayers);

        public abstract void SetAllInstantiatedObject(List<GameObject> allInstantiatedObject);

        public abstract float GetWinRate();

        /// <summary>
        /// The menu covered the screen and dimmed the music before loading the round: both are undone
        /// here. The boot scene's objects are absent when the Game scene runs on its own.
        /// </summary>
        public virtual void InitializeGame()
        {
            if (SceneSingleton<MainController>.Instance != null)
            {
                SceneSingleton<MainController>.Instance.OriginalBackgroundMusic(false);
            }

            if (Singleton<FadeController>.Instance != null)
            {
                FadeController.Hide(() =>
                {
                });
            }
        }

        /// <summary>
        /// Seconds as "m:ss", e.g. 125 gives "2:05".
        /// </summary>
        public static string ToTimer(long seconds)
        {
            return (seconds / 60) + ":" + (seconds % 60).ToString("00");
        }
    }
}
