using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

using Five;
using MobileGame;
using MobileGame.UI;

namespace Follower
{
    /// <summary>
    /// The game's app controller, a Singleton of the boot scene. It sets up the catalogues and
    /// the remote defaults, seeds a new player's save, credits store purchases, opens the shop
    /// and consent screens, and saves progress to the cloud.
    /// Boot scene: one AppController on any object; it needs MobileController and IAPManager in
    /// the same scene (their Awake runs before this Start).
    /// </summary>
    public class AppController : Singleton<AppController>
    {
        // Set when the consent screen should be asked for; the menu opens it while true.
        public bool shouldShowGDPR;

        public event Action OnReceiptValidatedExceptCoin;

        private const string ShopSceneName = "Shop";
        private const string GDPRSceneName = "GDPR";
        private const string CloudSaveName = "progress";

        private static readonly string[] rankNames = new string[]
        {
            "Nobody", "Newcomer", "Fan", "Follower", "Influencer", "Celebrity", "Star", "Superstar", "Megastar", "Legend"
        };

        // The catalogues throw on a second Init, so they are filled once per run of the process.
        private static bool catalogsInitialized;

        protected override void Awake()
        {
            base.Awake();

            if (Singleton<AppController>.Instance != this) { return; }

            RegisterRemoteDefaults();

            if (!catalogsInitialized)
            {
                catalogsInitialized = true;
                Shop.Init();
                Skins.Init();
                // Map reads map_1's scene from the remote defaults registered above.
                Map.Init();
                EventController.Init();
                Cosmetics.Init();
            }
        }

        /// <summary>
        /// Runs after every Awake of the boot scene, so MobileController has loaded the save and
        /// IAPManager exists.
        /// </summary>
        private void Start()
        {
            SeedNewPlayer();

            IAPManager.Instance.onReceiptValidated += OnReceiptValidated;

            MobileController mobile = MobileController.Instance;
            mobile.onShouldShowGDPRConsent.AddListener(() =>
            {
                shouldShowGDPR = true;
            });
            // forceGDPR is the inspector switch that makes the consent rules apply.
            if (mobile.forceGDPR)
            {
                mobile.IsGDPRApplicable = true;
            }
            shouldShowGDPR = mobile.IsGDPRApplicable && !mobile.IsGDPRConsentConfirmed;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (IAPManager.Instance != null)
            {
                IAPManager.Instance.onReceiptValidated -= OnReceiptValidated;
            }
        }

        /// <summary>
        /// Defaults of the remote values the game reads, taken from the serialized defaults in the
        /// code: ClassicFlowController's 8 players and 120 s, map_1 on scene Level1, bots turning at
        /// the rate NPC starts with, players spawned apart at the map's spawn points, revive
        /// offered, no buff popup (the Buff scene is not in the build), the classic result layout
        /// with the free spin and Continue buttons, and the winter bundle sold in December 2018.
        /// </summary>
        private void RegisterRemoteDefaults()
        {
            RemoteVars.Add("total_player_classic", "total_player", 8);
            RemoteVars.Add("game_time_classic", "time", 120f);
            RemoteVars.Add("map_1", "scene_name", "Level1");
            RemoteVars.Add("ai_turn_rate", "scale", 1f);
            // 1 spawns players apart at the spawn points, 0 in a circle.
            RemoteVars.Add("player_spawn", "classic", 1);
            RemoteVars.Add("game_revive", "can_revive", 1);
            RemoteVars.Add("popup_buff", "is_enable", 0);
            // 0 is the classic result layout, any other value the standings layout.
            RemoteVars.Add("result_classic", "type", 0);
            // 0 offers the free spin, 1 the double reward.
            RemoteVars.Add("result_reward_type", "reward_type", 0);
            // 0 shows Continue (to the menu), 1 Play Again.
            RemoteVars.Add("result_change_scene_type", "scene_type", 0);
            // Unix seconds: 2018-12-01 00:00 UTC to 2019-01-01 00:00 UTC.
            RemoteVars.Add("winter2018", "start", 1543622400L);
            RemoteVars.Add("winter2018", "finish", 1546300800L);
        }

        /// <summary>
        /// A save without the first-gacha key is a new player's: the result screen's tutorial is
        /// armed, and the starting skin, circle, face and map are given and equipped.
        /// </summary>
        private void SeedNewPlayer()
        {
            if (SecurePrefs.HasKey("user_first_gacha"))
            {
                return;
            }

            SecurePrefs.SetBool("user_first_gacha", true);

            SeedEquipped("user_cosmetic_", "user_equipped_cosmetic", Cosmetics.allCosmetics[0].id);
            SeedEquipped("user_circle_", "user_equipped_circle", Cosmetics.allCircles[0].id);
            SeedEquipped("user_face_", "user_equipped_face", Cosmetics.allFaces[0].id);

            Map.UnlockMap(Map.allMaps[0].id);
            Map.EquipMap(Map.allMaps[0].id);

            MobileController.Instance.SaveProgress();
        }

