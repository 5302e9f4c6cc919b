/*
 * Runs one timed classic round. Settings are read from remote variables at start, and a warm-up
 * countdown holds every player disabled. After that, per-frame Update and LateUpdate steps drive
 * the round clock, time-left popups, leaderboard, off-screen bot pointers and the end checks. The
 * round can end on timeout, on the human's death, or when all but one player are inactive, and
 * each case goes through EndGame. A call that allows a revive may instead open a timed revive
 * popup, whose buttons either respawn the human or call EndGame again with revive skipped. The
 * final EndGame run writes streaks, best score, win rate and coins to secure preferences, then
 * shows an optional chest scene and the result scene, which is loaded additively at start.
 */
using UnityEngine;
using TMPro;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using Five;
using MobileGame;
using MobileGame.UI;
using UnityEngine.SceneManagement;

namespace Follower {

  /// <summary>
  /// The overrides report fixed spawn and player settings to GameFlowController. The private fields
  /// hold the round state that the Update and LateUpdate steps read and change each frame.
  /// </summary>
  public class ClassicFlowController : GameFlowController
  {
    // SFX COMPONENTS
    [Header("SFX COMPONENTS")]
    public AudioClip sfxWin;
    public AudioClip sfxLose;

    // WARMUP UI COMPONENTS
    [Header("WARMUP UI COMPONENTS")]
    public TextMeshProUGUI textWarmUpTimer;
    public RectTransform panelWarmUp;
    public CanvasGroup canvasGroupWarmUp;

    // ENDTIMER UI COMPONENTS
    [Header("ENDTIMER UI COMPONENTS")]
    public TextMeshProUGUI textEndTimer;
    public RectTransform panelEndTimer;
    public CanvasGroup canvasGroupEnd;

    // TUTORIAL UI COMPONENTS
    [Header("TUTORIAL UI COMPONENTS")]
    public RectTransform panelTutorial;
    public RectTransform iconArrow;
    public RectTransform iconHand;
    public CanvasGroup canvasGroupTutorial;
    public CanvasGroup canvasGroupArrow;
    public CanvasGroup canvasGroupHand;

    // TIMER UI COMPONENTS
    [Header("TIMER UI COMPONENTS")]
    public TextMeshProUGUI textGameTimer;
    public TextMeshProUGUI textKillCount;
    
    // LEVEL UP & DOWN UI COMPONENTS
    [Header("LEVEL UP & DOWN UI COMPONENTS")]
    public RectTransform iconSizeUp;
    public CanvasGroup canvasGroupSizeUp;
    public RectTransform iconSizeDown;
    public CanvasGroup canvasGroupSizeDown;

    // RANK UI COMPONENTS
    [Header("RANK UI COMPONENTS")]
    public RankUI[] topRanks;
    public RankUI playerRank;

    // NAVIGATION UI COMPONENTS
    [Header("NAVIGATION UI COMPONENTS")]
    public GameObject navigationPrefab;
    public Transform panelPlayerNavigation;
    
    // REVIVE UI COMPONENTS
    [Header("REVIVE UI COMPONENTS")]
    public RectTransform panelRevive;
    public CanvasGroup canvasGroupPanelRevive;
    public Image iconReviveCircle;
    public RectTransform panelReviveWatchAds;
    public RectTransform panelReviveCoins;
    public TextMeshProUGUI textReviveCoinsAmount;
    /// <summary>
    /// Seconds-left thresholds, consumed in array order by UpdateEndTimer. Every entry but the last
    /// gives a short popup, and the last starts a countdown that stays on screen. At least one
    /// entry is needed, since the array is indexed every frame after start.
    /// </summary>
    public float[] showTimeLeftAt;
    
    // KILL ANNOUNCEMENT COMPONENTS
    [Header("Kill Announcement")]
    public AudioClip audioClipKill;   
    public GameObject killAnnouncementPanel;
    public Image killAnnouncementBackground;
    public TextMeshProUGUI[] killAnnouncementTextTitles;
    public TextMeshProUGUI killAnnouncementTextValue;
    /// <summary>
    /// Titles chosen by kill count: AnnounceKill reads entry count - 1, so a first kill uses entry
    /// 0.
    /// </summary>
    public string[] killAnnouncements;

    // GAME DATA
    [Header("GAME DATA")]
    public int totalFollowersCount = 1000;
    /// <summary>
    /// InitializeGame replaces this value and gameTimer with remote variables. warmUpTimer is
    /// counted down in place, so it reads 0 after the warm-up.
    /// </summary>
    public int totalPlayers = 8;
    public float gameTimer = 120f;
    public float warmUpTimer = 3f;
    public float showTimeDuration = 1f;
    /// <summary>
    /// Seconds of play after start during which a death can still open the revive popup (see
    /// UpdateReviveTimer).
    /// </summary>
    public float reviveTimer = 20f;
    public int reviveByCoinsAmount = 20;

    /// <summary>
    /// Cleared by UpdateReviveTimer when reviveTimer runs out, and by EndGame when the popup opens,
    /// so a revive is offered at most once per round.
    /// </summary>
    private bool isRevivable = true;
    /// <summary>
    /// Seconds waited before the revive popup opens and before the chest or result screen, unless
    /// bypassEndSoundAndDelay is set.
    /// </summary>
    private float endDelay = 1f;
    private Player player;
    private List<Player> allPlayers;
    private List<Player> allPlayersSortByScore;
    private List<NavigationUI> allNavigationUI;
    private List<GameObject> allInstantiatedObject;
    /// <summary>
    /// Position in showTimeLeftAt of the next threshold to react to. It stops at the last index and
    /// does not go past it.
    /// </summary>
    private int showTimeLeftIndex = 0;
    private bool gameStarted = false;
    private bool gameEnded = false;
    /// <summary>
    /// True while the revive popup is pending. It keeps the timeout and elimination checks from
    /// ending the round, and Revive clears it.
    /// </summary>
    private bool gameStopped = false;
    private bool isPanelTutorialFadingOut = false;
    private bool isPanelEndTimerFadingOut = false;
    private float warmUpTimerAnimationCounter = 0f;
    private float endTimerAnimationCounter = 0f;
    private float totalGameTimer;
    private float reviveTimerCounter;
    /// <summary>
    /// Set by any revive button so that the popup's own countdown does not also run the no-thanks
    /// path when it finishes.
    /// </summary>
    private bool isWindowReviveClicked;
    /// <summary>
    /// Set by the ads revive button and only passed on to the result screen.
    /// </summary>
    private bool shouldShowRewardedAds;
    private bool bypassEndSoundAndDelay;
    /// <summary>
    /// The kill announcement currently playing. It is kept so that a new announcement can complete
    /// the old one first.
    /// </summary>
    private Sequence sequence;
    private bool reviveEnabled;

