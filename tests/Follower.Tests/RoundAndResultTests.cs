/*
 * These tests play the booted game the way a player would: the menu, a classic round, the revive
 * offer, the chest, the result screen and the prize wheel. Each test starts a round with
 * StartRound, advances time with Run and RunUntil, and reaches buttons by calling their handler by
 * name with Call. It then checks both the scenes that are loaded and the values left in
 * SecurePrefs and UserData. ReviveOffered and ToResult are shared steps that several tests use to
 * reach the revive panel or the result screen.
 */
using System;
using UnityEngine;
using Five;
using MobileGame.UI;
using Xunit;
using Play;

namespace Follower.Tests
{
    /// <summary>Boot, the menu, and the round with its result screens, driven as a player would.</summary>
    public class RoundAndResultTests : TestWorld
    {
        /// <summary>
        /// The revive panel counts as offered once it is scaled to full width. It reads false when
        /// no round controller is live.
        /// </summary>
        private static bool ReviveOffered()
        {
            ClassicFlowController flow = Live<ClassicFlowController>();
            return flow != null && flow.panelRevive.localScale.x > 0.99f;
        }

        [Fact]
        public void BootShowsMenuSavesNameCountsSession()
        {
            // The base constructor has already booted to the menu, and with no rounds played the
            // best score shows 0.
            Assert.True(IsLoaded("Menu"));
            Assert.Contains("CLASSIC MODE - BEST : 0", Texts());
            string name = SecurePrefs.GetString("player_name");
            Assert.StartsWith("Player", name);
            Assert.Equal(1, SecurePrefs.GetInt("session_id"));
            // A restart keeps the saved prefs, so the generated name stays the same and the
            // session counter goes from 1 to 2.
            Restart();
            Assert.Equal(name, SecurePrefs.GetString("player_name"));
            Assert.Equal(2, SecurePrefs.GetInt("session_id"));

            // A second session with 3 wins and the winter bundle on sale: its promo opens (a scene
            // not in this build), and not again within 180 s.
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            RemoteVars.Add("winter2018", "start", now - 60);
            RemoteVars.Add("winter2018", "finish", now + 60);
            SecurePrefs.SetInt("user_total_win", 3);
            Call<MenuController>("ShowPromoPopupIfAvailable");
            Run(0.5f);
            Call<MenuController>("ShowPromoPopupIfAvailable");
            Run(0.5f);
            // Each attempt to open the scene is logged, so a count of exactly one shows that the
            // second call inside the 180 s window was held back.
            Assert.Equal(1, Logged("Scene 'BundlePromoWinter2018'"));
        }

        [Fact]
        public void PlayWithEmptyNameKeepsSavedNameAndTypedNameIsUsed()
        {
            string saved = SecurePrefs.GetString("player_name");
            // An empty name field leaves the saved name in use for both the prefs and the player's
            // label.
            Scenes.TypeInto("tagValue", "");
            StartRound(5f);
            Assert.Equal(saved, SecurePrefs.GetString("player_name"));
            Assert.Equal(saved, Live<GameController>().CurrentPlayer.textName.text);

            Restart();
            Scenes.TypeInto("tagValue", "Zed");
            // A typed name is saved as soon as it is entered, before the round starts.
            Assert.Equal("Zed", SecurePrefs.GetString("player_name"));
            StartRound(5f);
            Assert.Equal("Zed", SecurePrefs.GetString("player_name"));
            Assert.Equal("Zed", Live<GameController>().CurrentPlayer.textName.text);
            Assert.False(IsLoaded("Menu"));
        }

