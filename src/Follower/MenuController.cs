/*
 * Drives the main menu scene. Awake registers the timed promo offers. OnEnable makes sure a player
 * name is stored. Start logs the first launch of the process, waits for the screen fade to clear,
 * shows the animated interface and builds an action queue that Update advances every frame. The
 * buff popup, the pending gacha scene and one promo scene are queued in that order. Button
 * handlers hide the interface, wait for its animation, then open another scene additively. The
 * nested UserInterface records the original layout once, then tweens between that layout and a
 * collapsed hidden state.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using TMPro;

using DG.Tweening;


using Five;

using MobileGame;


namespace Follower
{
    public class MenuController : SceneSingleton<MenuController>
    {
        /// <summary>
        /// Static, so it stays false for the rest of the process after the first Start, even when
        /// the menu scene is reloaded. Launch tracking therefore runs only once per process.
        /// </summary>
        private static bool isFirstLaunch = true;

        public MenuController.UserInterface userInterface;

        [Space(10)]
        public GameObject[] maps;

        [Space(10)]
        [SerializeField]
        private string playerName;

        /// <summary>
        /// Static request flag, set outside this class. LoadGacha consumes it and clears it after
        /// queueing, so each request opens the gacha scene at most once.
        /// </summary>
        public static bool loadGacha;

        /// <summary>
        /// Candidate promo scenes, each paired with a predicate. ShowPromoPopupIfAvailable
        /// permanently removes entries whose predicate fails, so a rejected promo is not tested
        /// again while this controller lives.
        /// </summary>
        private List<PromoInfo> promoInfoList;

        /// <summary>
        /// UTC tick count of the last time a promo was queued. It is mirrored in SecurePrefs under
        /// "LastPromoShown" so the cooldown carries across sessions.
        /// </summary>
        private long lastPromoShown;

        /// <summary>
        /// Stays null until the fade-out callback in Start runs. Update skips it until then, and
        /// the queueing methods must only run after it exists.
        /// </summary>
        private ActionQueue actions;

        [Space(10)]
        private static bool isFirstBuff = true;

        /// <summary>
        /// Registers the limited bundle promo. The lambda runs later, on every promo check, so its
        /// purchase and time window are judged at that moment rather than at Awake.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            promoInfoList = new List<PromoInfo>();
            var promoBundleWinter = global::Follower.Shop.GetBundle("bundle.winter2018");
            promoInfoList.Add(new PromoInfo { sceneName = "BundlePromoWinter2018", isAllowed = () =>
            {
                // The bundle is cast to ShopBundleLimited, so the shop must return that type for
                // this key. The promo is allowed only while the bundle is unbought, its limited
                // promo has started, and that promo has not expired.
                return !Singleton<AppController>.Instance.IsBundleBought("bundle.winter2018") &&
                ((ShopBundleLimited)promoBundleWinter).IsLimitedPromoStarted() && !((ShopBundleLimited)promoBundleWinter).IsLimitedPromoExpired();
            }});
        }

        /// <summary>
        /// Loads the stored player name. If none is stored, it generates "Player" plus a number
        /// from 0 to 9999, because the integer Random.Range excludes its upper bound. The name is
        /// written back and progress is saved either way.
        /// </summary>
        private void OnEnable()
        {
            playerName = SecurePrefs.GetString("player_name");
            if (playerName == string.Empty)
            {
                playerName = "Player" + UnityEngine.Random.Range(0, 10000);
            }
            SecurePrefs.SetString("player_name", playerName);

            Singleton<MobileController>.Instance.SaveProgress();
        }

        private void Start()
        {
            // Flushes queued tracker logs and sends the gameplay-ready event only on the first
            // menu start of the process.
            if (isFirstLaunch)
            {
                isFirstLaunch = false;
                Singleton<Tracker>.Instance.FlushLogQueue();
                Singleton<Tracker>.Instance.Log("ui.gameplayReady", new Dictionary<string, object>[] { Tracker.PayloadBasic() });
            }

            // Everything below waits until the fade has cleared. The queue is created before
            // anything is enqueued, so buff, gacha and promo actions run in that order.
            FadeController.Hide(() =>
            {
                ShowUserInterface();
                actions = new ActionQueue();
                ShowBuff();

                LoadGacha();

                ShowPromoPopupIfAvailable();
            });
        }

        void ShowDailyChallenge()
        {
            // Queues the daily challenge scene only when the holiday event's mission status equals
            // 1. Its completion check returns true at once, unlike the gacha action.
            if (Singleton<HolidayEventController>.Instance.MissionStatus == 1)
            {
                actions.Enqueue(new ActionQueue.Action
                {
                    start = () =>
                    {
                        SceneManager.LoadScene("DailyChallenge", LoadSceneMode.Additive);
                    },
                    completed = () =>
                    {
                        return true;
                    }
                });
            }
        }

        /// <summary>
        /// Decides whether to queue the buff popup. This needs the remote flag popup_buff/is_enable
        /// above zero, the first check of this process, and session_id of at least 2. With no
        /// stored start time the buff shows at once. With a stored start time it shows only after
        /// the elapsed time, and the stored time is then reset to 0.
        /// </summary>
        void ShowBuff()
        {
            int enable = RemoteVars.Get<int>("popup_buff", "is_enable");
            bool isShowBuff =false;
            if (enable > 0 && isFirstBuff && SecurePrefs.GetInt("session_id") >= 2)
            {
                long startedAt = SecurePrefs.GetLong("user_buff_start");
                Debug.Log("User buff start: " + startedAt);
                if(startedAt>0)
                {
                    //6000000000 ticks is 10 minutes
                    if (DateTime.UtcNow.Ticks - startedAt >= 6000000000)
                    {
                        // Resets the stored start so the next check takes the no-start-time
                        // branch, and saves progress so the reset persists.
                        SecurePrefs.SetLong("user_buff_start", 0);
                        Singleton<MobileController>.Instance.SaveProgress();
                        isShowBuff = true;
                    }                    
                } 
                else
                {
                    isShowBuff = true;
                }
                // Cleared whenever the gating checks pass, even if the ten-minute wait has not
                // elapsed yet. No later menu start in this process will retry the buff.
                isFirstBuff = false;
            }            

            if (isShowBuff)
            {
                actions.Enqueue(new ActionQueue.Action
                {
                    start = () =>
                    {
                        SceneManager.LoadScene("Buff", LoadSceneMode.Additive);
                    },
                    completed = () =>
                    {
                        return true;
                    }
                });
            }
        }

        /// <summary>
        /// Queues the gacha scene when requested. This action stays incomplete until
        /// GachaController reports done, so it can hold back later queued actions such as the
        /// promo.
        /// </summary>
        void LoadGacha()
        {
            if (loadGacha)
            {
                actions.Enqueue(new ActionQueue.Action
                {
                    start = () =>
                    {
                        SceneManager.LoadScene("Gacha", LoadSceneMode.Additive);
                    },
                    completed = () =>
                    {
                        return SceneSingleton<GachaController>.Instance.done;
                    }
                });

                loadGacha = false;
            }
        }

        /// <summary>
        /// The actions queue is advanced only after Start's fade callback has created it. The
        /// interface update runs every frame regardless.
        /// </summary>
        private void Update()
        {
            if (actions != null)
            {
                actions.Update();
            }

            userInterface.Update();
        }

        public void InitializeUserInterface()
        {
        }

        public void ShowUserInterface()
        {
            SetMapMenu();
            userInterface.Show();
        }

        private void HideUserInterface(Action<bool> callback)
        {
            StartCoroutine(HideUserInterfaceCoroutine(callback));
        }

        /// <summary>
        /// Starts the hide tweens, then calls back after one animationDuration. Some hide tweens
        /// run two or four times longer, so the callback can fire while bars are still sliding
        /// away.
        /// </summary>
        private IEnumerator HideUserInterfaceCoroutine(Action<bool> callback)
        {
            userInterface.Hide();

            yield return new WaitForSeconds(userInterface.animationDuration);

            callback(true);
        }

        /// <summary>
        /// A null or empty scene name is ignored. Otherwise the named promo scene is loaded on top
        /// of the menu.
        /// </summary>
        public void ShowPromoPopup(string sceneName)
        {
            if (sceneName == null || sceneName == string.Empty)
            {
                return;
            }

            SceneManager.LoadScene(sceneName, LoadSceneMode.Additive);
        }

        public void ShowPromoPopupIfAvailable()
        {
            bool found = false;

            // Reads the persisted last-shown time on every call, so a promo queued in an earlier
            // session still counts toward the cooldown.
            lastPromoShown = SecurePrefs.GetLong("LastPromoShown");

            // A promo needs the second session or later, at least 3 recorded wins, and more than
            // 180 seconds (1800000000 ticks) since the stored time of the last shown promo.
            if (SecurePrefs.GetInt("session_id") >= 2 && SecurePrefs.GetInt("user_total_win") >= 3 && DateTime.UtcNow.Ticks - lastPromoShown > 1800000000L)
            {
                // Filters in place without advancing x after a removal. After RemoveAt, the next
                // entry shifts into slot x and still gets tested.
                int x = 0;
                while (x < promoInfoList.Count)
                {
                    if (!promoInfoList[x].isAllowed())
                    {
                        promoInfoList.RemoveAt(x);
                        continue;
                    }

                    x++;
                }

                if (promoInfoList.Count > 0)
                {
                    // Starts from slot 10 and falls back to slot 0 when fewer entries remain. For
                    // example, with one allowed promo, Count is 1, 10 >= 1, so index becomes 0 and
                    // the first allowed promo is queued.
                    int index = 10;
                    if (index >= promoInfoList.Count)
                    {
                        index = 0;
                    }

                    actions.Enqueue(new PromoAction(promoInfoList[index].sceneName));

                    found = true;
                }

                if (found)
                {
                    // The cooldown timestamp moves forward only when a promo was actually queued,
                    // so a run with no allowed promos leaves the timer untouched.
                    lastPromoShown = DateTime.UtcNow.Ticks;
                    SecurePrefs.SetLong("LastPromoShown", lastPromoShown);
                }
            }
        }

        /// <summary>
        /// Blocks input while the menu hides, re-enables it once the hide wait ends, then opens
        /// EventReward additively. The reward id is passed to its controller only from the
        /// scene-ready callback, after that controller exists.
        /// </summary>
        public void ShowEventReward(string id)
        {
            Singleton<MobileController>.Instance.DisableInput();
            HideUserInterface((bool done) =>
            {
                Singleton<MobileController>.Instance.EnableInput();
                Singleton<AdditiveSceneManager>.Instance.ShowScene("EventReward", (bool success, Scene scene) =>
                {
                    SceneSingleton<EventRewardController>.Instance.Show(id);
                });
            });
        }

        /// <summary>
        /// Follows the same pattern as ShowEventReward: hide with input blocked, then open the
        /// Settings scene.
        /// </summary>
        public void Settings()
        {
            Singleton<MobileController>.Instance.DisableInput();
            HideUserInterface((bool done) =>
            {
                Singleton<MobileController>.Instance.EnableInput();
                Singleton<AdditiveSceneManager>.Instance.ShowScene("Settings");
            });
        }

        public void Shop()
        {
            Singleton<AppController>.Instance.OpenShop();
        }

        /// <summary>
        /// Hides the menu with input blocked, then opens the game mode selector scene.
        /// </summary>
        public void GameModeSelector()
        {
            Singleton<MobileController>.Instance.DisableInput();
            HideUserInterface((bool done) =>
            {
                Singleton<MobileController>.Instance.EnableInput();
                Singleton<AdditiveSceneManager>.Instance.ShowScene("GameModeSelector");
            });
        }

        /// <summary>
        /// Hides the menu with input blocked, then opens the cosmetics scene.
        /// </summary>
        public void CosmeticSelector()
        {
            Singleton<MobileController>.Instance.DisableInput();
            HideUserInterface((bool done) =>
            {
                Singleton<MobileController>.Instance.EnableInput();
                Singleton<AdditiveSceneManager>.Instance.ShowScene("Cosmetics");
            });
        }

        /// <summary>
        /// Hides the menu with input blocked, then opens the map selector scene.
        /// </summary>
        public void MapsSelector()
        {
            Singleton<MobileController>.Instance.DisableInput();
            HideUserInterface((bool done) =>
            {
                Singleton<MobileController>.Instance.EnableInput();
                Singleton<AdditiveSceneManager>.Instance.ShowScene("MapSelector");
            });
        }

        /// <summary>
        /// Maps the stored map scene name to a 1-based slot and shows only that backdrop. For
        /// example, "Level2" gives 2, so maps[0] and maps[2] are deactivated and maps[1] is
        /// activated. An unknown name, or a slot beyond maps.Length, activates maps[0] and leaves
        /// the others as they were.
        /// </summary>
        public void SetMapMenu()
        {
            String sceneName = SecurePrefs.GetString("user_map_scene_name");
            int sceneIndex = 0;
            if (sceneName == "Level1" || sceneName == "Level1_new")
            {
                sceneIndex = 1;
            }
            else if (sceneName == "Level2")
            {
                sceneIndex = 2;
            }
            else if (sceneName == "Level3")
            {
                sceneIndex = 3;
            }

            if (sceneIndex >= 1 && sceneIndex <= maps.Length)
            {
                for (int i = 0; i < maps.Length; i++)
                {
                    if (i != (sceneIndex - 1))
                    {
                        maps[i].SetActive(false);
                    }
                }

                maps[sceneIndex - 1].SetActive(true);
            }
            else
            {
                maps[0].SetActive(true);
            }
        }

        /// <summary>
        /// The hide is started but not awaited. The screen fade runs in parallel, and the Loading
        /// scene is added once the fade has covered the screen.
        /// </summary>
        public void LoadLoadingScene()
        {
            HideUserInterface((bool done) =>
            {
            });

            SceneSingleton<MainController>.Instance.DimBackgroundMusic(false);
            FadeController.Show(() =>
            {
                SceneManager.LoadScene("Loading", LoadSceneMode.Additive);
            });
        }

        /// <summary>
        /// Saves the name from the tag input field, falling back to the stored or generated name
        /// when the field is empty. Under the fade, it adds Game only if it is not already loaded,
        /// then unloads Loading and Menu.
        /// </summary>
        public void LoadGameScene()
        {
            string tagValue = userInterface.PlayerTagValue();
            if (string.IsNullOrEmpty(tagValue))
            {
                tagValue = playerName;                
            }
            SecurePrefs.SetString("player_name", tagValue);
            Singleton<MobileController>.Instance.SaveProgress();

            FadeController.Show(() =>
            {
                if(!SceneManager.GetSceneByName("Game").isLoaded)
                    SceneManager.LoadScene("Game", LoadSceneMode.Additive);
                SceneManager.UnloadSceneAsync("Loading");
                SceneManager.UnloadSceneAsync("Menu");
            });
        }

        public void UpdateGDPRUI()
        {
            userInterface.UpdateGDPRUI();
        }

        public void UpdateGDPRUIWait()
        {
            StartCoroutine(UpdateGDPRUIWaitCoroutine());
        }

        /// <summary>
        /// Polls once per frame while a GDPR controller instance exists, then refreshes the consent
        /// panel after that dialog is gone.
        /// </summary>
        IEnumerator UpdateGDPRUIWaitCoroutine()
        {
            while (SceneSingleton<GDPRController>.Instance != null)
            {
                yield return null;
            }

            userInterface.UpdateGDPRUI();
        }

        public void ShowGDPR()
        {
            Singleton<AppController>.Instance.ShowGDPR();
        }

        /// <summary>
        /// Menu widgets and their show and hide animations. Initialize records each widget's
        /// resting layout and then collapses it. Show tweens back to the recorded values and Hide
        /// tweens away from them, so Hide and the player animations depend on Initialize having
        /// run.
        /// </summary>
        [Serializable]
        public class UserInterface : global::Follower.BaseUserInterface
        {
            [Serializable]
            public class TopBar
            {
                public RectTransform itself;
                
                public RectTransform settingButton;
                public PanelExperience playerExperience;
                public RectTransform playerCoin;
            }

            [Serializable]
            public class PlayerTag
            {
                public RectTransform itself;
                public TMP_InputField tagValue;

                /// <summary>
                /// Fills the field with the stored name and saves edits when editing ends. Each
                /// call adds another onEndEdit listener.
                /// </summary>
                public void Initialize(string tag)
                {
                    tagValue.text = tag;
                    tagValue.onEndEdit.AddListener(UpdatePlayerName);
                }

                public string TagValueText()
                {
                    return tagValue.text;
                }

                /// <summary>
                /// Empty text is ignored, so clearing the field keeps the previously stored name.
                /// </summary>
                void UpdatePlayerName(string text)
                {
                    if (!string.IsNullOrEmpty(text))
                    {
                        SecurePrefs.SetString("player_name", text);
                        Singleton<MobileController>.Instance.SaveProgress();
                    }
                }
            }

            [Serializable]
            public class PlayButton
            {
                public RectTransform itself;
                public TextMeshProUGUI highScoreValue;
                /// <summary>
                /// Shows the best score for the stored mode. Any mode other than 0 or 1 leaves the
                /// label text unchanged.
                /// </summary>
                public void Initialize()
                {
                    int currentMode = SecurePrefs.GetInt("user_game_mode");        //0 = classic, 1 = solo
                    if (currentMode == 0)
                    {                        
                        highScoreValue.text = "CLASSIC MODE - BEST : " + SecurePrefs.GetLong("user_best_classic_score").Format();
                    }
                    else if (currentMode == 1)
                    {
                        highScoreValue.text = "SOLO MODE - BEST : " + SecurePrefs.GetFloat("user_best_solo_score").Format();
                    }
                }
            }

            /// <summary>
            /// Snapshot of one idle animation's timer range and jump power, restored after the
            /// player drop-in tween.
            /// </summary>
            private struct IdleData
            {
                public float minTimer, maxTimer, power;
            }

            public TopBar topBar;
            public RectTransform title;
            public TextMeshProUGUI welcomeText;
            public PlayerTag playerTag;
            public PlayButton playButton;
            public RectTransform leftBar;
            public RectTransform rightBar;
            public RectTransform bottomBar;

            public RectTransform panelCrossPromo;

            public RectTransform panelButtons;
            public GridLayoutGroup panelButtonsGrid;
            public RectTransform buttonNoAds;

            [Space]
            public RectTransform panelGDPR;

            [Space]

            public PlayerMeshUpdater[] playerMeshes;
            public PlayerFaceUpdater[] playerFaces;

            public PlayerRadiusDrawer playerCircleRadius;

            /// <summary>
            /// These four lists are parallel to playerMeshes: entry x in each belongs to
            /// playerMeshes[x]. They are filled only on the first Initialize.
            /// </summary>
            private List<FollowerIdleAnimationComponent> allPlayerIdleComponent;
            private List<IdleData> originalIdleComponentValues;
            private List<Vector3> allPlayerOriginalPos;
            private List<Vector3> allPlayerOriginalScale;
            private float originalCircleRadius;
            /// <summary>
            /// Local height each player mesh is raised before it tweens back down to its recorded
            /// position in ShowPlayers.
            /// </summary>
            private float playerAnimationYOffset = 0.5f;

            private Vector3 originalPositionTopBar;

            private Vector3 originalScaleTitle;
            private Quaternion originalRotationTitle;
            private Color originalColorWelcomeText;
            private Vector3 originalScalePlayerTag;
            private Vector3 originalScalePlayButton;

            private Vector3 originalPositionLeftBar;
            private Vector3 originalPositionRightBar;
            private Vector3 originalPositionBottomBar;

            private bool isInitialized = false;

            /// <summary>
            /// The name, play button and experience refresh on every call. Everything after the
            /// isInitialized check runs once: it captures resting values and puts widgets in their
            /// hidden start state. Repeating that part would record the hidden state as the resting
            /// one.
            /// </summary>
            protected override void Initialize()
            {
                base.Initialize();

                // reset position for fix lagg when show ad
                bottomBar.gameObject.SetActive(false);
                bottomBar.gameObject.SetActive(true);

                string playerName = SecurePrefs.GetString("player_name");
                long userExp = SecurePrefs.GetLong("user_exp");
                
                playerTag.Initialize(playerName);
                playButton.Initialize();
                topBar.playerExperience.Initialize(userExp);

                if (isInitialized)
                {
                    return;
                }

                #region ORIGINAL VALUE
                originalCircleRadius = playerCircleRadius.radius;
                // The player circle starts at zero radius. ShowPlayers tweens it back to the
                // recorded radius.
                playerCircleRadius.radius = 0f;

                allPlayerIdleComponent = new List<FollowerIdleAnimationComponent>(playerMeshes.Length);
                originalIdleComponentValues = new List<IdleData>(playerMeshes.Length);
                allPlayerOriginalPos = new List<Vector3>(playerMeshes.Length);
                allPlayerOriginalScale = new List<Vector3>(playerMeshes.Length);
                for (int x = 0; x < playerMeshes.Length; x++)
                {
                    PlayerMeshUpdater follower = playerMeshes[x];

                    // The idle component is taken from the mesh's parents. Its settings are saved
                    // and it is switched off so players stay still while hidden.
                    FollowerIdleAnimationComponent idle = playerMeshes[x].GetComponentInParent<FollowerIdleAnimationComponent>();
                    originalIdleComponentValues.Add(new IdleData { minTimer = idle.minAnimationTimer, maxTimer = idle.maxAnimationTimer, power = idle.jumpPower });
                    idle.systemEnabled = false;
                    allPlayerIdleComponent.Add(idle);

                    allPlayerOriginalPos.Add(follower.transform.localPosition);
                    allPlayerOriginalScale.Add(follower.transform.localScale);

                    follower.transform.localScale = Vector3.zero;
                }

                // Each Utility call here returns the value Show later animates back to. The
                // anchored values are used for the top, left, right and bottom bars.
                originalPositionTopBar = Utility.SetToTopAnchored(topBar.itself);
                originalPositionLeftBar = Utility.SetToLeftAnchored(leftBar);
                originalPositionRightBar = Utility.SetToRightAnchored(rightBar);
                originalPositionBottomBar = Utility.SetToBottomAnchored(bottomBar);


                originalScaleTitle = Utility.SetToZeroScale(title);
                originalRotationTitle = Utility.SetToZeroRotation(title);

                originalColorWelcomeText = Utility.SetToTransparent(welcomeText);

                originalScalePlayerTag = Utility.SetToZeroScale(playerTag.itself);
                originalScalePlayButton = Utility.SetToZeroScale(playButton.itself);
                #endregion

                #region MOVE  OUR UI TO ANCHORED VAUE
                // After its anchored position is recorded, the top bar is pushed three screen
                // heights upward so Show can slide it down into place.
                topBar.itself.localPosition += Vector3.up * Screen.height * 3;
                #endregion

                isInitialized = true;
            }

            /// <summary>
            /// Builds one DOTween sequence of staggered widget animations. For example, with
            /// animationDuration 0.4 and a base offset o, the steps are: title overshoots to 115%
            /// at o; it settles and the top bar slides in at o+0.4; the welcome text and side bars
            /// start at o+0.45; the player tag at o+0.55; the play button at o+0.75; the bottom bar
            /// at o+0.95. The method returns o+1.15.
            /// </summary>
            public override float Show()
            {
                // Input stays blocked from here until the bottom bar tween completes.
                Singleton<MobileController>.Instance.DisableInput();

                float offset = base.Show();

                Sequence sequence = DOTween.Sequence();

                sequence.Insert(offset, Utility.Show(title.gameObject, title.DOScale(originalScaleTitle * 1.15f, animationDuration)));
                offset += animationDuration;
                sequence.Insert(offset, Utility.Show(title.gameObject, title.DOScale(originalScaleTitle, 0.1f)));

                sequence.Insert(offset, Utility.Show(topBar.itself.gameObject, topBar.itself.DOLocalMove(originalPositionTopBar, animationDuration).OnComplete(() =>
                    {
                        // Players appear only after the top bar has landed, not with the rest of
                        // the sequence.
                        ShowPlayers();
                    })));

                offset += 0.05f;
                sequence.Insert(offset, Utility.Show(welcomeText.gameObject, welcomeText.DOFade(originalColorWelcomeText.a, animationDuration / 2f)));

                sequence.Insert(offset, Utility.Show(leftBar.gameObject, leftBar.DOAnchorPos(originalPositionLeftBar, animationDuration)));
                sequence.Insert(offset, Utility.Show(rightBar.gameObject, rightBar.DOAnchorPos(originalPositionRightBar, animationDuration)));

                offset += 0.1f;
                sequence.Insert(offset, Utility.Show(playerTag.itself.gameObject, playerTag.itself.DOScale(originalScalePlayerTag, animationDuration)));

                offset += animationDuration / 2f;
                sequence.Insert(offset, Utility.Show(playButton.itself.gameObject, playButton.itself.DOScale(originalScalePlayButton, animationDuration)));

                offset += animationDuration / 2f;
                sequence.Insert(offset, Utility.Show(bottomBar.gameObject, bottomBar.DOAnchorPos(originalPositionBottomBar, animationDuration).OnComplete(() =>
                    {
                        Singleton<MobileController>.Instance.EnableInput();
                    })));
                offset += animationDuration / 2f;

                // The GDPR panel is refreshed and the consent dialog is requested if pending each
                // time the menu is shown.
                UpdateGDPRUI();
                if (Singleton<AppController>.Instance.shouldShowGDPR)
                {
                    Singleton<AppController>.Instance.ShowGDPR();
                }

                return offset;
            }

            /// <summary>
            /// Tweens every widget off-screen or to zero scale or alpha. The returned value is one
            /// animationDuration, shorter than the bar tweens at two or four times that, which
            /// HideUserInterfaceCoroutine waits on.
            /// </summary>
            public override float Hide()
            {
                base.Hide();

                Utility.Hide(topBar.itself.gameObject, topBar.itself.DOAnchorPos(originalPositionTopBar + (Vector3.up * Screen.height), animationDuration * 4));
                Utility.Hide(title.gameObject, title.DOScale(0, animationDuration));
                Utility.Hide(welcomeText.gameObject, welcomeText.DOFade(0, animationDuration));
                Utility.Hide(playerTag.itself.gameObject, playerTag.itself.DOScale(0, animationDuration));
                Utility.Hide(playButton.itself.gameObject, playButton.itself.DOScale(0, animationDuration));
                Utility.Hide(title.gameObject, title.DOScale(0, animationDuration));
                Utility.Hide(leftBar.gameObject, leftBar.DOAnchorPos(originalPositionLeftBar + (Vector3.left * Screen.width), animationDuration * 2));
                Utility.Hide(rightBar.gameObject, rightBar.DOAnchorPos(originalPositionRightBar + (Vector3.right * Screen.width), animationDuration * 2));
                Utility.Hide(bottomBar.gameObject, bottomBar.DOAnchorPos(originalPositionBottomBar + (Vector3.down * Screen.height), animationDuration * 2));

                HidePlayers();

                return animationDuration;
            }

            public string PlayerTagValue()
            {
                return playerTag.TagValueText();
            }

            /// <summary>
            /// Applies the equipped circle, cosmetic and face, then drops each player from
            /// playerAnimationYOffset above into its recorded position over 0.25 s. playerFaces
            /// must have at least as many entries as playerMeshes, since both use index x.
            /// </summary>
            private void ShowPlayers()
            {
                playerCircleRadius.UpdateColor(SecurePrefs.GetString("user_equipped_circle"));
                for (int x = 0; x < playerMeshes.Length; x++)
                {
                    PlayerMeshUpdater follower = playerMeshes[x];
                    PlayerFaceUpdater face = playerFaces[x];
                    follower.UpdateMesh(SecurePrefs.GetString("user_equipped_cosmetic"));
                    face.UpdateFace(SecurePrefs.GetString("user_equipped_face"));

                    follower.transform.localPosition = new Vector3(follower.transform.localPosition.x, follower.transform.localPosition.y + playerAnimationYOffset, follower.transform.localPosition.z);
                    follower.transform.localScale = Vector3.zero;

                    // Finishes any running tween on the transform, such as HidePlayers'
                    // scale-down, so it cannot overwrite the scale set below.
                    follower.transform.DOComplete(false);

                    // Copies the loop index so each completion callback restores the idle data of
                    // its own player rather than the final value of x.
                    int currentIndex = x;
                    follower.transform.localScale = allPlayerOriginalScale[x];
                    follower.transform.DOLocalMove(allPlayerOriginalPos[x], 0.25f).OnComplete(() =>
                    {
                        FollowerIdleAnimationComponent idle = allPlayerIdleComponent[currentIndex];
                        IdleData data = originalIdleComponentValues[currentIndex];
                        idle.minAnimationTimer = data.minTimer;
                        idle.maxAnimationTimer = data.maxTimer;
                        idle.jumpPower = data.power;

                        idle.systemEnabled = true;
                    });
                }

                // The circle radius grows back to its recorded value over the same 0.25 s as the
                // player drop.
                DOTween.To(() => playerCircleRadius.radius, x => playerCircleRadius.radius = x, originalCircleRadius, 0.25f).SetEase(Ease.OutBack);
            }

            /// <summary>
            /// Stops every idle animation first so it does not fight the scale-down. After a 0.05 s
            /// delay, meshes shrink to zero and the circle radius shrinks to zero. The idle list
            /// exists only after Initialize.
            /// </summary>
            private void HidePlayers()
            {
                for (int x = 0; x < allPlayerIdleComponent.Count; x++)
                {
                    FollowerIdleAnimationComponent idle = allPlayerIdleComponent[x];
                    idle.systemEnabled = false;

                }

                for (int x = 0; x < playerMeshes.Length; x++)
                {
                    playerMeshes[x].transform.DOScale(0, 0.25f).SetDelay(0.05f).SetEase(Ease.InBack);
                }

                DOTween.To(() => playerCircleRadius.radius, x => playerCircleRadius.radius = x, 0, 0.25f).SetEase(Ease.InBack);
            }

            /// <summary>
            /// The panel starts hidden. It is shown only when analytics or ads consent is missing,
            /// no GDPR dialog is currently open, and GDPR applies.
            /// </summary>
            public void UpdateGDPRUI()
            {
                panelGDPR.gameObject.SetActive(false);
                if (!Singleton<MobileController>.Instance.AnalyticsConsent || !Singleton<MobileController>.Instance.AdsConsent)
                {
                    if (SceneSingleton<GDPRController>.Instance == null && Singleton<MobileController>.Instance.IsGDPRApplicable)
                        panelGDPR.gameObject.SetActive(true);
                }
            }

            /// <summary>
            /// Runs every frame from MenuController.Update. It retries a pending GDPR dialog and
            /// lays out the button panel depending on whether ads have been removed.
            /// </summary>
            public void Update()
            {
                if (Singleton<AppController>.Instance.shouldShowGDPR)
                {
                    Singleton<AppController>.Instance.ShowGDPR();
                }

                if (Singleton<MobileController>.Instance.HasRemoveAds)
                {
                    if (panelCrossPromo.gameObject.activeSelf)
                    {
                        panelCrossPromo.gameObject.SetActive(false);
                    }

                    panelButtons.anchoredPosition = new Vector2(0, panelButtons.anchoredPosition.y);
                    // With ads removed, the panel is moved to x 0 and the grid constraint count is
                    // raised to 10. The no-ads button is not touched in this branch.
                    panelButtonsGrid.constraintCount = 10;
                }
                else
                {
                    if (panelCrossPromo.gameObject.activeSelf)
                    {
                        // The cross-promo panel is hidden while a fade runs, while more than two
                        // scenes are loaded (for example a popup scene added on top), or while
                        // input is blocked.
                        if (Singleton<FadeController>.Instance.isFading || SceneManager.sceneCount > 2 || !Singleton<MobileController>.Instance.IsInputEnabled)
                        {
                            panelCrossPromo.gameObject.SetActive(false);
                        }
                    } 
                    else
                    {
                        // The panel reappears only when all three blocking conditions have
                        // cleared: no fade, exactly two scenes loaded, and input enabled.
                        if (!panelCrossPromo.gameObject.activeSelf && !Singleton<FadeController>.Instance.isFading && SceneManager.sceneCount == 2 && Singleton<MobileController>.Instance.IsInputEnabled)
                            panelCrossPromo.gameObject.SetActive(true);
                    }

                    // With ads active, the panel is shifted to x 265 and the grid constraint count
                    // is set to 2, leaving room for the cross-promo panel.
                    panelButtons.anchoredPosition = new Vector2(265, panelButtons.anchoredPosition.y);

                    panelButtonsGrid.constraintCount = 2;

                    if (!buttonNoAds.gameObject.activeSelf)
                    {
                        buttonNoAds.gameObject.SetActive(true);
                    }
                }
            }
        }

        /// <summary>
        /// One promo entry: the additive scene to load and a predicate evaluated each time promos
        /// are checked.
        /// </summary>
        private struct PromoInfo
        {
            public string sceneName;
            public Func<bool> isAllowed;
        }
    }
}