    public override bool IsRandomizePOV() { 
      return true; 
    }

    public override bool StartsWithFollower() { 
      return true; 
    }

    public override bool SpawnSeparately() { 
      // The remote value 1 means separate spawns and 0 means circle spawns; any other value makes
      // both checks false.
      return RemoteVars.Get<int>("player_spawn", "classic") == 1; 
    }

    public override bool SpawnInCircle() { 
      return RemoteVars.Get<int>("player_spawn", "classic") == 0; 
    }
                
    public override int TotalPlayers() {
      return totalPlayers;
    }

    public override bool IsSpeedConstant() {
      return false;
    }
    
    public override int TotalFollowers() {
      return totalFollowersCount;
    }

    public override void InitializeGame() {
      base.InitializeGame();

      LoadResultScreen();
      
      // The remote switch for the revive popup, checked in EndGame together with isRevivable.
      reviveEnabled = RemoteVars.Get<int>("game_revive", "can_revive") == 1;
      
      totalPlayers = RemoteVars.Get<int>("total_player_classic", "total_player");
      allPlayers = new List<Player>(totalPlayers);
      allPlayersSortByScore = new List<Player>(totalPlayers);
      // One navigation pointer per bot, so the human is left out of the capacity.
      allNavigationUI = new List<NavigationUI>(totalPlayers - 1);

      panelEndTimer.gameObject.SetActive(false);

      gameTimer = RemoteVars.Get<float>("game_time_classic", "time");

      // Initialize game timer
      textGameTimer.text = ToTimer((long)Mathf.Ceil(gameTimer));
      
      // Initialize warm-up state
      textWarmUpTimer.text = warmUpTimer.Format();
      panelWarmUp.localScale = Vector3.zero;
      canvasGroupWarmUp.alpha = 0;

      // Initialize tutorial state
      panelTutorial.localScale = Vector3.zero;
      canvasGroupTutorial.alpha = 0;

      // Initialize arrow state
      iconArrow.localScale = Vector3.zero;
      canvasGroupArrow.alpha = 0;

      // Initialize hand state
      iconHand.localScale = Vector3.zero;
      canvasGroupHand.alpha = 0;

      // Initialize revive state
      panelRevive.localScale = Vector3.zero;
      canvasGroupPanelRevive.alpha = 0;
      textReviveCoinsAmount.text = reviveByCoinsAmount.Format();

      // The starting length is kept so that EndGame can work out the playtime from what is left of
      // gameTimer.
      totalGameTimer = gameTimer;
    }

    public override void InitializeAfterPlayerSpawned(Player player, List<Player> allPlayers) {
      StartCoroutine(InitializeAfterPlayerSpawnedCoroutine(player, allPlayers));
    }

    private IEnumerator InitializeAfterPlayerSpawnedCoroutine(Player player, List<Player> allPlayers) {
      // The list built in InitializeGame is replaced by the caller's list, so rank and end checks
      // see the spawner's players directly.
      this.allPlayers = allPlayers;
      this.player = player;
      
      for (int i = 0; i < allPlayers.Count; i++) {
        Player p = allPlayers[i];

        // Pointers are added in list order for bots only, which is the order UpdatePlayerIndicator
        // and RemoveNavigation count on when they index with i - 1.
        if (p.IsBot) {
          var navigationObject = GameObject.Instantiate(navigationPrefab);
          var navigation = navigationObject.GetComponent<NavigationUI>();

          if (navigation != null) {
            navigation.transform.SetParent(panelPlayerNavigation);
            navigation.transform.localScale = Vector3.one;
            navigation.Init(p.PlayerName, p.radiusColor);
            allNavigationUI.Add(navigation);

            if (OnInstantiatedGameObjectEvent != null) {
              OnInstantiatedGameObjectEvent(navigation.gameObject);
            }
          }
        }

        // Size-change icons are only wired to the human, while every player's death goes to
        // RemoveNavigation.
        if (!p.IsBot) {
          p.OnLevelUp.AddListener(ShowSizeUp);
          p.OnLevelDown.AddListener(ShowSizeDown);
        }

        p.OnKilled.AddListener(RemoveNavigation);
      }

      // Nobody can act during the warm-up; EnableAllPlayerFunctionality lifts this once the
      // countdown ends.
      DisableAllPlayerFunctionality();

      for (int i = 0; i < topRanks.Length; i++) {
        RankUI r = topRanks[i];
        r.gameObject.SetActive(false);
        // A slot is turned off before this check, so the slots past the player count stay hidden.
        if (i >= allPlayers.Count) {
          break;
        }
        r.Initialize();
        r.gameObject.SetActive(true);
        // Slots start in spawn order; UpdateRank puts them in score order once the round starts.
        r.Set(i + 1, allPlayers[i].FollowersCount, allPlayers[i].PlayerName, allPlayers[i].IsBot, allPlayers[i].RankColor);
        r.IsShowing = true;
      }

      playerRank.Initialize();
      playerRank.Hide(true, false);

      // Initialize animation
      Sequence sequence = DOTween.Sequence();
      sequence.Insert(0, panelWarmUp.transform.DOScale(1, 0.3f).SetEase(Ease.OutBack));
      sequence.Insert(0, canvasGroupWarmUp.DOFade(1, 0.1f));

      // Reassigning the local does not stop the warm-up sequence, so both sequences play, with the
      // tutorial parts staggered by 0.05 seconds.
      sequence = DOTween.Sequence();
      sequence.Insert(0.05f, panelTutorial.transform.DOScale(1, 0.3f).SetEase(Ease.OutBack));
      sequence.Insert(0.05f, canvasGroupTutorial.DOFade(1, 0.1f));
      sequence.Insert(0.1f, iconArrow.transform.DOScale(1, 0.3f).SetEase(Ease.OutBack));
      sequence.Insert(0.1f, canvasGroupArrow.DOFade(1, 0.1f));
      sequence.Insert(0.15f, iconHand.transform.DOScale(1, 0.3f).SetEase(Ease.OutBack));
      sequence.Insert(0.15f, canvasGroupHand.DOFade(1, 0.1f));

      while (warmUpTimer > 0f) {
        // The shown number rounds up, so 2.4 seconds left shows 3 and the last frames before zero
        // show 1.
        textWarmUpTimer.text = Mathf.CeilToInt(warmUpTimer).Format();
        warmUpTimer -= Time.deltaTime;
        warmUpTimerAnimationCounter += Time.deltaTime;
        
        // The counter carries its remainder, so the squash-and-stretch bounce fires once for each
        // full second of warm-up.
        if (warmUpTimerAnimationCounter >= 1) {
          warmUpTimerAnimationCounter -= 1;
          textWarmUpTimer.transform.DOScale(new Vector3(1.2f, 0.8f), 0.05f).OnComplete(() => {
            textWarmUpTimer.transform.DOScale(new Vector3(0.8f, 1.2f), 0.05f).OnComplete(() => {
              textWarmUpTimer.transform.DOScale(1, 0.05f);
            });
          });
        }

        yield return null;
      }

      textWarmUpTimer.text = "0";

      sequence = DOTween.Sequence();
      sequence.Insert(0, panelWarmUp.transform.DOScale(0, 0.3f).SetEase(Ease.InBack));
      sequence.Insert(0, canvasGroupWarmUp.DOFade(0, 0.1f));

      // The flag is set before the event and before players are enabled, so listeners and the next
      // Update already see a started round.
      gameStarted = true;

      if (OnGameStartedEvent != null) {
        OnGameStartedEvent();
      }

      EnableAllPlayerFunctionality();

      yield break;
    }
    