        [Fact]
        public void ClassicRoundEndsWithRanksAndRewards()
        {
            StartRound(12f);
            // At the start of a round the HUD shows no eliminations and the player ranked first.
            Assert.True(Shows("ELIMINATIONS : 0"));
            Assert.Contains("#1", Texts());
            // Held towards the top wall for longer than the walk to it: the wall stops the human.
            Scenes.Touch(540f, 1400f);
            Run(8f);
            Scenes.Release();
            // Walking for 8 s gathered followers on the way.
            Assert.True(Live<GameController>().CurrentPlayer.FollowersCount > 0);
            // The player stopped inside the map radius instead of passing the wall.
            Assert.True(Live<GameController>().CurrentPlayer.transform.position.z < Live<LevelController>().mapRadius);
            RunUntil(ReviveOffered, 20f);
            // Turning down the revive ends the round and moves on to the reward.
            Call<ClassicFlowController>("OnReviveNoThanksClicked");
            RunUntil(() => UserData.Coins > 0, 15f);
            Run(3f);
            // classic_play counts finished rounds; this is the first.
            Assert.Equal(1, SecurePrefs.GetInt("classic_play"));
            // tk_coin holds the same total as UserData.Coins.
            Assert.Equal(SecurePrefs.GetLong("tk_coin"), UserData.Coins);
            Assert.True(UserData.Experience > 0);
            Assert.True(SecurePrefs.GetLong("user_best_classic_score") > 0);
            Assert.True(IsLoaded("ResultClassic"));
            // Coins started at 0, so the whole balance is this round's reward, and the result
            // screen shows it as "+N".
            Assert.Contains("+" + UserData.Coins, Texts());
        }

        [Fact]
        public void ReviveOfferNoCoinsThenCoins()
        {
            StartRound(6f);
            RunUntil(ReviveOffered, 20f);
            Call<ClassicFlowController>("OnReviveByCoinClicked");
            // With 0 coins the coin revive is refused with a popup.
            Assert.Equal("Not enough coins!", MNPopup.Current.message);
            Press("Ok");
            // Dismissing the popup leaves the revive offer open.
            Assert.True(ReviveOffered());
            // 25 coins here and 5 left after the revive means a coin revive costs 20.
            UserData.AddCoins(25);
            // Every spawn area occupied: the revive still happens, at the first one.
            foreach (LevelController.PlayerSpawnerPosition spawner in LevelController.Instance.playersSpawnerPosition)
            {
                // Each blocker is a sphere collider on the Player layer placed at a spawn centre,
                // so no spawn area is free.
                GameObject blocker = new GameObject("Blocker");
                blocker.layer = LayerMask.NameToLayer("Player");
                blocker.AddComponent<SphereCollider>();
                blocker.transform.position = spawner.center;
            }
            Call<ClassicFlowController>("OnReviveByCoinClicked");
            Run(1f);
            Assert.Equal(5, UserData.Coins);
            Assert.False(ReviveOffered());
            Assert.True(Live<GameController>().CurrentPlayer.gameObject.activeSelf);
            // Revived after the timer ran out, the round then ends without a second offer.
            RunUntil(() => SecurePrefs.GetInt("classic_play") == 1, 10f);
            Assert.False(ReviveOffered());
        }

        [Fact]
        public void ChestBeforeResultOnThirdRound()
        {
            // With two rounds already counted, this round is the third, and the chest is shown
            // before the result screen.
            SecurePrefs.SetInt("classic_play", 2);
            StartRound(5f);
            RunUntil(ReviveOffered, 20f);
            Call<ClassicFlowController>("OnReviveNoThanksClicked");
            RunUntil(() => Live<ChestController>() != null, 10f);
            Run(1f);
            long before = UserData.Coins;
            Call<ChestController>("OpenChest");
            Assert.True(UserData.Coins > before);
            // The chest's payout is shown as "+N", where N is the difference from the balance
            // before.
            Assert.Contains("+" + (UserData.Coins - before), Texts());
            RunUntil(() => !IsLoaded("Chest"), 10f);
            // The result screen that follows the chest then grants the experience.
            RunUntil(() => UserData.Experience > 0, 10f);
        }

        /// <summary>Plays a short round to its result screen, the tutorial switched off.</summary>
        private void ToResult()
        {
            SecurePrefs.SetBool("user_first_gacha", false);
            StartRound(5f);
            RunUntil(ReviveOffered, 20f);
            Call<ClassicFlowController>("OnReviveNoThanksClicked");
            RunUntil(() => UserData.Coins > 0, 15f);
            Run(3f);
        }

