using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Five;
using Xunit;
using Play;

namespace Follower.Tests
{
    /// <summary>The solo result screen, the winter snowman event and the followers' visibility and idle hops.</summary>
    public class SoloResultEventAndFollowerTests : TestWorld
    {
        /// <summary>The lowest the level bar went after the screen's first frame, in the last ShowSolo.</summary>
        private float lowestLevelBar;

        /// <summary>No code path of the game loads ResultSolo: it is loaded over the round as the result screens are.</summary>
        private ResultSoloController ShowSolo(GameObject leftover)
        {
            SceneManager.LoadScene("ResultSolo", LoadSceneMode.Additive);
            RunUntil(() => Live<ResultSoloController>() != null, 5f);
            ResultSoloController solo = Live<ResultSoloController>();
            solo.InitializeUserInterface(42, 0.5f, 7, 9, new[] { 10, 20, 40 });
            solo.ShowUserInterface(new List<GameObject> { leftover });
            Engine.Step();
            lowestLevelBar = 1f;
            for (int frame = 0; frame < 6f / Engine.frameStep; frame++)
            {
                Engine.Step();
                lowestLevelBar = Mathf.Min(lowestLevelBar, solo.userInterface.playerLevel.sliderProgress.value);
            }
            return solo;
        }

        [Fact]
        public void SoloResultCreditsRewardsAndLeaves()
        {
            StartRound(60f);
            SecurePrefs.SetLong("user_exp", 100);
            long coins = UserData.Coins;
            long xp = UserData.Experience;
            RemoteVars.Add("result_reward_type", "reward_type", 1);
            RemoteVars.Add("result_change_scene_type", "scene_type", 1);
            GameObject leftover = new GameObject("Leftover");
            ResultSoloController.UserInterface ui = ShowSolo(leftover).userInterface;
            Assert.Equal("42", ui.progress.textValue.text);
            Assert.Equal("+9", ui.rewardCoins.textAmount.text);
            Assert.Equal("+7", ui.rewardExperience.textAmount.text);
            Assert.Equal(coins + 9, UserData.Coins);
            Assert.Equal(xp + 7, UserData.Experience);
            // The level bar starts from the XP before the round's gain (100 of 200) and only grows.
            Assert.Equal(0.5f, lowestLevelBar);
            // Remote 1 and 1: double reward and play again, not free spin and continue.
            Assert.Equal(new[] { 1f, 0f, 1f, 0f }, new[] { ui.buttonDoubleReward, ui.buttonFreeSpin, ui.buttonPlayAgain, ui.buttonContinue }.Select(b => b.localScale.x));
            Call<ResultSoloController>("DoubleReward");
            Assert.Equal(coins + 18, UserData.Coins);
            Assert.Equal(xp + 14, UserData.Experience);
            Call<ResultSoloController>("PlayAgain");
            RunUntil(() => !IsLoaded("ResultSolo") && Live<GameController>() != null && Live<GameController>().GameStarted, 10f);
            Assert.True(leftover == null);
            Assert.False(IsLoaded("Menu"));

            RemoteVars.Add("result_reward_type", "reward_type", 0);
            RemoteVars.Add("result_change_scene_type", "scene_type", 0);
            // The new level structure: level 1 needs 300, and the bar starts from 250 of them.
            UserData.usingNewLevelUpData = true;
            SecurePrefs.SetInt("user_level", 1);
            SecurePrefs.SetLong("user_exp", 250);
            ui = ShowSolo(new GameObject("Leftover")).userInterface;
            Assert.Equal(250f / 300f, lowestLevelBar, 3);
            Assert.Equal(new[] { 0f, 1f, 0f, 1f }, new[] { ui.buttonDoubleReward, ui.buttonFreeSpin, ui.buttonPlayAgain, ui.buttonContinue }.Select(b => b.localScale.x));
            Call<ResultSoloController>("FreeSpin");
            RunUntil(() => IsLoaded("Gacha"), 10f);
            Assert.False(IsLoaded("Game") || IsLoaded("ResultSolo") || IsLoaded("Level1"));
            Assert.False(SecurePrefs.GetBool("user_first_gacha"));
        }