    public override void SetAllInstantiatedObject(List<GameObject> allInstantiatedObject) {
      this.allInstantiatedObject = allInstantiatedObject;
    }

    private void DisableAllPlayerFunctionality() {
      for (int i = 0; i < allPlayers.Count; i++) {
        allPlayers[i].DisableAllFunctionality();
      }
    }

    private void EnableAllPlayerFunctionality() {
      for (int i = 0; i < allPlayers.Count; i++) {
        allPlayers[i].EnableAllFunctionality();
      }
    }

    /// <summary>
    /// These per-frame steps keep time and popups; the rank and end checks run later, in
    /// LateUpdate.
    /// </summary>
    private void Update() {
      UpdateTutorialState();
      UpdateGameTimer();
      UpdateEndTimer();
      UpdateReviveTimer();
    }

    private void UpdateTutorialState() {
      // Check if user clicked / touched the screen
      if (!isPanelTutorialFadingOut && Input.GetMouseButton(0) && gameStarted) {
        isPanelTutorialFadingOut = true;
        Sequence sequence = DOTween.Sequence();
        sequence.Insert(0, panelTutorial.transform.DOScale(0, 0.3f).SetEase(Ease.InBack));
        sequence.Insert(0, canvasGroupTutorial.DOFade(0, 0.1f));
      }
    }

    private void UpdateGameTimer() {
      // Check if game hasn't started, return
      if (!gameStarted) {
        return;
      }

      if (gameEnded) {
        return;
      }
      
      // Set game timer
      gameTimer = Mathf.Max(0f, gameTimer - Time.deltaTime);

      textGameTimer.text = ToTimer((long)Mathf.Ceil(gameTimer));

      // A pending revive popup blocks the timeout ending until Revive clears gameStopped.
      if (gameTimer <= 0f && !gameStopped) {
        EndGame(false);
      }
    }
    
    private void UpdateEndTimer() {
      // Check if game hasn't started, return
      if (!gameStarted) {
        return;
      }
      
      // Check if game timer reached one of the key, show time left indicator
      if (gameTimer <= showTimeLeftAt[showTimeLeftIndex]) {
        bool isTheLastOne = false;
        if (showTimeLeftIndex == showTimeLeftAt.Length - 1) {
          isTheLastOne = true;
        }

        if (showTimeLeftIndex + 1 < showTimeLeftAt.Length) {
          showTimeLeftIndex++;
        }

        if (!isTheLastOne) {
          if (!panelEndTimer.gameObject.activeSelf) {
            panelEndTimer.gameObject.SetActive(true);
            textEndTimer.text = Mathf.CeilToInt(gameTimer).Format() + "s";
            panelEndTimer.localScale = Vector3.zero;
            canvasGroupEnd.alpha = 0;
          
            // Initialize animation
            Sequence sequence = DOTween.Sequence();
            sequence.Insert(0, panelEndTimer.transform.DOScale(1, 0.3f).SetEase(Ease.OutBack));
            sequence.Insert(0, canvasGroupEnd.DOFade(1, 0.1f));
            // Timeline: the panel grows in over 0.3 seconds, is held for showTimeDuration, then
            // shrinks for 0.3 seconds and fades for 0.1 seconds, and is then deactivated.
            sequence.AppendInterval(showTimeDuration);
            sequence.Append(panelEndTimer.transform.DOScale(0, 0.3f).SetEase(Ease.InBack));
            sequence.Append(canvasGroupEnd.DOFade(0, 0.1f));
            sequence.OnComplete(() => {
              panelEndTimer.gameObject.SetActive(false);
            });
          }
        } else {
          // The last threshold keeps the panel open, and the lines below refresh its text every
          // frame from here on.
          if (!panelEndTimer.gameObject.activeSelf) {
            panelEndTimer.gameObject.SetActive(true);
            panelEndTimer.localScale = Vector3.zero;
            canvasGroupEnd.alpha = 0;
          
            // Initialize animation
            Sequence sequence = DOTween.Sequence();
            sequence.Insert(0, panelEndTimer.transform.DOScale(1, 0.3f).SetEase(Ease.OutBack));
            sequence.Insert(0, canvasGroupEnd.DOFade(1, 0.1f));
          }

          textEndTimer.text = Mathf.CeilToInt(gameTimer).Format() + "s";
          endTimerAnimationCounter += Time.deltaTime;
          
          // As in the warm-up, the bounce fires once per accumulated second.
          if (endTimerAnimationCounter >= 1) {
            endTimerAnimationCounter -= 1;
            textEndTimer.transform.DOScale(new Vector3(1.2f, 0.8f), 0.05f).OnComplete(() => {
              textEndTimer.transform.DOScale(new Vector3(0.8f, 1.2f), 0.05f).OnComplete(() => {
                textEndTimer.transform.DOScale(1, 0.05f);
              });
            });
          }
        }
      }

      // Check if game timer reached 0, hide end timer panel
      if (gameTimer <= 0f && !isPanelEndTimerFadingOut) {
        isPanelEndTimerFadingOut = true;
        Sequence sequence = DOTween.Sequence();
        sequence.Insert(1, panelEndTimer.transform.DOScale(0, 0.3f).SetEase(Ease.InBack));
        sequence.Insert(1, canvasGroupEnd.DOFade(0, 0.1f));
      }
    }

