/*
 * Shows the end-of-round result screen for a solo game and sends the player on from it. A caller
 * first stores the round's numbers with InitializeUserInterface, then ShowUserInterface waits,
 * plays the nested panel's DOTween entry sequence and keeps the list of spawned game objects. The
 * panel counts the follower total up, fills the progress bar and plays the level gain, and pays
 * coins and experience as the reward icons settle. The buttons then watch a rewarded ad, request
 * an interstitial, or fade out, destroy the kept objects, unload the map, Game and ResultSolo
 * scenes and load Menu or Game additively.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using TMPro;
using Five;
using MobileGame;

namespace Follower
{
    public class ResultSoloController : SceneSingleton<ResultSoloController>
    {
        #region Field(s)
        [Header("User Interface")]
        public UserInterface userInterface;

        /// <summary>
        /// Set by ShowUserInterfaceCoroutine; DestroyAllObject walks it during every scene change,
        /// so it has to hold a list by then.
        /// </summary>
        private List<GameObject> allInstantiatedGameObject;

        [Header("Audio Clip")]
        public AudioClip audioClipWin;
        #endregion
        #region Method(s)
        #region Unity
        #endregion
        /// <summary>
        /// Runs only the panel's one-time setup; the stored gains stay as they were (2 and 2 unless
        /// set earlier).
        /// </summary>
        public void InitializeUserInterface()
        {
            userInterface.InitializeEmpty();
        }

        /// <summary>
        /// Only stores the values on the panel, and nothing is hidden or animated until Show. With
        /// pointProgressValues null the bar and its markers keep their previous setup, including
        /// the slider value.
        /// </summary>
        public void InitializeUserInterface(int followerCount, float progress, int experienceGain, int coinGain, int[] pointProgressValues = null)
        {
            userInterface.Initialize(followerCount, progress, experienceGain, coinGain, pointProgressValues);
        }

        public void ShowUserInterface(List<GameObject> allInstantiatedGameObject)
        {
            StartCoroutine(ShowUserInterfaceCoroutine(allInstantiatedGameObject, 0f));
        }

        /// <summary>
        /// The list is stored after Show is called, so DestroyAllObject can see it only once the
        /// delay has passed.
        /// </summary>
        public IEnumerator ShowUserInterfaceCoroutine(List<GameObject> allInstantiatedGameObject, float delay = 0f)
        {
            yield return new WaitForSeconds(delay);
            userInterface.Show();

            this.allInstantiatedGameObject = allInstantiatedGameObject;
        }

        #region Button
        /// <summary>
        /// Nothing happens unless the rewarded ad reports success; then the watch-ads mission
        /// counts up, the menu is flagged to open the gacha, the first-gacha pref is cleared and
        /// progress is saved before the scene change starts.
        /// </summary>
        public void FreeSpin()
        {
            // Show ad
            MobileController.Instance.ShowRewardedAd((success) =>
            {
                if (success)
                {
                    AppController.Instance.IncrementWatchAdsMission();
                    MenuController.loadGacha = true;
                    SecurePrefs.SetBool("user_first_gacha", false);
                    MobileController.Instance.SaveProgress();
                    LoadMenu();
                }
            }, "Game");
        }

        /// <summary>
        /// Each spawn method adds its gain to UserData, so a successful ad pays the round's reward
        /// a second time: with coinGain 50 the player gets 100 coins in total from the round.
        /// </summary>
        public void DoubleReward()
        {
            // Show ad
            MobileController.Instance.ShowRewardedAd((success) =>
            {
                if (success)
                {
                    AppController.Instance.IncrementWatchAdsMission();
					userInterface.SpawnCoins();
                    userInterface.SpawnExperience();
                }
            }, "Game");
        }

        /// <summary>
        /// Input stays off until the fade callback runs; it then resets the music through
        /// MainController, turns input back on, destroys the kept objects and swaps scenes. The map
        /// scene to unload is found by the name stored under user_map_scene_name.
        /// </summary>
        public void LoadMenu()
        {
            MobileController.Instance.DisableInput();
            FadeController.Show(() =>
            {
                MainController.Instance.OriginalBackgroundMusic(false);
                MobileController.Instance.EnableInput();
                DestroyAllObject();
                SceneManager.UnloadSceneAsync(SecurePrefs.GetString("user_map_scene_name"));
                SceneManager.UnloadSceneAsync("Game");
                SceneManager.UnloadSceneAsync("ResultSolo");
                SceneManager.LoadScene("Menu", LoadSceneMode.Additive);
            });
        }

        /// <summary>
        /// LoadMenu is called right after the interstitial request, not from its callback, so the
        /// fade starts whether or not the ad shows; the callback only counts the mission.
        /// </summary>
        public void Continue()
        {
            // Show ad
            MobileController.Instance.ShowInterstitialAd((success) =>
            {
                if (success)
                {
                    AppController.Instance.IncrementWatchAdsMission();
                }
            });

            LoadMenu();
        }

        /// <summary>
        /// Same ad handling as Continue and the same teardown as LoadMenu, but it makes no music
        /// call and loads Game again instead of Menu.
        /// </summary>
        public void PlayAgain()
        {
            // Show ad
            MobileController.Instance.ShowInterstitialAd((success) =>
            {
                if (success)
                {
                    AppController.Instance.IncrementWatchAdsMission();
                }
            });

            MobileController.Instance.DisableInput();
            FadeController.Show(() =>
            {
                MobileController.Instance.EnableInput();
                DestroyAllObject();
                SceneManager.UnloadSceneAsync(SecurePrefs.GetString("user_map_scene_name"));
                SceneManager.UnloadSceneAsync("Game");
                SceneManager.UnloadSceneAsync("ResultSolo");
                SceneManager.LoadScene("Game", LoadSceneMode.Additive);
            });
        }
        #endregion

        /// <summary>
        /// The index only moves past null entries, which stay in the list; each live object is
        /// destroyed and removed from the list.
        /// </summary>
        public void DestroyAllObject()
        {
            // Example: [A, null, B] removes A to give [null, B], moves the index to 1, removes B,
            // and ends as [null].
            for (int i = 0; i < allInstantiatedGameObject.Count;)
            {
                if (allInstantiatedGameObject[i] != null)
                {
                    Destroy(allInstantiatedGameObject[i]);
                    allInstantiatedGameObject.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
        }
        #endregion
        #region Type(s)
        /// <summary>
        /// Result panel that records each element's authored pose once, hides them, and plays them
        /// back in with one timed sequence.
        /// </summary>
        [Serializable]
        public class UserInterface : BaseUserInterfacePanel
        {
            [Header("Top Bar")]
            public RectTransform topBar;
            public PanelExperience playerLevel;

            [Header("Middle")]
            public RectTransform textTimesUp;
            public Progress progress;

            [Header("Reward")]
            public Reward rewardCoins;
            public Reward rewardExperience;

            [Header("Bottom")]
            public RectTransform buttonFreeSpin;
            public RectTransform buttonDoubleReward;
            public RectTransform buttonContinue;
            public RectTransform buttonPlayAgain;

            /// <summary>
            /// Targets recorded on the first Initialize; Show tweens each element back to these.
            /// </summary>
            protected Vector3 originalPositionTopBar;
            protected Vector3 originalScaleTextTimesUp;
            protected Vector3 originalScaleProgress;
            protected Vector3 originalScaleRewardCoins;
            protected Vector3 originalScaleRewardExperience;
            protected Vector3 originalScaleButtonFreeSpin;
            protected Vector3 originalScaleButtonContinue;
            protected Vector3 originalScaleButtonPlayAgain;
            protected Vector3 originalScaleButtonDoubleReward;
            protected bool isInitialized;
            protected int followerCount;
            protected float progressValue;
            /// <summary>
            /// Read by Show and the spawn methods; they stay at 2 until Initialize with values
            /// overrides them.
            /// </summary>
            protected int experienceGain = 2;
            protected int coinGain = 2;

            /// <summary>
            /// base.Initialize runs on every call, but the capture below runs once, so the
            /// originals are not read again from elements that are already hidden or moved. Each
            /// Utility call hides its element (transparent, moved left or zero scale), and its
            /// return value is kept as the target for Show.
            /// </summary>
            protected override void Initialize()
            {
                base.Initialize();

                if (isInitialized)
                {
                    return;
                }

                this.originalColorBackground = Utility.SetToTransparent(background);
                this.originalPositionTopBar = Utility.SetToLeftLocal(topBar);
                this.originalScaleTextTimesUp = Utility.SetToZeroScale(textTimesUp);
                this.originalScaleProgress = Utility.SetToZeroScale(progress.itself);
                this.originalScaleRewardCoins = Utility.SetToZeroScale(rewardCoins.itself);
                this.originalScaleRewardExperience = Utility.SetToZeroScale(rewardExperience.itself);
                this.originalScaleButtonFreeSpin = Utility.SetToZeroScale(buttonFreeSpin);
                this.originalScaleButtonContinue = Utility.SetToZeroScale(buttonContinue);
                this.originalScaleButtonPlayAgain = Utility.SetToZeroScale(buttonPlayAgain);
                this.originalScaleButtonDoubleReward = Utility.SetToZeroScale(buttonDoubleReward);

                // Reward labels read +0 until Show writes the stored gains.
                this.rewardCoins.Initialize(0);
                this.rewardExperience.Initialize(0);

                this.isInitialized = true;
            }

            public void InitializeEmpty()
            {
                Initialize();
            }

            public void Initialize(int followerCount, float progressValue, int experienceGain, int coinGain, int[] pointProgressValues = null)
            {
                this.followerCount = followerCount;
                this.progressValue = progressValue;
                this.experienceGain = experienceGain;
                this.coinGain = coinGain;

                if (pointProgressValues != null)
                {
                    this.progress.Initialize(pointProgressValues);
                }
            }

            public override float Show()
            {
                Initialize();
                // Read before the rewards are added, since SpawnExperience runs later in the
                // sequence; the level panel is then shown from this total.
                var experienceCurrent = UserData.Experience;
                // Labels are rewritten on every Show from the gains last stored by Initialize.
                rewardCoins.Initialize(coinGain);
                rewardExperience.Initialize(experienceGain);

                float delay = base.Show();
                Sequence sequence = DOTween.Sequence();
                // Each step goes into one sequence at an absolute time, and the running delay is
                // returned so the caller knows when the last button ends. With d =
                // animationDuration and base delay 0: background at 0, top bar at d, Times Up text
                // at 1.5d, progress pops to 1.5x at 2d and settles at 2.5d, the ad button at 2.5d,
                // rewards grow at 3d and settle at 3.5d, the scene button at 4.5d + 2 s, and 5d +
                // 2 s is returned; d = 0.4 gives 4 s. Without a ready rewarded ad every later step
                // is 0.5d earlier.
                sequence.Insert(delay, Utility.Show(background.gameObject, background.DOFade(0.78431372549f, animationDuration)));
                delay += animationDuration;

                sequence.Insert(delay, Utility.Show(topBar.gameObject, topBar.DOLocalMove(originalPositionTopBar, animationDuration)));
                delay += animationDuration / 2;

                sequence.Insert(delay, Utility.Show(textTimesUp.gameObject, textTimesUp.DOScale(originalScaleTextTimesUp, animationDuration)));
                delay += animationDuration / 2;

                sequence.Insert(delay, Utility.Show(progress.itself.gameObject, progress.itself.DOScale(originalScaleProgress * 1.5f, animationDuration / 2)));
                delay += animationDuration / 2;

                // When the progress panel settles, an int is tweened from 0 to followerCount over
                // 4d, rewriting the label on start, on each update and on completion; the slider
                // fills to progressValue over the same time, and the level panel plays the gain
                // from the total read above.
                sequence.Insert(delay, Utility.Show(progress.itself.gameObject, progress.itself.DOScale(originalScaleProgress, animationDuration).OnComplete(() => 
                {
                    var tempValue = 0;
                    DOTween.To(()=> tempValue, x=> tempValue = x, followerCount, animationDuration * 4)
                    .OnStart(() => 
                    {
                        progress.textValue.text = tempValue.Format();
                    })
                    .OnUpdate(() => 
                    {
                        progress.textValue.text = tempValue.Format();
                    })
                    .OnComplete(() => 
                    {
                        progress.textValue.text = tempValue.Format();
                    });

                    this.progress.bar.slider.DOValue(progressValue, animationDuration * 4);
                    this.playerLevel.Show(experienceCurrent, experienceGain);
                })));

                // The ad button appears only when a rewarded ad is ready; result_reward_type equal
                // to 1 picks Double Reward and any other value Free Spin. The button not picked
                // stays at zero scale.
                if (MobileController.Instance.IsRewardedAdAvailable)
                {
                    var button = buttonFreeSpin;
                    var buttonOriginalScale = originalScaleButtonFreeSpin;

                    if (RemoteVars.Get<int>("result_reward_type", "reward_type") == 1)
                    {
                        button = buttonDoubleReward;
                        buttonOriginalScale = originalScaleButtonDoubleReward;
                    }

                    sequence.Insert(delay, Utility.Show(button.gameObject, button.DOScale(buttonOriginalScale, animationDuration)));
                    delay += animationDuration / 2;
                }

                // Both rewards pop to twice their size and settle together; each settle pays its
                // gain through a spawn method, so coins and experience reach UserData only when
                // the animation gets there.
                sequence.Insert(delay, Utility.Show(rewardCoins.itself.gameObject, rewardCoins.itself.DOScale(this.originalScaleRewardCoins * 2, animationDuration / 2)));
                sequence.Insert(delay, Utility.Show(rewardExperience.itself.gameObject, rewardExperience.itself.DOScale(this.originalScaleRewardExperience * 2, animationDuration / 2)));
                delay += animationDuration / 2;

                sequence.Insert(delay, Utility.Show(rewardCoins.itself.gameObject, rewardCoins.itself.DOScale(this.originalScaleRewardCoins, animationDuration / 2))
                .OnComplete(() =>
                {
                    SpawnCoins();
                }));
                sequence.Insert(delay, Utility.Show(rewardExperience.itself.gameObject, rewardExperience.itself.DOScale(this.originalScaleRewardExperience, animationDuration / 2))
                .OnComplete(() =>
                {
                    SpawnExperience();
                }));
                delay += animationDuration;
                // Fixed 2 s gap after the rewards settle before the scene button's step.
                delay += 2f;

                var buttonChangeScene = buttonContinue;
                var buttonChangeSceneOriginalScale = originalScaleButtonContinue;

                // result_change_scene_type equal to 1 shows Play Again; any other value shows
                // Continue.
                if (RemoteVars.Get<int>("result_change_scene_type", "scene_type") == 1)
                {
                    buttonChangeScene = buttonPlayAgain;
                    buttonChangeSceneOriginalScale = originalScaleButtonPlayAgain;
                }

                sequence.Insert(delay, Utility.Show(buttonChangeScene.gameObject, buttonChangeScene.DOScale(buttonChangeSceneOriginalScale, animationDuration)));
                delay += animationDuration / 2;

                return delay;
            }

            /// <summary>
            /// Adds coinGain to the saved coins first, then starts the coin effect at the reward
            /// icon's world position with the coin panel instance passed in; every call pays again.
            /// </summary>
            public void SpawnCoins()
            {
                UserData.AddCoins(coinGain);

                var spawnPosition = rewardCoins.itself.position;
                CurrencyEffectController.Instance.SpawnCoins(coinGain, spawnPosition, PanelCoin.Instance, Color.white);
            }

            /// <summary>
            /// Same steps as SpawnCoins, for experience and the experience panel.
            /// </summary>
            public void SpawnExperience()
            {
                UserData.AddExperience(experienceGain);

                var spawnPosition = rewardExperience.itself.position;
                CurrencyEffectController.Instance.SpawnExperience(experienceGain, spawnPosition, PanelExperience.Instance, Color.white);
            }
            #region Type(s)
            [Serializable]
            public class Progress
            {
                public RectTransform itself;
                public TextMeshProUGUI textValue;
                public Bar bar;

                public Progress()
                {
                }

                /// <summary>
                /// Resets the count label to zero and lays out the bar markers; Show counts up from
                /// zero afterwards.
                /// </summary>
                public void Initialize(int[] pointProgressValues)
                {
                    this.textValue.text = 0.Format();
                    bar.Initialize(pointProgressValues);
                }

                [Serializable]
                public class Bar
                {
                    public RectTransform itself;
                    public Slider slider;
                    public PointOfInterest pointOfInterest;

                    public Bar()
                    {
                    }

                    /// <summary>
                    /// The last entry is taken as the full value, so the array must not be empty
                    /// and should end with its largest value. Each marker's x is its share of the
                    /// last value minus 0.5, times the bar width. Example: [10, 25, 50] on a bar
                    /// 400 wide gives shares 0.2, 0.5 and 1, so x = -120, 0 and 200. The slider is
                    /// reset to 0 for the fill tween in Show.
                    /// </summary>
                    public void Initialize(int[] pointProgressValues)
                    {
                        this.slider.value = 0f;

                        int length = pointProgressValues.Length;
                        int last = pointProgressValues[length - 1];
                        Vector3[] anchoredPositions = new Vector3[length];

                        for (int current = 0; current < length; current++)
                        {
                            int value = pointProgressValues[current];
                            float ratio = ((float)value) / last;
                            float middleRight = ratio - 0.5f;

                            anchoredPositions[current] = Vector3.right * middleRight * this.itself.sizeDelta.x;
                        }

                        this.pointOfInterest.Initialize(anchoredPositions);
                    }

                    #region Type(s)
                    [Serializable]
                    public class PointOfInterest
                    {
                        public RectTransform itself;
                        public Point[] points;

                        public PointOfInterest()
                        {
                        }

                        /// <summary>
                        /// Pairs positions with the pooled points in order; points past the given
                        /// positions are deactivated and positions past the pool are ignored. With
                        /// 3 positions and 5 points, points 0 to 2 are placed and 3 and 4 hidden.
                        /// </summary>
                        public void Initialize(Vector3[] anchoredPositions)
                        {
                            int length = anchoredPositions.Length;
                            for (int current = 0; current < points.Length; current++)
                            {
                                if (current < length)
                                {
                                    points[current].itself.gameObject.SetActive(true);
                                    points[current].Initialize(anchoredPositions[current]);
                                }
                                else
                                {
                                    points[current].itself.gameObject.SetActive(false);
                                }
                            }
                        }

                        /// <summary>
                        /// Same pairing, also writing each point's value label; only as many points
                        /// as the shorter of the two arrays are shown.
                        /// </summary>
                        public void Initialize(Vector3[] anchoredPositions, int[] values)
                        {
                            var minLength = anchoredPositions.Length >= values.Length ? values.Length : anchoredPositions.Length;
                            for (int current = 0; current < points.Length; current++)
                            {
                                if (current < minLength)
                                {
                                    points[current].itself.gameObject.SetActive(true);
                                    points[current].Initialize(anchoredPositions[current], values[current]);
                                }
                                else
                                {
                                    points[current].itself.gameObject.SetActive(false);
                                }
                            }
                        }

                        [Serializable]
                        public class Point
                        {
                            public RectTransform itself;
                            public TextMeshProUGUI textValue;

                            public Point()
                            {
                            }

                            public void Initialize(Vector3 anchoredPosition)
                            {
                                this.itself.anchoredPosition = anchoredPosition;
                            }

                            public void Initialize(Vector3 anchoredPosition, int value)
                            {
                                this.itself.anchoredPosition = anchoredPosition;
                                this.textValue.text = value.Format();
                            }
                        }
                    }
                    #endregion
                }
            }

            [Serializable]
            public class Reward
            {
                public RectTransform itself;
                public TextMeshProUGUI textAmount;

                public Reward()
                {
                }

                public void Initialize(int amount)
                {
                    // The formatted amount is shown with a leading plus sign.
                    this.textAmount.text = "+" + amount.Format();
                }
            }
            #endregion
        }
        #endregion
    }
}
