/*
 * Builds and animates a result screen that shows the human player's rank, kills and rewards, then
 * handles the buttons that follow it. Awake reads a remote setting that picks one of two layouts.
 * InitializeUserInterface passes the gains, the player list and the round's spawned objects into
 * the nested UserInterface, which fills either the TypeOne or the TypeTwo panel. Show then builds
 * one DOTween sequence that grows each element from zero at staggered times and credits coins and
 * experience as the reward rows finish. The first-gacha pref in SecurePrefs decides between a
 * tutorial overlay and the normal reward and continue buttons, and the button handlers show ads,
 * clear that pref and swap scenes.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Five;
using MobileGame;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Follower
{
	/// <summary>
	/// Scene-wide singleton that owns the result panel. Awake must run before
	/// InitializeUserInterface, because InitializeUserInterface reads the layout choice that Awake
	/// makes.
	/// </summary>
	public class ResultClassicController : SceneSingleton<ResultClassicController>
    {
        /// <summary>
        /// Number row holding one text for a formatted integer; its RectTransform is what the show
        /// sequence scales in.
        /// </summary>
        [System.Serializable]
        public class UserInterface : BaseUserInterfacePanel
		{
            [System.Serializable]
            public class Item
			{
                public RectTransform itself;

                public TextMeshProUGUI numberValue;

                public void Initialize(int value)
				{
                    numberValue.text = value.Format();
                }
			}

            /// <summary>
            /// Reward row; the amount is shown as a plus sign followed by what Format returns for
            /// it.
            /// </summary>
            [System.Serializable]
            public class Reward
			{
                public RectTransform itself;

                public TextMeshProUGUI textAmount;

                public void Initialize(int amount)
				{
                    textAmount.text = "+" + amount.Format();
                }
			}

            /// <summary>
            /// Layout used for every type other than 2: a win or lose status, rank and kill rows,
            /// and two reward rows. Each animated element has a matching originalScale field
            /// holding the scale it is grown back to from zero.
            /// </summary>
            [System.Serializable]
            public class TypeOne
			{
                public RectTransform itself;

                public RectTransform status;

                public GameObject statusWin;

                public GameObject particleWin;

                public GameObject statusLose;

                public TextMeshProUGUI statusLoseBy;

                public Item itemRank;

                public Item itemKill;

                public Reward rewardCoins;

                public Reward rewardExperience;

                /// <summary>
                /// Filled by the parameterless Initialize from Utility.SetToZeroScale and used by
                /// ShowOne as the DOScale target. The same holds for the four scale fields below.
                /// </summary>
                [HideInInspector]
                public Vector3 originalScaleStatus;

                [HideInInspector]
                public Vector3 originalScaleItemRank;

                [HideInInspector]
                public Vector3 originalScaleItemKill;

                [HideInInspector]
                public Vector3 originalScaleRewardCoins;

                [HideInInspector]
                public Vector3 originalScaleRewardExperience;

                /// <summary>
                /// Set after the first parameterless Initialize so the scales are recorded only
                /// once.
                /// </summary>
                protected bool initialized;

                /// <summary>
                /// Read by ShowOne when the status tween completes, to decide whether to turn on
                /// particleWin.
                /// </summary>
                [HideInInspector]
                public bool isWinning;

                [HideInInspector]
                public int rank;

                [HideInInspector]
                public int killCount;

                [HideInInspector]
                public string killedBy;

                /// <summary>
                /// Hides the win particles and records each element's scale while shrinking it, so
                /// ShowOne can grow the elements back from zero. Later calls return at once and
                /// keep the first recorded scales.
                /// </summary>
                public void Initialize()
				{
                    if (initialized)
					{
                        return;
					}
                    particleWin.SetActive(false);
                    originalScaleStatus = Utility.SetToZeroScale(status);
                    originalScaleItemRank = Utility.SetToZeroScale(itemRank.itself);
                    originalScaleItemKill = Utility.SetToZeroScale(itemKill.itself);
                    originalScaleRewardCoins = Utility.SetToZeroScale(rewardCoins.itself);
                    originalScaleRewardExperience = Utility.SetToZeroScale(rewardExperience.itself);
                    initialized = true;
                }

                /// <summary>
                /// Stores the outcome for ShowOne and fills the texts. Which status block shows
                /// follows rank alone: rank 1 shows the win block and any other rank the lose
                /// block, whatever isWinning holds. InitializeOne passes rank == 1 as isWinning, so
                /// the two agree on that path.
                /// </summary>
                public void Initialize(int experienceGain, int coinGain, bool isWinning, int rank, int killCount, string killedBy)
				{
                    this.isWinning = isWinning;
                    this.rank = rank;
                    this.killCount = killCount;
                    this.killedBy = killedBy;

					if (rank == 1)
					{
                        Win();
					}
					else
					{
                        Lose(killedBy);
					}

                    // Rank and kills are written with Format, as Item.Initialize does; the rewards
                    // get their plus prefix from Reward.Initialize.
                    itemRank.numberValue.text = rank.Format();
                    itemKill.numberValue.text = killCount.Format();
                    rewardCoins.Initialize(coinGain);
                    rewardExperience.Initialize(experienceGain);
                }

                public void Win()
				{
                    statusWin.SetActive(true);
                    statusLose.SetActive(false);
                }

                /// <summary>
                /// Swaps to the lose block. A non-empty killer name N produces the text "Killed by
                /// N"; an empty name hides the label instead.
                /// </summary>
                public void Lose(string killedBy)
				{
                    statusWin.SetActive(false);
                    statusLose.SetActive(true);

                    if (killedBy != string.Empty)
					{
                        statusLoseBy.text = "Killed by " + killedBy;
					}
					else
					{
                        statusLoseBy.gameObject.SetActive(false);
					}
                }
            }

            /// <summary>
            /// Layout for type 2: an ordinal rank heading, a per-player ranking list handled by
            /// rankResultUIController, a kill row and two reward rows.
            /// </summary>
            [System.Serializable]
            public class TypeTwo
			{
                public RectTransform itself;

                public TextMeshProUGUI textRank;

                public GameObject particleWin;

                public RankResultUIController rankResultUIController;

                public Item killCount;

                public Reward rewardExperience;

                public Reward rewardCoins;

                [HideInInspector]
                public Vector3 originalScaleTextRank;

                [HideInInspector]
                public Vector3 originalScaleKillCount;

                [HideInInspector]
                public Vector3 originalScaleRewardExperience;

                [HideInInspector]
                public Vector3 originalScaleRewardCoins;

                protected bool initialized;

                /// <summary>
                /// Position of the first non-bot player, read by ShowTwo to decide on particleWin.
                /// </summary>
                [HideInInspector]
                public int rank;

                /// <summary>
                /// Same record-then-shrink step as TypeOne.Initialize. The ranking rows are not
                /// touched here; ShowTwo grows each one to the originalScaleGameObject that the row
                /// itself carries.
                /// </summary>
                public void Initialize()
				{
                    if (initialized)
					{
                        return;
					}
                    particleWin.SetActive(false);
                    originalScaleTextRank = Utility.SetToZeroScale(textRank.rectTransform);
                    originalScaleKillCount = Utility.SetToZeroScale(killCount.itself);
                    originalScaleRewardExperience = Utility.SetToZeroScale(rewardExperience.itself);
                    originalScaleRewardCoins = Utility.SetToZeroScale(rewardCoins.itself);
                    initialized = true;
                }

                /// <summary>
                /// Hands the list to rankResultUIController first, because ShowTwo animates the
                /// rows that controller exposes. The rank is the 1-based index of the first player
                /// whose IsBot is false, so with [bot, bot, human] it is 3.
                /// </summary>
                public void Initialize(int experienceGain, int coinGain, List<Player> allPlayers)
				{
                    rankResultUIController.Initialize(allPlayers);

                    int rank = 0;

                    Player[] allPlayersArray = allPlayers.ToArray();

                    Player player = null;

                    // Stops at the first non-bot entry, so any later humans in the list are
                    // ignored.
                    for (int i = 0; i < allPlayersArray.Length; i++)
                    {
                        if (!allPlayersArray[i].IsBot)
                        {
                            rank = i + 1;

                            player = allPlayersArray[i];

                            break;
                        }
                    }

                    int killCount = player.killCount;

                    // Builds a superscript ordinal for TextMeshPro rich text: rank 3 gives
                    // "3<sup>rd</sup> Rank". Only 1, 2 and 3 get st, nd and rd; every other value,
                    // 11 and 21 included, gets th.
                    textRank.text = rank + "<sup>";

                    switch (rank)
					{
                        case 1:
                            textRank.text += "st";
                            break;
                        case 2:
                            textRank.text += "nd";
                            break;
                        case 3:
                            textRank.text += "rd";
                            break;
                        default:
                            textRank.text += "th";
                            break;
                    }

                    textRank.text += "</sup> Rank";

                    // Stored for ShowTwo, which turns on particleWin only for rank 1.
                    this.rank = rank;

                    // this.killCount is the Item field, while the local killCount is the player's
                    // count read above.
                    this.killCount.Initialize(killCount);
                    rewardExperience.Initialize(experienceGain);
                    rewardCoins.Initialize(coinGain);
                }
            }

            [Header("Top Bar")]
            public RectTransform topBar;

            public PanelExperience playerExperience;

            public RectTransform playerCoin;

            public TypeOne typeOne;

            public TypeTwo typeTwo;

            [Header("Bottom Bar")]
            public RectTransform buttonFreeSpin;

            public RectTransform buttonDoubleReward;

            public RectTransform buttonContinue;

            public RectTransform buttonPlayAgain;

            public GameObject tutorial;

            public CanvasGroup overlayTutorial;

            public RectTransform buttonFreeSpinTutorial;

            public RectTransform buttonDoubleRewardTutorial;

            public RectTransform iconHand;

            /// <summary>
            /// Local position recorded by Initialize before the bar is moved away; ShowOne and
            /// ShowTwo move the bar back to it.
            /// </summary>
            protected Vector3 originalPositionTopBar;

            protected Vector3 originalScaleButtonFreeSpin;

            protected Vector3 originalScaleButtonContinue;

            protected Vector3 originalScaleButtonPlayAgain;

            protected Vector3 originalScaleButtonDoubleReward;

            /// <summary>
            /// 2 selects TypeTwo; any other value, including the default 0, selects TypeOne in
            /// Show, SpawnCoins and SpawnExperience.
            /// </summary>
            protected int type;

            /// <summary>
            /// These defaults stay in force until the four-argument Initialize overwrites them.
            /// SpawnCoins and SpawnExperience credit whatever these two fields hold.
            /// </summary>
            protected int experienceGain = 1;

            protected int coinGain = 2;

            protected List<Player> allPlayers;

            /// <summary>
            /// One-time setup of the hidden start state. The background colour is recorded as it is
            /// made transparent, the top bar's position as it is moved, both layouts record their
            /// scales and are deactivated, and the four buttons and every tutorial piece start
            /// hidden or at zero scale. base.Initialize runs before the guard, so it runs on every
            /// call.
            /// </summary>
            protected override void Initialize()
			{
                base.Initialize();

                if (initialized == true)
				{
                    return;
				}

                originalColorBackground = Utility.SetToTransparent(background);
                originalPositionTopBar = Utility.SetToTopLocal(topBar);

                // Both layouts record their scales here, not just the one in use, so Show can
                // switch to either one without further setup.
                typeOne.Initialize();
                typeTwo.Initialize();

                typeOne.itself.gameObject.SetActive(false);
                typeTwo.itself.gameObject.SetActive(false);

                // The recorded button scales are the targets for the reward, continue and
                // play-again buttons in both show paths and in ShowRewardButton.
                originalScaleButtonFreeSpin = Utility.SetToZeroScale(buttonFreeSpin);
                originalScaleButtonContinue = Utility.SetToZeroScale(buttonContinue);
                originalScaleButtonPlayAgain = Utility.SetToZeroScale(buttonPlayAgain);
                originalScaleButtonDoubleReward = Utility.SetToZeroScale(buttonDoubleReward);

                tutorial.SetActive(false);
                overlayTutorial.gameObject.SetActive(false);
                buttonFreeSpinTutorial.gameObject.SetActive(false);
                buttonDoubleRewardTutorial.gameObject.SetActive(false);
                iconHand.gameObject.SetActive(false);

                initialized = true;
            }

            /// <summary>
            /// Public entry to the protected one-time setup, used by the parameterless
            /// InitializeUserInterface.
            /// </summary>
            public void InitializeEmpty()
			{
                Initialize();
			}

            /// <summary>
            /// Records the gains and the layout type and fills only the chosen layout: type 2 goes
            /// to InitializeTwo and every other value to InitializeOne. Show reads the same type
            /// field, so the panel it shows is the one filled here.
            /// </summary>
            public void Initialize(int experienceGain, int coinGain, int type, List<Player> allPlayers)
			{
                this.experienceGain = experienceGain;
                this.coinGain = coinGain;
                this.type = type;

                if (type == 2)
				{
                    InitializeTwo(allPlayers);
				}
                else
				{
                    InitializeOne(allPlayers);
				}
			}

            /// <summary>
            /// Finds the first non-bot player in the same way TypeTwo does. With [bot, human, bot]
            /// the rank is 2, so the result counts as a loss. The player's kill count and killer
            /// name are then passed on.
            /// </summary>
            protected void InitializeOne(List<Player> allPlayers)
			{
                int rank = 0;

                Player[] allPlayersArray = allPlayers.ToArray();

                Player player = null;

                for (int i = 0; i < allPlayersArray.Length; i++)
				{
                    if (!allPlayersArray[i].IsBot)
					{
                        rank = i + 1;

                        player = allPlayersArray[i];

                        break;
					}
                }

                string killedBy = player.killedBy;
                int killCount = player.killCount;

                typeOne.Initialize(experienceGain, coinGain, rank == 1, rank, killCount, killedBy);
            }

            protected void InitializeTwo(List<Player> allPlayers)
			{
                this.allPlayers = allPlayers;

                typeTwo.Initialize(experienceGain, coinGain, allPlayers);
            }

			/// <summary>
			/// The first switch activates only the panel for the current type and the second builds
			/// and starts its animation. The float returned is the running delay built by ShowOne
			/// or ShowTwo.
			/// </summary>
			public override float Show()
			{
                switch (type)
				{
                    case 2:
                        typeOne.itself.gameObject.SetActive(false);
                        typeTwo.itself.gameObject.SetActive(true);
                        break;
                    default:
                        typeOne.itself.gameObject.SetActive(true);
                        typeTwo.itself.gameObject.SetActive(false);
                        break;
                }

                switch (type)
				{
                    case 2:
                        return ShowTwo();
                    default:
                        return ShowOne();
                }
            }

            /// <summary>
            /// Schedules every step on one DOTween sequence at absolute times kept in
            /// totalSequenceDelay. With animationDuration d = 0.5, the background starts at 0, the
            /// top bar at 0.5, the status at 0.75, the rank row at 1.0, the kill row at 1.25 and
            /// both reward rows at 1.5, which leaves the running delay at 2.0.
            /// </summary>
            protected float ShowOne()
			{
                // Ensures the one-time setup has run even if nothing called it before Show; it
                // returns at once if it already ran.
                Initialize();

                float totalSequenceDelay = 0;

                Sequence sequence = DOTween.Sequence();
                sequence.Insert(totalSequenceDelay, Utility.Show(background.gameObject, background.DOFade(0.78431374f, animationDuration)));

                totalSequenceDelay += animationDuration;

                sequence.Insert(totalSequenceDelay, Utility.Show(topBar.gameObject, topBar.DOLocalMove(originalPositionTopBar, animationDuration)));

                totalSequenceDelay += animationDuration / 2;

                // The win particles start only after the status block has finished growing, and
                // only when isWinning is set.
                sequence.Insert(totalSequenceDelay, Utility.Show(typeOne.status.gameObject, typeOne.status.DOScale(typeOne.originalScaleStatus, animationDuration)).OnComplete(delegate
                {
                    if (typeOne.isWinning)
					{
                        typeOne.particleWin.SetActive(true);
					}
                }));

                totalSequenceDelay += animationDuration / 2;

                sequence.Insert(totalSequenceDelay, Utility.Show(typeOne.itemRank.itself.gameObject, typeOne.itemRank.itself.DOScale(typeOne.originalScaleItemRank, animationDuration)));

                totalSequenceDelay += animationDuration / 2;

                sequence.Insert(totalSequenceDelay, Utility.Show(typeOne.itemKill.itself.gameObject, typeOne.itemKill.itself.DOScale(typeOne.originalScaleItemKill, animationDuration)));

                totalSequenceDelay += animationDuration / 2;

                // Coins and experience are credited in these completion callbacks, so the player's
                // totals change only once the reward rows have finished scaling in. Both rows
                // start at the same time.
                sequence.Insert(totalSequenceDelay, Utility.Show(typeOne.rewardCoins.itself.gameObject, typeOne.rewardCoins.itself.DOScale(typeOne.originalScaleRewardCoins, animationDuration).OnComplete(delegate
                {
                    SpawnCoins();
                })));

                sequence.Insert(totalSequenceDelay, Utility.Show(typeOne.rewardExperience.itself.gameObject, typeOne.rewardExperience.itself.DOScale(typeOne.originalScaleRewardExperience, animationDuration).OnComplete(delegate
                {
                    SpawnExperience();
                })));

                // A full d after the reward rows start, so the next element waits until they have
                // finished growing.
                totalSequenceDelay += animationDuration;

                // The reward button appears only when the first-gacha pref is false and a rewarded
                // ad is ready. The tutorial branch below needs the pref to be true, so the two
                // never both show. A result_reward_type of 1 picks the double reward button; any
                // other value picks the free spin one.
                if (SecurePrefs.GetBool("user_first_gacha") == false && MobileController.Instance.IsRewardedAdAvailable)
                {
                    RectTransform target = buttonFreeSpin;
                    Vector3 originalScale = originalScaleButtonFreeSpin;

                    int rewardType = RemoteVars.Get("result_reward_type", "reward_type", defaultValue: 0);

                    switch (rewardType)
					{
                        case 1:
                            target = buttonDoubleReward;
                            originalScale = originalScaleButtonDoubleReward;
                            break;
					}

                    sequence.Insert(totalSequenceDelay, Utility.Show(target.gameObject, target.DOScale(originalScale, animationDuration)));

                    totalSequenceDelay += animationDuration;
                }

                // When the first-gacha pref is true, the overlay and the tutorial buttons are
                // shown instead of the normal reward button.
                if (SecurePrefs.GetBool("user_first_gacha") == true)
				{
                    // One second of gap before the overlay; with d = 0.5 the overlay fade starts
                    // at 3.0.
                    totalSequenceDelay += 1;

                    tutorial.SetActive(true);
                    overlayTutorial.gameObject.SetActive(true);
                    // Alpha is set to 0 so the fade below starts from fully clear.
                    overlayTutorial.alpha = 0;
                    buttonFreeSpinTutorial.gameObject.SetActive(false);
                    buttonDoubleRewardTutorial.gameObject.SetActive(false);
                    iconHand.gameObject.SetActive(false);

                    sequence.Insert(totalSequenceDelay, overlayTutorial.DOFade(1, 0.25f));

                    // Callbacks fire by their time, not by their order here: the tutorial reward
                    // button at +0.5, the continue or play-again button at +1.5 and the hand icon
                    // at +2.0. The tutorial button uses the same remote choice as the normal
                    // reward button, but its tween runs on its own rather than in the sequence.
                    sequence.InsertCallback(totalSequenceDelay + 0.5f, delegate
                    {
                        RectTransform target1 = buttonFreeSpinTutorial;
                        Vector3 originalScale = originalScaleButtonFreeSpin;

                        int rewardType = RemoteVars.Get("result_reward_type", "reward_type", defaultValue: 0);

                        switch (rewardType)
                        {
                            case 1:
                                target1 = buttonDoubleRewardTutorial;
                                originalScale = originalScaleButtonDoubleReward;
                                break;
                        }

                        target1.gameObject.SetActive(true);
                        target1.transform.localScale = Vector3.zero;
                        target1.DOScale(originalScale, animationDuration);
                    });

                    // The hand grows to full scale in 0.25 s, then swings between 1 and 0.75 every
                    // 0.4 s without end, because -1 loops repeat forever and Yoyo reverses each
                    // pass.
                    sequence.InsertCallback(totalSequenceDelay + 2.0f, delegate
                    {
                        iconHand.gameObject.SetActive(true);
                        iconHand.transform.localScale = Vector3.zero;
                        iconHand.DOScale(1, 0.25f).SetEase(Ease.Linear).OnComplete(delegate
                        {
                            iconHand.DOScale(0.75f, 0.4f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
                        });
                    });

                    // A result_change_scene_type of 1 shows Play Again; any other value shows
                    // Continue.
                    sequence.InsertCallback(totalSequenceDelay + 1.5f, delegate
                    {
                        RectTransform target1 = buttonContinue;
                        Vector3 originalScale = originalScaleButtonContinue;

                        int sceneType = RemoteVars.Get("result_change_scene_type", "scene_type", defaultValue: 0);

                        switch (sceneType)
                        {
                            case 1:
                                target1 = buttonPlayAgain;
                                originalScale = originalScaleButtonPlayAgain;
                                break;
                        }

                        sequence.Insert(totalSequenceDelay, Utility.Show(target1.gameObject, target1.DOScale(originalScale, animationDuration)));

                        // This runs when the callback fires, after ShowOne has returned, so it
                        // does not change the value ShowOne returned.
                        totalSequenceDelay += animationDuration / 2;
                    });
                }
                else
				{
                    // Without the tutorial, the continue or play-again button waits a fixed 2
                    // seconds after the previous step. With d = 0.5 and no reward button it starts
                    // at 4.0 and ShowOne returns 4.25; with the reward button placed at 2.0 it
                    // starts at 4.5 and ShowOne returns 4.75.
                    overlayTutorial.gameObject.SetActive(false);
                    totalSequenceDelay += 2;

                    RectTransform target = buttonContinue;
                    Vector3 originalScale = originalScaleButtonContinue;

                    int sceneType = RemoteVars.Get("result_change_scene_type", "scene_type", defaultValue: 0);

                    switch (sceneType)
                    {
                        case 1:
                            target = buttonPlayAgain;
                            originalScale = originalScaleButtonPlayAgain;
                            break;
                    }

                    sequence.Insert(totalSequenceDelay, Utility.Show(target.gameObject, target.DOScale(originalScale, animationDuration)));

                    totalSequenceDelay += animationDuration / 2;
                }

                // In the tutorial branch this is the overlay start time, 3.0 with d = 0.5, because
                // the later steps are callbacks.
                return totalSequenceDelay;
			}

            /// <summary>
            /// Same schedule shape as ShowOne but for the TypeTwo layout, and each ranking row
            /// starts d/4 after the previous one. With d = 0.5 and four rows: background at 0, top
            /// bar at 0.5, rank heading at 0.75, rows at 1.0, 1.125, 1.25 and 1.375, then the kill
            /// row and both reward rows together at 1.5, leaving the delay at 1.75.
            /// </summary>
            protected float ShowTwo()
			{
                // Same guarded one-time setup as in ShowOne.
                Initialize();

                float totalSequenceDelay = 0;

                Sequence sequence = DOTween.Sequence();
                sequence.Insert(totalSequenceDelay, Utility.Show(background.gameObject, background.DOFade(0.78431374f, animationDuration)));

                totalSequenceDelay += animationDuration;

                sequence.Insert(totalSequenceDelay, Utility.Show(topBar.gameObject, topBar.DOLocalMove(originalPositionTopBar, animationDuration)));

                totalSequenceDelay += animationDuration / 2;

                sequence.Insert(totalSequenceDelay, Utility.Show(typeTwo.textRank.gameObject, typeTwo.textRank.rectTransform.DOScale(typeTwo.originalScaleTextRank, animationDuration).OnComplete(delegate
                {
                    // Particles only for rank 1, the stored position of the first human.
                    if (typeTwo.rank == 1)
                    {
                        typeTwo.particleWin.SetActive(true);
                    }
                })));

                totalSequenceDelay += animationDuration / 2;

                // The number of rows decides how far the kill and reward rows, and everything
                // after them, are pushed back.
                foreach (RankResultUI rankResultUserInterface in typeTwo.rankResultUIController.RankResultUserInterfaces)
				{
                    sequence.Insert(totalSequenceDelay, Utility.Show(rankResultUserInterface.itself.gameObject, rankResultUserInterface.itself.DOScale(rankResultUserInterface.originalScaleGameObject, animationDuration)));

                    totalSequenceDelay += animationDuration / 4;
                }

                sequence.Insert(totalSequenceDelay, Utility.Show(typeTwo.killCount.itself.gameObject, typeTwo.killCount.itself.DOScale(typeTwo.originalScaleKillCount, animationDuration)));
                sequence.Insert(totalSequenceDelay, Utility.Show(typeTwo.rewardExperience.itself.gameObject, typeTwo.rewardExperience.itself.DOScale(typeTwo.originalScaleRewardExperience, animationDuration).OnComplete(delegate
                {
                    SpawnExperience();
                })));
                sequence.Insert(totalSequenceDelay, Utility.Show(typeTwo.rewardCoins.itself.gameObject, typeTwo.rewardCoins.itself.DOScale(typeTwo.originalScaleRewardCoins, animationDuration).OnComplete(delegate
                {
                    SpawnCoins();
                })));

                // Only d/2 after the reward rows start, where ShowOne waits a full d, so the
                // reward button here begins while those rows are still growing.
                totalSequenceDelay += animationDuration / 2;

                // Same reward-button choice as ShowOne, driven by the same pref, the same ad check
                // and the same remote value.
                if (SecurePrefs.GetBool("user_first_gacha") == false && MobileController.Instance.IsRewardedAdAvailable)
                {
                    RectTransform target = buttonFreeSpin;
                    Vector3 originalScale = originalScaleButtonFreeSpin;

                    int rewardType = RemoteVars.Get("result_reward_type", "reward_type", defaultValue: 0);

                    switch (rewardType)
                    {
                        case 1:
                            target = buttonDoubleReward;
                            originalScale = originalScaleButtonDoubleReward;
                            break;
                    }

                    sequence.Insert(totalSequenceDelay, Utility.Show(target.gameObject, target.DOScale(originalScale, animationDuration)));

                    totalSequenceDelay += animationDuration;
                }

                // Tutorial branch with the same timings as ShowOne: overlay at +0, tutorial button
                // at +0.5, continue or play again at +1.5, hand at +2.0.
                if (SecurePrefs.GetBool("user_first_gacha") == true)
                {
                    totalSequenceDelay += 1;

                    tutorial.SetActive(true);
                    overlayTutorial.gameObject.SetActive(true);
                    overlayTutorial.alpha = 0;
                    buttonFreeSpinTutorial.gameObject.SetActive(false);
                    buttonDoubleRewardTutorial.gameObject.SetActive(false);
                    iconHand.gameObject.SetActive(false);

                    sequence.Insert(totalSequenceDelay, overlayTutorial.DOFade(1, 0.25f));

                    sequence.InsertCallback(totalSequenceDelay + 0.5f, delegate
                    {
                        RectTransform target1 = buttonFreeSpinTutorial;
                        Vector3 originalScale = originalScaleButtonFreeSpin;

                        int rewardType = RemoteVars.Get("result_reward_type", "reward_type", defaultValue: 0);

                        switch (rewardType)
                        {
                            case 1:
                                target1 = buttonDoubleRewardTutorial;
                                originalScale = originalScaleButtonDoubleReward;
                                break;
                        }

                        target1.gameObject.SetActive(true);
                        target1.transform.localScale = Vector3.zero;
                        target1.DOScale(originalScale, animationDuration);
                    });

                    sequence.InsertCallback(totalSequenceDelay + 2.0f, delegate
                    {
                        iconHand.gameObject.SetActive(true);
                        iconHand.transform.localScale = Vector3.zero;
                        iconHand.DOScale(1, 0.25f).SetEase(Ease.Linear).OnComplete(delegate
                        {
                            iconHand.DOScale(0.75f, 0.4f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
                        });
                    });

                    sequence.InsertCallback(totalSequenceDelay + 1.5f, delegate
                    {
                        RectTransform target1 = buttonContinue;
                        Vector3 originalScale = originalScaleButtonContinue;

                        int sceneType = RemoteVars.Get("result_change_scene_type", "scene_type", defaultValue: 0);

                        switch (sceneType)
                        {
                            case 1:
                                target1 = buttonPlayAgain;
                                originalScale = originalScaleButtonPlayAgain;
                                break;
                        }

                        // Fires after ShowTwo has returned, so the increment below leaves the
                        // returned value unchanged.
                        sequence.Insert(totalSequenceDelay, Utility.Show(target1.gameObject, target1.DOScale(originalScale, animationDuration)));

                        totalSequenceDelay += animationDuration / 2;
                    });
                }
                else
				{
                    // With the numbers above and no reward button, the button starts at 3.75 and
                    // ShowTwo returns 4.0.
                    overlayTutorial.gameObject.SetActive(false);
                    totalSequenceDelay += 2;

                    RectTransform target = buttonContinue;
                    Vector3 originalScale = originalScaleButtonContinue;

                    int sceneType = RemoteVars.Get("result_change_scene_type", "scene_type", defaultValue: 0);

                    switch (sceneType)
                    {
                        case 1:
                            target = buttonPlayAgain;
                            originalScale = originalScaleButtonPlayAgain;
                            break;
                    }

                    sequence.Insert(totalSequenceDelay, Utility.Show(target.gameObject, target.DOScale(originalScale, animationDuration)));

                    totalSequenceDelay += animationDuration / 2;
                }

                return totalSequenceDelay;
            }

            /// <summary>
            /// Credits coinGain to UserData at once, then plays the coin effect from the active
            /// layout's coin row to PanelCoin. Every call credits again: if the reward row's
            /// completion and a successful DoubleReward both call it with a coinGain of 50, the
            /// player gains 100.
            /// </summary>
            public void SpawnCoins()
			{
                UserData.AddCoins(coinGain);

                Vector3 fromPosition = Vector3.zero;

                // Uses the same type test as Show, so the effect starts from the row that is
                // visible.
                switch (type)
				{
                    case 2:
                        fromPosition = typeTwo.rewardCoins.itself.position;
                        break;
                    default:
                        fromPosition = typeOne.rewardCoins.itself.position;
                        break;
                }

                CurrencyEffectController.Instance.SpawnCoins(coinGain, fromPosition, PanelCoin.Instance, Color.white);
            }

            /// <summary>
            /// Same as SpawnCoins but for experience: the credit goes to UserData and the effect
            /// flies toward PanelExperience.Instance.
            /// </summary>
            public void SpawnExperience()
			{
                UserData.AddExperience(experienceGain);

                Vector3 fromPosition = Vector3.zero;

                switch (type)
                {
                    case 2:
                        fromPosition = typeTwo.rewardExperience.itself.position;
                        break;
                    default:
                        fromPosition = typeOne.rewardExperience.itself.position;
                        break;
                }

                CurrencyEffectController.Instance.SpawnExperience(experienceGain, fromPosition, PanelExperience.Instance, Color.white);
            }

            /// <summary>
            /// Hides the overlay, both tutorial buttons and the hand; the tutorial root object is
            /// left as it is.
            /// </summary>
            public void HideTutorial()
			{
                overlayTutorial.gameObject.SetActive(false);
                buttonFreeSpinTutorial.gameObject.SetActive(false);
                buttonDoubleRewardTutorial.gameObject.SetActive(false);
                iconHand.gameObject.SetActive(false);
            }

            /// <summary>
            /// Snaps the chosen reward button to its recorded scale with no tween, using the same
            /// result_reward_type choice as ShowOne and ShowTwo.
            /// </summary>
            public void ShowRewardButton()
			{
                RectTransform target = buttonFreeSpin;
                Vector3 originalScale = originalScaleButtonFreeSpin;

                int rewardType = RemoteVars.Get("result_reward_type", "reward_type", defaultValue: 0);

                switch (rewardType)
                {
                    case 1:
                        target = buttonDoubleReward;
                        originalScale = originalScaleButtonDoubleReward;
                        break;
                }

                target.transform.localScale = originalScale;
            }
        }

        [Header("User Interface")]
        public UserInterface userInterface;

        /// <summary>
        /// Set in Awake from a remote value; when true, results go to the TypeTwo layout.
        /// </summary>
        protected bool isUsingNewResult;

        /// <summary>
        /// When true and a rewarded ad is ready, Continue and PlayAgain show a rewarded ad instead
        /// of an interstitial.
        /// </summary>
        protected bool shouldShowRewardedAd;

        /// <summary>
        /// Objects from the round that DestroyAllObject removes before the scenes are unloaded; set
        /// by InitializeUserInterface.
        /// </summary>
        protected List<GameObject> allInstantiatedGameObject;

        protected override void Awake()
        {
            base.Awake();

            // A result_classic type of 0 keeps the first layout; any other value, such as 1 or 5,
            // switches to type 2.
            if (RemoteVars.Get("result_classic", "type", defaultValue: 0) == 0)
            {
                isUsingNewResult = false;
            }
            else
            {
                isUsingNewResult = true;
            }
        }

        public void InitializeUserInterface()
        {
            userInterface.InitializeEmpty();
        }

        /// <summary>
        /// Stores the objects and the ad flag for the button handlers, then fills the layout chosen
        /// in Awake. The player list is passed on as given, and both layouts take its order as the
        /// ranking.
        /// </summary>
        public void InitializeUserInterface(int experienceGain, int coinGain, List<Player> allPlayersSortByScore, List<GameObject> allInstantiatedGameObject, bool shouldShowRewarded)
        {
            this.allInstantiatedGameObject = allInstantiatedGameObject;

            shouldShowRewardedAd = shouldShowRewarded;

            int type = isUsingNewResult ? 2 : 1;

            userInterface.Initialize(experienceGain, coinGain, type, allPlayersSortByScore);
        }

        public void ShowUserInterface()
		{
            StartCoroutine(ShowUserInterfaceCoroutine());
        }

        /// <summary>
        /// Waits delay seconds before starting the panel animation; ShowUserInterface passes no
        /// delay, so the default 0 is used. The duration that Show returns is not used here.
        /// </summary>
        public IEnumerator ShowUserInterfaceCoroutine(float delay = 0)
		{
            yield return new WaitForSeconds(delay);

            userInterface.Show();
        }

        /// <summary>
        /// Clearing the first-gacha pref means later result screens skip the tutorial branch.
        /// loadGacha is set before the menu loads so that MenuController can read it there.
        /// </summary>
        public void TutorialFreeSpin()
        {
            MenuController.loadGacha = true;
            SecurePrefs.SetBool("user_first_gacha", false);
            MobileController.Instance.SaveProgress();

            LoadMenu();
        }

        /// <summary>
        /// Tutorial version of the double reward, with no ad: the pref is cleared and saved, the
        /// tutorial is hidden, the real reward button is snapped in, and coins and experience are
        /// credited a second time.
        /// </summary>
        public void TutorialDoubleReward()
		{
            SecurePrefs.SetBool("user_first_gacha", false);
            MobileController.Instance.SaveProgress();

            userInterface.HideTutorial();
            userInterface.ShowRewardButton();
            userInterface.SpawnCoins();
            userInterface.SpawnExperience();
		}

        /// <summary>
        /// Uses the "Game" ad placement. If the ad fails or is skipped, nothing happens and the
        /// player stays on this screen.
        /// </summary>
        public void FreeSpin()
        {
            MobileController.Instance.ShowRewardedAd(delegate (bool success)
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
        /// On success the gains are credited again through SpawnCoins and SpawnExperience, doubling
        /// what the reward rows gave, and the screen stays open.
        /// </summary>
        public void DoubleReward()
        {
            MobileController.Instance.ShowRewardedAd(delegate (bool success)
            {
                if (success)
                {
                    AppController.Instance.IncrementWatchAdsMission();
                    SecurePrefs.SetBool("user_first_gacha", false);
                    MobileController.Instance.SaveProgress();

                    userInterface.SpawnCoins();
                    userInterface.SpawnExperience();
                }
            }, "Game");
        }

        /// <summary>
        /// Input is blocked while the fade runs and re-enabled inside its callback. The callback
        /// destroys the round's objects, starts unloading the map scene named in the
        /// user_map_scene_name pref along with Game and ResultClassic, and loads Menu additively.
        /// The unloads are not awaited.
        /// </summary>
        public void LoadMenu()
        {
            MobileController.Instance.DisableInput();

            FadeController.Show(delegate
            {
                MainController.Instance.OriginalBackgroundMusic(false);

                MobileController.Instance.EnableInput();

                DestroyAllObject();

                SceneManager.UnloadSceneAsync(SecurePrefs.GetString("user_map_scene_name"));

                SceneManager.UnloadSceneAsync("Game");
                SceneManager.UnloadSceneAsync("ResultClassic");

                SceneManager.LoadScene("Menu", LoadSceneMode.Additive);
            });
        }

        /// <summary>
        /// Picks a rewarded ad with the "Revive" placement when that is allowed and an ad is ready,
        /// and an interstitial otherwise. Either way, LoadMenu is called right after the request
        /// rather than from the ad callback, so it does not wait for the ad's result; PlayAgain
        /// waits for its callback instead.
        /// </summary>
        public void Continue()
        {
            if (shouldShowRewardedAd && MobileController.Instance.IsRewardedAdAvailable)
            {
                MobileController.Instance.ShowRewardedAd(delegate (bool success)
                {
                    if (success)
                    {
                        AppController.Instance.IncrementWatchAdsMission();
                    }
                }, "Revive");
            }
            else
            {
                MobileController.Instance.ShowInterstitialAd(delegate (bool success)
                {
                    if (success)
                    {
                        AppController.Instance.IncrementWatchAdsMission();
                    }
                });
            }

            LoadMenu();
        }

        /// <summary>
        /// The index i moves on only past null entries, because removing a destroyed entry shifts
        /// the next one into slot i. With [A, null, B]: A is destroyed and removed, giving [null,
        /// B]; i moves past the null; B is destroyed and removed, leaving [null].
        /// InitializeUserInterface with the list must have run first.
        /// </summary>
        public void DestroyAllObject()
        {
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

        /// <summary>
        /// Reloads the game from the ad callback whatever the result, so a failed ad still leads to
        /// a restart; only a successful ad counts toward the watch-ads mission.
        /// </summary>
        public void PlayAgain()
        {
            if (shouldShowRewardedAd && MobileController.Instance.IsRewardedAdAvailable)
            {
                MobileController.Instance.ShowRewardedAd(delegate (bool success)
                {
                    if (success)
                    {
                        AppController.Instance.IncrementWatchAdsMission();
                    }

                    ReloadGame();
                }, "Revive");
            }
            else
            {
                MobileController.Instance.ShowInterstitialAd(delegate (bool success)
                {
                    if (success)
                    {
                        AppController.Instance.IncrementWatchAdsMission();
                    }

                    ReloadGame();
                });
            }
        }

        /// <summary>
        /// Same teardown as LoadMenu, except that it loads Game instead of Menu and leaves the
        /// background music alone.
        /// </summary>
        protected void ReloadGame()
        {
            MobileController.Instance.DisableInput();

            FadeController.Show(delegate
            {
                MobileController.Instance.EnableInput();

                DestroyAllObject();

                SceneManager.UnloadSceneAsync(SecurePrefs.GetString("user_map_scene_name"));

                SceneManager.UnloadSceneAsync("Game");
                SceneManager.UnloadSceneAsync("ResultClassic");

                SceneManager.LoadScene("Game", LoadSceneMode.Additive);
            });
        }
	}
}