    private void UpdateReviveTimer() {
      // Check if game hasn't started, return
      if (!gameStarted) {
        return;
      }

      if (gameEnded) {
        return;
      }

      if (!isRevivable) {
        return;
      }

      // The counter only runs after start, before the end, and while a revive is still possible,
      // so it measures seconds of live play.
      reviveTimerCounter += Time.deltaTime;
      
      if (reviveTimerCounter >= reviveTimer) {
        isRevivable = false;
      }
    }

    /// <summary>
    /// LateUpdate runs after every Update of the frame, so ranking and end checks read this frame's
    /// scores and deaths.
    /// </summary>
    private void LateUpdate() {
      UpdateRank();
      UpdateRankMesh();
      UpdatePlayerIndicator();
      UpdateKillCount();
      UpdateKillToEndGame();
      UpdatePlayerNameScale();
    }

    private void UpdateRank() {
      if (!gameStarted) {
        return;
      }

      // Copying into a reused list leaves allPlayers in spawn order, which the navigation indexing
      // counts on.
      allPlayersSortByScore.Clear();
      
      for (int i = 0; i < allPlayers.Count; i++) {
        allPlayersSortByScore.Add(allPlayers[i]);
      }

      // A bubble sort, highest FollowersCount first. The strict comparison keeps tied players in
      // spawn order, which decides first place on a timeout tie.
      for (int i = 0; i < allPlayersSortByScore.Count; i++) {
        for (int j = 0; j < allPlayersSortByScore.Count - 1; j++ ) {
          if (allPlayersSortByScore[j].FollowersCount < allPlayersSortByScore[j + 1].FollowersCount) {
            Player temp = allPlayersSortByScore[j + 1];
            allPlayersSortByScore[j + 1] = allPlayersSortByScore[j];
            allPlayersSortByScore[j] = temp;
          }
        }
      }

      bool isThereRealPlayerOnTop8 = false;

      for (int i = 0; i < topRanks.Length && i < allPlayersSortByScore.Count; i++) {
        RankUI r = topRanks[i];
        // Inactive players keep their sorted slot and text but are hidden, so the rows below do
        // not move up.
        if (!allPlayersSortByScore[i].gameObject.activeSelf) {
          if (r.IsShowing) {
            r.Hide(false, true);
          }
        } else {
          if (!r.IsShowing) {
            r.Show(false);
          }
        }
        
        r.Set(i + 1, allPlayersSortByScore[i].FollowersCount, allPlayersSortByScore[i].PlayerName, allPlayersSortByScore[i].IsBot, allPlayersSortByScore[i].RankColor);

        if (!allPlayersSortByScore[i].IsBot) {
          isThereRealPlayerOnTop8 = true;
        }
      }

      // When no human is in the shown slots, a separate row gives the human's real position, for
      // example 11 when IndexOf returns 10.
      if (!isThereRealPlayerOnTop8) {
        int rank = allPlayersSortByScore.IndexOf(player);
        playerRank.Set(rank + 1, player.FollowersCount, player.PlayerName, player.IsBot, player.RankColor);
        
        if (player.gameObject.activeSelf) {
          if (!playerRank.IsShowing) {
            playerRank.Show(false);
          }
        } else {
          if (playerRank.IsShowing) {
            playerRank.Hide(false, false);
          }
        }
      } else {
        if (playerRank.IsShowing) {
          playerRank.Hide(false, false);
        }
      }
    }

    private void UpdateRankMesh() {
      if (!gameStarted) {
        return;
      }

      if (allPlayersSortByScore.Count <= 0) {
        return;
      }

      if (player == null) {
        return;
      }

      // Iterate all players and show trophy / skull
      int playerLevel = player.CurrentLevel;
      for (int i = 0; i < allPlayersSortByScore.Count; i++) {
        Player p = allPlayersSortByScore[i];
        // Rank 0 only gets a trophy above level 0. A level-0 leader falls to the else branch and
        // is compared with the human like any other player.
        if (i == 0 && p.CurrentLevel > 0) {
          // Show trophy on the first rank
          p.ShowTrophy();
        } else {
          // Players above the human's level show a skull. The human can never pass this test
          // against their own level, so their skull and trophy are hidden unless they lead.
          if (p.CurrentLevel > playerLevel) {
            p.ShowSkull();
          } else {
            p.HideSkull();
            p.HideTrophy();
          }
        }
      }
    }