        private void SeedEquipped(string unlockKey, string equippedKey, string id)
        {
            SecurePrefs.SetBool(unlockKey + id, true);
            SecurePrefs.SetString(equippedKey, id);
        }

        /// <summary>
        /// The store product id of a shop catalogue id, built like MobileController's remove-ads
        /// id.
        /// </summary>
        public static string IapId(string shopItemId)
        {
            return Application.identifier + "." + shopItemId;
        }

        public bool IsBundleBought(string id)
        {
            return SecurePrefs.GetBool("user_bundle_" + id);
        }

        /// <summary>
        /// A validated coin pack adds its amount; a validated bundle adds its coins and is marked
        /// bought, and any product that is not a coin pack raises OnReceiptValidatedExceptCoin.
        /// </summary>
        private void OnReceiptValidated(string productId)
        {
            List<ShopCoin> coins = Shop.GetAllCoins();
            for (int i = 0; i < coins.Count; i++)
            {
                if (IapId(coins[i].id) == productId)
                {
                    UserData.AddCoins(coins[i].amount);
                    MobileController.Instance.SaveProgress();
                    return;
                }
            }

            List<ShopBundle> bundles = Shop.GetAllBundles();
            for (int i = 0; i < bundles.Count; i++)
            {
                if (IapId(bundles[i].id) == productId)
                {
                    if (bundles[i].coinValue > 0)
                    {
                        UserData.AddCoins(bundles[i].coinValue);
                    }
                    SecurePrefs.SetBool("user_bundle_" + bundles[i].id, true);
                    MobileController.Instance.SaveProgress();
                    break;
                }
            }

            if (OnReceiptValidatedExceptCoin != null)
            {
                OnReceiptValidatedExceptCoin();
            }
        }

        public void OpenShop()
        {
            Singleton<AdditiveSceneManager>.Instance.ShowScene(ShopSceneName);
        }

        /// <summary>
        /// Opens the consent screen over the current one and clears the request flag, since the
        /// menu calls this every frame while the flag is set.
        /// </summary>
        public void ShowGDPR()
        {
            shouldShowGDPR = false;

            if (!SceneManager.GetSceneByName(GDPRSceneName).isLoaded)
            {
                SceneManager.LoadScene(GDPRSceneName, LoadSceneMode.Additive);
            }
        }

        public void IncrementWatchAdsMission()
        {
            MissionSet.Current.WatchAd();
            MobileController.Instance.SaveProgress();
        }

        /// <summary>
        /// The rank title of a 0-based level; levels past the last title keep the last one.
        /// </summary>
        public string GetRankName(int level)
        {
            return rankNames[Mathf.Clamp(level, 0, rankNames.Length - 1)];
        }

        public void SaveToCloud()
        {
            MobileController.Instance.SaveProgress();

            CloudSave.Upload(CloudSaveName, SecurePrefs.Serialize(), (bool success) =>
            {
                ShowMessage("Save", success ? "Your progress has been saved." : "Saving failed. Please try again later.");
            });
        }

        /// <summary>
        /// The downloaded prefs replace the current ones and are saved to the device.
        /// </summary>
        public void LoadFromCloud()
        {
            CloudSave.Download(CloudSaveName, (bool success, byte[] data) =>
            {
                if (!success)
                {
                    ShowMessage("Load", "No saved progress was found.");
                    return;
                }

                SecurePrefs.Deserialize(data);
                MobileController.Instance.SaveProgress();
                ShowMessage("Load", "Your progress has been loaded.");
            });
        }

        private void ShowMessage(string title, string message)
        {
            MNPopup popup = new MNPopup(title, message);
            popup.AddAction("Ok", () => { });
            popup.Show();
        }

        public static Dictionary<string, object> PayloadEndGame(int coins, int playerRank, int killCount)
        {
            return new Dictionary<string, object>
            {
                { "game.coins", coins },
                { "game.rank", playerRank },
                { "game.kills", killCount }
            };
        }

        public static Dictionary<string, object> PayloadBattle(bool isWin)
        {
            return new Dictionary<string, object>
            {
                { "battle.result", isWin ? "win" : "lose" }
            };
        }

        public static Dictionary<string, object> PayloadPlaytimeGame(int seconds)
        {
            return new Dictionary<string, object>
            {
                { "game.playtime", seconds }
            };
        }

        public static Dictionary<string, object> PayloadCosmetic(string id, string source)
        {
            return new Dictionary<string, object>
            {
                { "cosmetic.id", id },
                { "cosmetic.type", Cosmetics.GetType(id).ToString() },
                { "cosmetic.source", source }
            };
        }

        /// <summary>
        /// The set the player wears after a change.
        /// </summary>
        public static Dictionary<string, object> PayloadChangeCosmetic()
        {
            return new Dictionary<string, object>
            {
                { "cosmetic.skin", SecurePrefs.GetString("user_equipped_cosmetic") },
                { "cosmetic.circle", SecurePrefs.GetString("user_equipped_circle") },
                { "cosmetic.face", SecurePrefs.GetString("user_equipped_face") }
            };
        }
    }
}