        [Fact]
        public void ResultDoubleRewardPaysTwice()
        {
            ToResult();
            long coins = UserData.Coins;
            long xp = UserData.Experience;
            Call<ResultClassicController>("DoubleReward");
            Run(2f);
            // Coins and experience started at 0, so the balance is the round's reward alone, and
            // doubling the reward doubles the balance.
            Assert.Equal(coins * 2, UserData.Coins);
            Assert.Equal(xp * 2, UserData.Experience);
        }

        [Fact]
        public void ResultFreeSpinOpensPrizeWheelInMenu()
        {
            ToResult();
            Call<ResultClassicController>("FreeSpin");
            // The free spin unloads the round and its result screen and opens the wheel over the
            // menu.
            RunUntil(() => IsLoaded("Gacha"), 10f);
            Assert.True(IsLoaded("Menu"));
            Assert.False(IsLoaded("Game"));
            Assert.False(IsLoaded("ResultClassic"));
        }

        [Fact]
        public void ResultContinueReturnsToMenuAndPlayAgainRestarts()
        {
            ToResult();
            Call<ResultClassicController>("Continue");
            RunUntil(() => Shows("CLASSIC MODE"), 10f);
            Assert.False(IsLoaded("Game"));
            // On failure the message lists every text on screen.
            Assert.True(Shows("CLASSIC MODE - BEST : " + SecurePrefs.GetLong("user_best_classic_score")), string.Join(" | ", Texts()));

            ToResult();
            Call<ResultClassicController>("PlayAgain");
            // PlayAgain starts a new round straight away without stopping at the menu.
            RunUntil(() => Live<GameController>() != null && Live<GameController>().GameStarted && !IsLoaded("Menu"), 15f);
            Assert.True(IsLoaded("Game"));
        }

        [Fact]
        public void PrizeWheelPaysItsSegment()
        {
            // The engine is paused and the statics are reset before a fresh boot, so that
            // loadGacha is set before the menu reads it.
            Scenes.Pause();
            ResetStatics();
            Scenes.Boot(saveFolder);
            MenuController.loadGacha = true;
            RunUntil(() => Live<GachaController>() != null, 10f);
            // These are the coins paid by segments 0 to 5.
            int[] prizes = { 30, 5, 40, 20, 50, 5 };
            for (int round = 0; round < 2; round++)
            {
                long before = UserData.Coins;
                Run(0.2f);
                Call<GachaController>("Spin");
                RunUntil(() => Live<GachaController>().buttonSpinAgain.gameObject.activeSelf, 15f);
                // The segment under the pointer: the angle the wheel rests at (it turns clockwise).
                float rest = (360f - Live<GachaController>().wheel.eulerAngles.z) % 360f;
                // For example, z = 100 gives rest = (360 − 100) % 360 = 260, floor(260 / 60) = 4,
                // and segment 5 − 4 = 1, which pays 5. Because rest lies in [0, 360), the segment
                // always falls between 0 and 5.
                int segment = 5 - Mathf.FloorToInt(rest / 60f);
                Assert.Equal(prizes[segment], UserData.Coins - before);
                // Only the first spin is followed by a second; after the second spin the test
                // waits for the skip button.
                if (round == 0)
                {
                    Call<GachaController>("SpinAgain");
                    Run(0.5f);
                }
            }
            RunUntil(() => Live<GachaController>().buttonSkip.gameObject.activeSelf, 5f);
            Call<GachaController>("Skip");
            Run(0.5f);
            Assert.False(IsLoaded("Gacha"));
        }

        [Fact]
        public void MapCornersUnlockSecondMap()
        {
            StartRound(60f);
            Player player = Live<GameController>().CurrentPlayer;
            foreach (MapCorner corner in Live<MapCornerManager>().mapCorners)
            {
                // Each corner is reached by moving the player there, and 0.2 s gives the physics
                // time to register the contact.
                player.transform.position = corner.transform.position;
                Run(0.2f);
            }
            Run(0.5f);
            // Touching every corner unlocks map_2.
            Assert.True(SecurePrefs.GetBool("user_map_map_2"));
        }
    }
}