    private void UpdatePlayerIndicator() {
      if (!gameStarted) {
        return;
      }

      for (int i = 0; i < allPlayers.Count; i++) {
        Player p = allPlayers[i];
        if (p == null) {
          continue;
        }

        if (!p.gameObject.activeSelf) {
          continue;
        }

        if (p == player) {
          continue;
        }
        
        // This relies on the human being first in allPlayers, because the pointers were built for
        // bots only, in list order.
        var navigation = allNavigationUI[i - 1];

        if (!p.IsOnScreen) {
          // Get player bot relative to main camera in screen space
          var vector = CameraController.Instance.MainCamera.WorldToViewportPoint(p.transform.position);

          // Invert the vector because camera is behind player
          if (vector.z <= 0) {
            vector = vector * -1;
          }

          // The viewport point is moved to centre 0, range -1 to 1, and scaled so its larger axis
          // reaches 0.4. For example, (1.5, 0.5) becomes (2, 0), is divided by 5, and ends at
          // viewport (0.9, 0.5), so pointers lie on a square inset 0.1 from the edges.
          var convertedVector = new Vector2(vector.x - 0.5f, vector.y - 0.5f) * 2;
          var max = Mathf.Max(Mathf.Abs(convertedVector.x), Mathf.Abs(convertedVector.y));
          convertedVector = (convertedVector / (max * 2.5f)) + new Vector2(0.5f, 0.5f);
          navigation.transform.position = CameraController.Instance.MainCamera.ViewportToScreenPoint(convertedVector);

          // Set orientation
          var rot = Quaternion.LookRotation(vector, Vector3.forward);
          // Only the z angle comes from the look rotation, which turns the pointer within the
          // screen plane towards the off-screen bot.
          navigation.transform.rotation = Quaternion.Euler(navigation.transform.rotation.x, navigation.transform.rotation.y, rot.eulerAngles.z);

          // Show navigation
          navigation.gameObject.SetActive(true);
        } else {
          navigation.gameObject.SetActive(false);
        }
      }
    }

    private void UpdateKillCount() {
      if (player == null) {
        return;
      }

      // This is refreshed every frame from the human's counter, and only needs the player
      // reference, not a started round.
      textKillCount.text = $"ELIMINATIONS : {player.killCount.Format()}";
    }

    private void UpdateKillToEndGame() {
      // If game has ended, return
      if (gameEnded) {
        return;
      }

      // If game already stopped, return
      if (gameStopped) {
        return;
      }

      // If there are no players, return
      if (allPlayers.Count <= 0) {
        return;
      }

      // Check if player is killed
      // Check if other players are killed, besides 1
      bool isGameEnd = false;
      bool bypassRevive = true;
      // bypassRevive is false when the human is dead, so a human death can still offer a revive,
      // while a round ended by bots being eliminated goes straight to the results.
      if (!player.gameObject.activeSelf) {
        bypassRevive = false;
        isGameEnd = true;
      }

      // Inactive players are counted, the human included. With the default 8 players, seven
      // inactive players end the round, whoever they are.
      int playerKilledNumber = 0;
      for (int i = 0; i < allPlayers.Count; i++) {
        if (!allPlayers[i].gameObject.activeSelf) {
          playerKilledNumber++;
        }
      }

      if (playerKilledNumber == totalPlayers - 1) {
        isGameEnd = true;
      }

      if (isGameEnd) {
        // A death-caused end passes false, so EndGame may open the revive popup; an elimination
        // end with the human alive passes true.
        EndGame(bypassRevive);
      }
    }

    private void UpdatePlayerNameScale() {
      // Check if game started, return
      if (!gameStarted) {
        return;
      }
      
      // Set all follower name scale relative relative to player scale
      for (int i = 0; i < allPlayers.Count; i++) {
        if (allPlayers[i] != player) {
          // Calculate new scale relative to player
          var nameScale = player.textName.transform.localScale.x * (player.transform.localScale.x / allPlayers[i].transform.localScale.x);
          var backgroundNameScale = player.backgroundName.transform.localScale.x * (player.transform.localScale.x / allPlayers[i].transform.localScale.x);

          allPlayers[i].textName.transform.localScale = nameScale * Vector3.one;
          allPlayers[i].backgroundName.transform.localScale = backgroundNameScale * Vector3.one;
        }
      }
    }

    private void ShowSizeUp() {
      iconSizeUp.transform.localScale = Vector3.zero;
      canvasGroupSizeUp.alpha = 0;
      iconSizeUp.gameObject.SetActive(true);

      // Initialize animation
      Sequence sequence = DOTween.Sequence();
      // Timeline: the icon grows and fades in over 0.5 seconds. At 1.1 seconds it grows to 1.5
      // while fading out over 0.25 seconds, and the interval stretches the sequence to 2.5
      // seconds. The object is set active but is not deactivated afterwards.
      sequence.Insert(0f, iconSizeUp.transform.DOScale(1, 0.5f).SetEase(Ease.OutBack));
      sequence.Insert(0f, canvasGroupSizeUp.DOFade(1, 0.25f));
      sequence.AppendInterval(2f);
      sequence.Insert(1.1f, iconSizeUp.transform.DOScale(1.5f, 0.5f));
      sequence.Insert(1.1f, canvasGroupSizeUp.DOFade(0, 0.25f));
    }

    private void ShowSizeDown() {
      iconSizeDown.transform.localScale = Vector3.zero;
      canvasGroupSizeDown.alpha = 0;
      iconSizeDown.gameObject.SetActive(true);

      // Initialize animation
      Sequence sequence = DOTween.Sequence();
      // This is the same timeline as the size-up icon, played on the size-down icon.
      sequence.Insert(0f, iconSizeDown.transform.DOScale(1, 0.5f).SetEase(Ease.OutBack));
      sequence.Insert(0f, canvasGroupSizeDown.DOFade(1, 0.25f));
      sequence.AppendInterval(2f);
      sequence.Insert(1.1f, iconSizeDown.transform.DOScale(1.5f, 0.5f));
      sequence.Insert(1.1f, canvasGroupSizeDown.DOFade(0, 0.25f));
    }

    private void RemoveNavigation(Player killedPlayer) {
      if (allPlayers.Count <= 0) {
        return;
      }

      // The human has no pointer, so only bot deaths hide one.
      if (killedPlayer == player) {
        return;
      }

      int index = allPlayers.IndexOf(killedPlayer);
      if (index != -1) {
        // The pointer index is the player's list index minus one, which matches only when the
        // human is at index 0.
        allNavigationUI[index - 1].gameObject.SetActive(false);
      }
    }