        [Fact]
        public void WinterEventSpawnsSnowmenAndCountsMissions()
        {
            Assert.True(HolidayEventController.Instance.IsActive);
            StartRound(5f);
            EventSnowmanController snowman = Live<EventSnowmanController>();
            List<GameObject> snowmen = Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).Where(g => g.name == "Snowman(Clone)").ToList();
            Assert.Equal(10, snowmen.Count);
            // Each from its own spawner, inside its radius, at half scale.
            List<int> spawners = snowmen.Select(s => snowman.snowmanSpawnpoint.FindIndex(p => (p.center - s.transform.position).magnitude <= p.radius + 0.01f)).ToList();
            Assert.DoesNotContain(-1, spawners);
            Assert.Equal(10, spawners.Distinct().Count());
            Assert.All(snowmen, s => Assert.Equal(Vector3.one * 0.5f, s.transform.localScale));

            RunUntil(() => Live<ClassicFlowController>().panelRevive.localScale.x > 0.99f, 20f);
            Call<ClassicFlowController>("OnReviveNoThanksClicked");
            RunUntil(() => SecurePrefs.GetInt("classic_play") == 1, 10f);
            Assert.Equal(1, SecurePrefs.GetInt("holiday_play"));
            Assert.Equal(1, SecurePrefs.GetInt("holiday_skins"));
            Assert.Equal(1, SecurePrefs.GetInt("holiday_circles"));
            Assert.Equal(1, SecurePrefs.GetInt("holiday_win") + SecurePrefs.GetInt("holiday_lose"));
            Assert.Equal(Live<GameController>().CurrentPlayer.HighestFollowerCount, SecurePrefs.GetInt("holiday_best_followers"));

            // The round's instantiated list holds the snowmen: leaving the result clears them.
            RunUntil(() => Live<ResultClassicController>() != null, 10f);
            Run(3f);
            Call<ResultClassicController>("Continue");
            RunUntil(() => IsLoaded("Menu") && !IsLoaded("Game"), 10f);
            Assert.All(snowmen, s => Assert.True(s == null));
        }

        [Fact]
        public void FollowersSwitchLayerWithTheViewAndHopWhenSeen()
        {
            StartRound(60f);
            Run(0.2f);
            Camera camera = Camera.main;
            System.Func<FollowerController, bool> seen = f =>
            {
                Vector3 v = camera.WorldToViewportPoint(f.transform.position);
                return v.z > 0.3f && v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f;
            };
            FollowerController[] all = Object.FindObjectsOfType<FollowerController>();
            Assert.All(all.Where(f => !seen(f)), f => Assert.Equal(Scenes.LayerOutsideScreen, f.transform.root.gameObject.layer));
            Assert.All(all.Where(f => !seen(f)), f => Assert.False(f.idleComponent.systemEnabled));

            // An unseen follower moved into the view of a seen one turns Movable and its hop starts.
            FollowerController off = all.First(f => !seen(f));
            Vector3 away = off.transform.root.position;
            off.transform.root.position = all.First(seen).transform.root.position;
            Engine.Step();
            Assert.Equal(Scenes.LayerMovable, off.transform.root.gameObject.layer);
            Assert.True(off.idleComponent.systemEnabled);

            // Its first wait is at most maxAnimationTimer; then the visual (child 0) hops up.
            float top = 0f;
            RunUntil(() => (top = Mathf.Max(top, off.transform.localPosition.y)) > 0.05f, off.idleComponent.maxAnimationTimer + 0.5f);
            Assert.NotNull(off.idleComponent.tween);

            // Moved out again: back on OutsideScreen with the hop off.
            off.transform.root.position = away;
            Engine.Step();
            Assert.Equal(Scenes.LayerOutsideScreen, off.transform.root.gameObject.layer);
            Assert.False(off.idleComponent.systemEnabled);
        }
    }
}