    /// <summary>
    /// The title, the victim line and the background are reset to hidden. A new sequence then plays
    /// for about 2.875 seconds: background in from 0 to 0.25, titles pop to 1.2 and back by 0.5,
    /// value text in from 0.375, everything out from 2.5.
    /// </summary>
    public void AnnounceKill(int count, string killedPlayerName) {
      var duration = 0.25f;

      // Play kill voice
      AudioManager.Instance.Play(audioClipKill);

      Utility.SetToTransparent(killAnnouncementBackground);
      
      foreach (var text in killAnnouncementTextTitles) {
        Utility.SetToZeroScale(text.rectTransform);
        // count must lie from 1 to killAnnouncements.Length, since it picks entry count - 1.
        text.text = killAnnouncements[count - 1];
      }

      Utility.SetToTransparent(killAnnouncementTextValue);
      killAnnouncementTextValue.text = $"You eliminated {killedPlayerName}";

      var currentDelay = 0f;

      // Stop previous tween
      if (sequence != null) {
        // Completing the running sequence moves it to its end state, which leaves the earlier
        // announcement hidden before the new one starts.
        sequence.Complete();
      }

      sequence = DOTween.Sequence();

      sequence.Insert(currentDelay, Utility.Show(killAnnouncementBackground.gameObject, killAnnouncementBackground.DOFade(1, duration)));
      currentDelay += duration;

      foreach (var text in killAnnouncementTextTitles) {
        sequence.Insert(currentDelay, Utility.Show(text.gameObject, text.rectTransform.DOScale(1.2f, (duration / 2f))));
      }
      currentDelay += duration / 2f;

      foreach (var text in killAnnouncementTextTitles) {
        sequence.Insert(currentDelay, Utility.Show(text.gameObject, text.rectTransform.DOScale(1, (duration / 2f))));
      }

      sequence.Insert(currentDelay, Utility.Show(killAnnouncementTextValue.gameObject, killAnnouncementTextValue.DOFade(1, duration)));
      currentDelay += duration / 2f;

      // Wait time
      currentDelay += 2f;

      foreach (var text in killAnnouncementTextTitles) {
        sequence.Insert(currentDelay, Utility.Hide(text.gameObject, text.rectTransform.DOScale(0, (duration / 2f))));
      }
      sequence.Insert(currentDelay, Utility.Hide(killAnnouncementTextValue.gameObject, killAnnouncementTextValue.DOFade(0, (duration / 2f))));
      currentDelay += duration / 2f;

      sequence.Insert(currentDelay, Utility.Hide(killAnnouncementBackground.gameObject, killAnnouncementBackground.DOFade(0, duration)));
      currentDelay += duration;
    }

    public void HideKillAnnouncement() {
      StartCoroutine(HideKillAnnouncementCoroutine());
    }

    /// <summary>
    /// Waits two seconds, then runs the same hide steps as the end of AnnounceKill. It uses a
    /// separate local sequence, so the stored announcement sequence is left as it is.
    /// </summary>
    public IEnumerator HideKillAnnouncementCoroutine() {
      var animationDuration = 0.25f;
      var totalSequenceDelay = 0f;

      yield return new WaitForSeconds(2f);

      Sequence sequence = DOTween.Sequence();

      foreach (var text in killAnnouncementTextTitles) {
        sequence.Insert(totalSequenceDelay, Utility.Hide(text.gameObject, text.rectTransform.DOScale(0, (animationDuration / 2f))));
      }
      sequence.Insert(totalSequenceDelay, Utility.Hide(killAnnouncementTextValue.gameObject, killAnnouncementTextValue.DOFade(0, (animationDuration / 2f))));
      totalSequenceDelay += animationDuration / 2f;

      sequence.Insert(totalSequenceDelay, Utility.Hide(killAnnouncementBackground.gameObject, killAnnouncementBackground.DOFade(0, animationDuration)));
      totalSequenceDelay += animationDuration;

      yield break;
    }

    private void CloseRevivePopup(System.Action callback) {
      // Any running open tweens on the popup are killed first, including ones still in their start
      // delay, so they cannot reopen it during the 0.25-second close.
      panelRevive.DOKill();
      canvasGroupPanelRevive.DOKill();
      panelRevive.DOScale(0, 0.25f).SetEase(Ease.InBack);
      canvasGroupPanelRevive.DOFade(0, 0.25f).OnComplete(() => {
        // The callback runs when the fade finishes. Callers turn input off before closing and back
        // on inside this callback.
        if (callback != null) {
          callback();
        }
      });
    }

    public void OnReviveByAdsClicked() {
      isWindowReviveClicked = true;
      MobileController.Instance.DisableInput();
      shouldShowRewardedAds = true;
      // The player is revived as soon as the popup closes. The flag only changes how the result
      // screen is set up later.
      CloseRevivePopup(() => {
        MobileController.Instance.EnableInput();
        Revive();
      });
    }

    public void OnReviveByCoinClicked() {
      // When there are too few coins, a notice appears and the popup stays open; no flag is set,
      // so the countdown can still end the round.
      if (UserData.Coins < reviveByCoinsAmount) {
        var popup = new MNPopup("Oops!", "Not enough coins!");
        popup.AddAction("Ok", () => {
        });
        popup.Show();
        return;
      }
      
      isWindowReviveClicked = true;
      MobileController.Instance.DisableInput();
      // Coins are spent before the popup closes.
      UserData.AddCoins(-reviveByCoinsAmount);
      CloseRevivePopup(() => {
        MobileController.Instance.EnableInput();
        Revive();
      });
    }

    /// <summary>
    /// The popup countdown also calls this when no button was pressed. The round then ends with no
    /// sound or delay, and EndGame(true) skips the revive branch.
    /// </summary>
    public void OnReviveNoThanksClicked() {
      isWindowReviveClicked = true;
      MobileController.Instance.DisableInput();
      CloseRevivePopup(() => {
        MobileController.Instance.EnableInput();
        bypassEndSoundAndDelay = true;
        EndGame(true);
      });
    }

    public void Revive() {
      var copyArray = new List<LevelController.PlayerSpawnerPosition>(LevelController.Instance.playersSpawnerPosition);
      // The buffer holds up to totalPlayers hits, but only whether the count is zero is used.
      var colliders = new Collider[totalPlayers];
      var mask = LayerMask.GetMask("Player");

      // Revives the player at the first spawn area that has no Player-layer collider inside it, or
      // at the first spawn area when every one is occupied.
      for (int i = 0; i < copyArray.Count; i++) {
        var spawner = copyArray[i];
        int collidersLength = Physics.OverlapSphereNonAlloc(spawner.center, spawner.radius, colliders, mask);
        if (collidersLength == 0) {
          player.Revive(spawner.center);
          gameStopped = false;
          break;
        }
      }
      // gameStopped is still true here only if no free spawn area was found, which sends the human
      // to the first area.
      if (gameStopped) {
        player.Revive(copyArray[0].center);
        gameStopped = false;
      }

      // On Player Revive, check if the game has ended
      // Game can end if bot is rapidly killing each other
      if (gameEnded) {
        EndGame(true);
      }
    }

    /// <summary>
    /// When a revive is allowed, this shows the popup and leaves the round open. Otherwise it runs
    /// once to record results, guarded by gameEnded. It does nothing before start or before
    /// UpdateRank has filled the sorted list.
    /// </summary>
    private void EndGame(bool bypassRevive) {
      if (!gameStarted) {
        return;
      }

      if (gameEnded) {
        return;
      }

      if (allPlayersSortByScore.Count <= 0) {
        return;
      }

      if (player == null) {
        return;
      }

      // These defaults remain only when no human is in the sorted list.
      var experienceGain = 1;
      var coinGain = 2;

      // All three checks must pass, and isRevivable is cleared here, so a second death after a
      // revive goes straight to the results.
      if (isRevivable && !bypassRevive && reviveEnabled) {
        AudioManager.Instance.Play(sfxLose);
        gameStopped = true;
        isRevivable = false;

        var duration = 5f;
        var startDuration = duration;

        // The ads option is only shown when a rewarded ad is available at this moment.
        panelReviveWatchAds.gameObject.SetActive(MobileController.Instance.IsRewardedAdAvailable);

        panelRevive.DOScale(1, 0.25f).SetEase(Ease.OutBack).SetDelay(endDelay);
        canvasGroupPanelRevive.DOFade(1, 0.25f).SetDelay(endDelay).OnComplete(() => {
          // After the one-second delay and the fade-in, a linear 5-second tween takes duration
          // from 5 to 0. The ring fill is duration / 5, so it reads 0.6 at two seconds.
          DOTween.To(() => duration, x => duration = x, 0f, duration)
          .OnUpdate(() => {
            iconReviveCircle.fillAmount = duration / startDuration;
          })
          .OnComplete(() => {
            // If no button was pressed when the countdown ends, the no-thanks path runs.
            if (!isWindowReviveClicked) {
              OnReviveNoThanksClicked();
            }
          })
          .SetEase(Ease.Linear);
        });
      } else {
        SceneSingleton<MissionManager>.Instance.PlayGame();
        
        if (Singleton<HolidayEventController>.Instance != null && Singleton<HolidayEventController>.Instance.IsActive) {
          Singleton<HolidayEventController>.Instance.MissionPlayGame(SceneSingleton<GameController>.Instance.CurrentPlayer.HighestFollowerCount);
          Singleton<HolidayEventController>.Instance.MissionPlayGameDifferentSkin(SceneSingleton<GameController>.Instance.CurrentPlayerSkinId);
          Singleton<HolidayEventController>.Instance.MissionPlayGameDifferentCircle(SceneSingleton<GameController>.Instance.CurrentPlayerColorId);
        }

        var playerRank = 0;
        var sortedPlayers = allPlayersSortByScore.ToArray();

        // The first non-bot in the sorted list gives the human's rank; first place counts as a
        // mission win and any lower rank as a holiday loss.
        for (int i = 0; i < sortedPlayers.Length; i++) {
          if (!sortedPlayers[i].IsBot) {
            playerRank = i + 1;
            if (i != 0) {
              if (Singleton<HolidayEventController>.Instance != null && Singleton<HolidayEventController>.Instance.IsActive) {
                Singleton<HolidayEventController>.Instance.MissionLose();
              }
            } else {
              SceneSingleton<MissionManager>.Instance.PlayerRankFirst();
              if (Singleton<HolidayEventController>.Instance != null && Singleton<HolidayEventController>.Instance.IsActive) {
                Singleton<HolidayEventController>.Instance.MissionWin(gameTimer);
              }
            }
            break;
          }
        }

        for (int i = 0; i < sortedPlayers.Length; i++) {
          if (!sortedPlayers[i].IsBot) {
            // Rewards by zero-based position: first gives 20 experience and 20 coins, second gives
            // 10 and 10, down to 1 and 2 from sixth place on.
            switch (i) {
              case 0: experienceGain = 20; coinGain = 20; break;
              case 1: experienceGain = 10; coinGain = 10; break;
              case 2: experienceGain = 5; coinGain = 5; break;
              case 3: experienceGain = 2; coinGain = 3; break;
              case 4: experienceGain = 2; coinGain = 3; break;
              case 5: experienceGain = 1; coinGain = 2; break;
              case 6: experienceGain = 1; coinGain = 2; break;
              case 7: experienceGain = 1; coinGain = 2; break;
              default: experienceGain = 1; coinGain = 2; break;
            }
            break;
          }
        }

        long buffStart = SecurePrefs.GetLong("user_buff_start");
        if (buffStart > 0) {
          // 6,000,000,000 ticks at 100 ns per tick is 600 seconds, so the reward boost lasts ten
          // minutes from the stored start time. Once it has run out, the start time is reset to 0
          // and saved, so later rounds skip this check.
          if (System.DateTime.UtcNow.Ticks - buffStart < 6000000000L) {
            // For example, first place's 20 experience becomes 25, while a coin gain of 3 stays 3,
            // because 3 / 4 is 0 in integer division.
            experienceGain += experienceGain / 4;
            coinGain += coinGain / 4;
          } else {
            SecurePrefs.SetLong("user_buff_start", 0);
            MobileController.Instance.SaveProgress();
          }
        }

        var isPlayerWin = false;
        
        // If game timer is more than 0, check if player object is there
        // If user play, it will always shows a player everytime the game is over
        // If bot is the one with the highest score starts to kill other bot, it will return bot
        if (gameTimer > 0) {
          if (player.gameObject.activeSelf) {
            isPlayerWin = true;
          }
        } else {
          // If it is a timeout, check if player has the highest score
          if (allPlayersSortByScore[0] == player) {
            isPlayerWin = true;
          }
        }

        if (isPlayerWin) {
          SecurePrefs.AddInt("win_streak", 1);
          SecurePrefs.SetInt("lose_streak", 0);
        } else {
          SecurePrefs.AddInt("lose_streak", 1);
          SecurePrefs.SetInt("win_streak", 0);
        }
        
        // The best score stores the human's FollowersCount at the end of the round.
        if (SecurePrefs.GetLong("user_best_classic_score") < player.FollowersCount) {
          SecurePrefs.SetLong("user_best_classic_score", player.FollowersCount);
        }
        var totalPlay = SecurePrefs.AddInt("classic_play", 1);
        var totalWins = SecurePrefs.GetInt("acc_classic");
        var newTotalWins = isPlayerWin ? totalWins + 1 : totalWins;
        SecurePrefs.SetInt("acc_classic", newTotalWins);
        // The play count comes from AddInt's return value, after this round is added. With 3 wins
        // in 10 plays the stored rate is 0.3, which GetWinRate reads back.
        var winRate = (float)newTotalWins / totalPlay; 
        SecurePrefs.SetFloat("wr_classic_play", winRate);

        if (isPlayerWin) {
          SecurePrefs.AddInt("user_total_win", 1);
        }
        
        DisableAllPlayerFunctionality();
        // Players are disabled and gameEnded is set before the event fires, so no later check can
        // call EndGame again.
        gameEnded = true;

        if (OnGameEndedEvent != null) {
          // The rank is 0 when no human was found in the sorted list.
          OnGameEndedEvent(playerRank);
        }

        // Add coin
        SecurePrefs.AddLong("tk_coin", coinGain);
        MobileController.Instance.SaveProgress();

        var delay = 0f;
        // After a no-thanks or a popup timeout, the win or lose sound is skipped and the screen
        // shows without endDelay.
        if (!bypassEndSoundAndDelay) {
          AudioManager.Instance.Play(isPlayerWin ? sfxWin : sfxLose);
          delay = endDelay;
        }

        // Show chest
        if (SceneSingleton<GameController>.Instance.ShouldShowChest) {
          ShowChestScreen(isPlayerWin, experienceGain, coinGain, delay);
        } else {
          ShowResultScreen(isPlayerWin, experienceGain, coinGain, delay, shouldShowRewardedAds);
        }

        Tracker.Instance.Log("player.endGame", Tracker.PayloadBasic(), AppController.PayloadEndGame(coinGain, playerRank, player.killCount));

        // For example, a 120-second round ending with 37.6 seconds left logs a playtime of 82.
        var playtime = Mathf.FloorToInt(totalGameTimer - gameTimer);

        // Track win and lose
        if (isPlayerWin) {
          Tracker.Instance.Log("player.battleWin", Tracker.PayloadBasic(), AppController.PayloadBattle(isPlayerWin), AppController.PayloadPlaytimeGame(playtime));
        } else {
          Tracker.Instance.Log("player.battleLose", Tracker.PayloadBasic(), AppController.PayloadBattle(isPlayerWin), AppController.PayloadPlaytimeGame(playtime));
        }
      }
    }

    private void ShowChestScreen(bool isPlayerWin, int experienceGain, int coinGain, float delay) {
      StartCoroutine(ShowChestScreenCoroutine(isPlayerWin, experienceGain, coinGain, delay));
    }
    
    private IEnumerator ShowChestScreenCoroutine(bool isPlayerWin, int experienceGain, int coinGain, float delay) {
      yield return Wait.For(delay);
      // The chest scene is loaded additively, and its controller is polled each frame because it
      // only exists once the scene has loaded.
      SceneManager.LoadScene("Chest", LoadSceneMode.Additive);
      while (SceneSingleton<ChestController>.Instance == null) {
        yield return null;
      }

      SceneSingleton<ChestController>.Instance.InitializeAndShow(() => {
        // The result screen is only shown once the chest flow calls back, with no further delay.
        ShowResultScreen(isPlayerWin, experienceGain, coinGain, 0f, shouldShowRewardedAds);
      });
    }

    public override float GetWinRate() {
      // This returns the rate written by EndGame, or whatever SecurePrefs gives for a missing key.
      return SecurePrefs.GetFloat("wr_classic_play");
    }

    private void ShowResultScreen(bool isPlayerWin, int experienceGain, int coinGain, float delay, bool shouldShowRewarded) {
      StartCoroutine(ShowResultScreenCoroutine(isPlayerWin, experienceGain, coinGain, delay, shouldShowRewarded));
    }
    
    private IEnumerator ShowResultScreenCoroutine(bool isPlayerWin, int experienceGain, int coinGain, float delay, bool shouldShowRewarded) {
      yield return Wait.For(delay);
      SceneSingleton<MainController>.Instance.DimBackgroundMusic(false);
      // The result screen gets the sorted player list and the spawned objects handed over through
      // SetAllInstantiatedObject.
      SceneSingleton<ResultClassicController>.Instance.InitializeUserInterface(experienceGain, coinGain, allPlayersSortByScore, allInstantiatedObject, shouldShowRewarded);
      SceneSingleton<ResultClassicController>.Instance.ShowUserInterface();
    }

    private void LoadResultScreen() {
      StartCoroutine(LoadResultScreenCoroutine());
    }

    private IEnumerator LoadResultScreenCoroutine() {
      // The result scene is loaded at round start, and the coroutine waits frame by frame for its
      // controller before running the plain setup. This lets EndGame fill in and show the screen
      // later without loading it then.
      SceneManager.LoadScene("ResultClassic", LoadSceneMode.Additive);
      while (SceneSingleton<ResultClassicController>.Instance == null) {
        yield return null;
      }

      SceneSingleton<ResultClassicController>.Instance.InitializeUserInterface();
    }
  }

}
