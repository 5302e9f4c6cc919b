using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Five;
using Xunit;

namespace Follower.Tests
{
    /// <summary>
    /// Rules of the classic round: the bots' state machine and choices, follower capture, and the
    /// end-of-round bookkeeping. Rounds start from the menu's Play with a small follower count.
    /// </summary>
    public class RoundRuleTests : TestWorld
    {
        private static readonly Vector3 Park = new Vector3(400f, 0f, 400f);

        public RoundRuleTests() : base(false)
        {
        }

        private sealed class LoggedState : FSMState
        {
            private readonly List<string> log;
            private readonly string name;

            public LoggedState(StateID id, string name, List<string> log)
            {
                stateID = id;
                this.name = name;
                this.log = log;
            }

            public override void DoBeforeEntering()
            {
                log.Add("enter " + name);
            }

            public override void DoBeforeLeaving()
            {
                log.Add("leave " + name);
            }

            public override void Act(NPC npc)
            {
            }

            public override void Reason(NPC npc)
            {
            }
        }

        [Fact]
        public void StateMachineStartsInTheFirstStateAndMovesOnlyByMappedTransitions()
        {
            List<string> log = new List<string>();
            LoggedState patrol = new LoggedState(StateID.Patrol, "patrol", log);
            LoggedState chase = new LoggedState(StateID.Chase, "chase", log);
            LoggedState otherChase = new LoggedState(StateID.Chase, "other chase", log);
            patrol.AddTransition(Transition.SawFollowerStandalone, StateID.Chase);
            chase.AddTransition(Transition.LostFollower, StateID.Patrol);
            otherChase.AddTransition(Transition.LostFollower, StateID.Patrol);

            FSMSystem fsm = new FSMSystem();
            fsm.AddState(patrol);
            fsm.AddState(chase);
            fsm.AddState(otherChase);
            Assert.Same(patrol, fsm.CurrentState);
            Assert.Equal(StateID.Patrol, fsm.CurrentStateID);
            Assert.Empty(log);

            fsm.PerformTransition(Transition.LostFollower);
            fsm.PerformTransition(Transition.NullTransition);
            Assert.Same(patrol, fsm.CurrentState);
            Assert.Empty(log);

            // The duplicate Chase is ignored: the first one added is entered.
            fsm.PerformTransition(Transition.SawFollowerStandalone);
            Assert.Same(chase, fsm.CurrentState);
            Assert.Equal(new[] { "leave patrol", "enter chase" }, log);

            fsm.PerformTransition(Transition.LostFollower);
            Assert.Equal(StateID.Patrol, fsm.CurrentStateID);
            Assert.Equal(new[] { "leave patrol", "enter chase", "leave chase", "enter patrol" }, log);

            // With Chase deleted no duplicate is left to enter: the state object stays.
            fsm.DeleteState(StateID.Chase);
            fsm.PerformTransition(Transition.SawFollowerStandalone);
            Assert.Same(patrol, fsm.CurrentState);
            Assert.Equal(4, log.Count);
        }

        // ----- rounds -----

        private GameController game;
        private ClassicFlowController flow;
        private Player human;
        private List<Player> bots;

        /// <summary>
        /// Boots, presses Play, sets the round's follower count (and the bots' target list when
        /// given; scene data) before the map spawns them, runs the warm-up, then freezes every
        /// player and parks the free followers far away.
        /// </summary>
        private void StartFrozenRound(int followers, Action<GameController> onInitialized = null)
        {
            Boot();
            StartFrozenRoundAfterBoot(followers, onInitialized);
        }

        private void StartFrozenRoundAfterBoot(int followers, Action<GameController> onInitialized, int[] npcTargets = null)
        {
            Call<MenuController>("LoadGameScene");
            RunUntil(() => GameController.Instance != null, 5f);
            game = GameController.Instance;
            flow = (ClassicFlowController)game.flow;
            flow.totalFollowersCount = followers;
            if (npcTargets != null)
            {
                NPCManager.Instance.npcTargets = npcTargets;
            }
            if (onInitialized != null)
            {
                game.OnInitialized.AddListener(() => onInitialized(game));
            }
            RunUntil(() => game.GameStarted, 15f);

            human = game.CurrentPlayer;
            bots = UnityEngine.Object.FindObjectsOfType<Player>().Where(p => p.IsBot).ToList();
            foreach (Player p in bots.Append(human))
            {
                p.DisableAllFunctionality();
            }
            int i = 0;
            foreach (FollowerComponent f in FreeFollowers())
            {
                f.transform.position = Park + Vector3.forward * 3f * i++;
            }
            Engine.Step();
        }

        private static List<FollowerComponent> FreeFollowers()
        {
            return UnityEngine.Object.FindObjectsOfType<FollowerComponent>().Where(f => f.currentLeader == null).ToList();
        }

        /// <summary>A free follower handed to the player as GameController hands the first ones.</summary>
        private static void Give(Player player, int count)
        {
            foreach (FollowerComponent f in FreeFollowers().Take(count))
            {
                f.currentLeader = player;
                player.AddFollower(f, false);
            }
        }

        private static void Take(Player player, int count)
        {
            foreach (FollowerComponent f in player.FollowersList.Take(count).ToList())
            {
                player.RemoveFollower(f, false);
            }
        }

        /// <summary>Moves the player and its followers (around it) to the point.</summary>
        private static void Place(Player player, Vector3 position)
        {
            player.transform.position = position;
            for (int i = 0; i < player.FollowersList.Count; i++)
            {
                player.FollowersList[i].transform.position = position + new Vector3(0.3f * i, 0f, 0f);
            }
        }

        [Fact]
        public void MagnetHandsFollowersToFreeOrStrictlyStrongerLeadersAndEliminatesTheEmptied()
        {
            StartFrozenRound(30);
            Player bot = bots[0];
            Player other = bots[1];
            Player third = bots[2];
            // Only the human's and `other`'s reach is live; `other` is kept still.
            human.EnableAllFunctionality();
            other.EnableAllFunctionality();
            other.GetComponent<NPC>().enabled = false;
            Give(bot, 1);
            Place(human, new Vector3(0f, 0f, 0f));
            Place(bot, new Vector3(0f, 0f, 5f));
            Place(other, new Vector3(20f, 0f, 0f));
            Place(third, new Vector3(20f, 0f, 5f));
            Run(1f);
            Assert.Equal(new[] { 1, 2, 1, 1 }, new[] { human, bot, other, third }.Select(p => p.FollowersCount));

            // A free follower joins the leader whose reach it enters.
            FollowerComponent free = FreeFollowers()[0];
            free.transform.position = new Vector3(-1f, 0f, 0f);
            Engine.Step();
            Assert.Same(human, free.currentLeader);
            Assert.Equal(2, human.FollowersCount);
            Assert.False(free.rb.isKinematic);
            Assert.False(free.col.isTrigger);
            Assert.False(free.heal.gameObject.activeSelf);

            // Equal levels (0 and 0) do not steal.
            FollowerComponent first = bot.FollowersList[0];
            FollowerComponent second = bot.FollowersList[1];
            first.transform.position = new Vector3(0f, 0f, 1.5f);
            Engine.Step();
            Engine.Step();
            Assert.Same(bot, first.currentLeader);

            // A higher level steals; the loser survives while it has followers left.
            Give(human, 8);
            Assert.Equal(1, human.CurrentLevel);
            first.transform.position = new Vector3(0f, 0f, 1.5f);
            Engine.Step();
            Assert.Same(human, first.currentLeader);
            Assert.Equal(1, bot.FollowersCount);
            Assert.True(bot.gameObject.activeSelf);
            Assert.Equal(0, human.killCount);

            // Taking the last follower eliminates the loser and counts the kill for the taker.
            second.transform.position = new Vector3(0f, 0f, 1.5f);
            Engine.Step();
            Assert.Same(human, second.currentLeader);
            Assert.False(bot.gameObject.activeSelf);
            Assert.Equal(human.PlayerName, bot.killedBy);
            Assert.Equal(1, human.killCount);

            // In Stay mode an equal level steals too.
            Assert.Equal(other.CurrentLevel, third.CurrentLevel);
            FollowerComponent stolen = third.FollowersList[0];
            GameController.gameMode = GameController.GameMode.Stay;
            try
            {
                stolen.transform.position = new Vector3(20f, 0f, 1.5f);
                Engine.Step();
            }
            finally
            {
                GameController.gameMode = GameController.GameMode.Classic;
            }
            Assert.Same(other, stolen.currentLeader);
            Assert.False(third.gameObject.activeSelf);
            Assert.Equal(1, other.killCount);
        }

        [Fact]
        public void BotConditionClassifiesItsNearbyFollower()
        {
            StartFrozenRound(40);
            Player bot = bots[0];
            Player rival = bots[1];
            NPC npc = bot.GetComponent<NPC>();
            bot.transform.position = new Vector3(0f, 0f, 0f);
            rival.transform.position = new Vector3(0f, 0f, 40f);
            Run(2.5f);
            Assert.Equal(Condition.NoTarget, npc.GetCondition());

            FollowerComponent target = FreeFollowers()[0];
            target.transform.position = bot.transform.position + Vector3.right * 2f;
            Run(2.5f);
            Assert.Same(target, npc.NearbyMagnet);
            Assert.Equal(Condition.TargetFollowerStandalone, npc.GetCondition());

            // The same follower read under other owners and crowd sizes (no frame runs between).
            target.currentLeader = rival;
            rival.AddFollower(target, false);
            Assert.Equal(Condition.TargetPlayerFollowerSame, npc.GetCondition());
            Give(rival, 10);
            Assert.Equal(Condition.TargetPlayerFollowerMore, npc.GetCondition());
            Give(bot, 20);
            Assert.Equal(Condition.TargetPlayerFollowerFewer, npc.GetCondition());
            Take(bot, bot.FollowersCount);
            Assert.Equal(Condition.PlayerFollowerNo, npc.GetCondition());

            // A follower that became the bot's own is dropped by NearbyMagnet: nothing to chase.
            Give(bot, 1);
            target.currentLeader = bot;
            Assert.Equal(Condition.NoTarget, npc.GetCondition());
            Assert.Null(npc.NearbyMagnet);

            // Fleeing with the rival, not a wall, first in the way: the path ends at the flee point.
            rival.transform.position = bot.transform.position + Vector3.right * 5f;
            Vector3 flee = bot.transform.position + Vector3.right * 10f;
            npc.state = StateID.Runaway;
            npc.EnablePathCalculation();
            npc.GetPath(flee);
            Assert.Equal(flee, npc.Path.corners.Last());
        }

        [Fact]
        public void BotDifficultyChoosesItsSpawnTargetDetectionReachAndSpeed()
        {
            // Difficulty is drawn from the win rate; a rate of 0.5 gives every difficulty a chance.
            List<(Difficulty, Vector3)> firstTargets = new List<(Difficulty, Vector3)>();
            Boot();
            SecurePrefs.SetFloat("wr_classic_play", 0.5f);
            List<Player> spawned = null;
            StartFrozenRoundAfterBoot(20, g =>
            {
                spawned = UnityEngine.Object.FindObjectsOfType<Player>().Where(p => p.IsBot).ToList();
                foreach (Player p in spawned)
                {
                    NPC npc = p.GetComponent<NPC>();
                    firstTargets.Add((npc.Difficulty, npc.Path.corners.Last()));
                }
                spawned[0].GetComponent<NPC>().Difficulty = Difficulty.Easy;
                spawned[1].GetComponent<NPC>().Difficulty = Difficulty.Normal;
                spawned[2].GetComponent<NPC>().Difficulty = Difficulty.Hard;
            }, new[] { 0, 1 });

            // Bot i goes to the follower area that entry i of the NPCManager's target list names;
            // the bots past the list pick one by difficulty: Hard the richest one, Easy never it.
            Assert.Equal(LevelController.Instance.followersSpawnerPosition[0].center, firstTargets[0].Item2);
            Assert.Equal(LevelController.Instance.followersSpawnerPosition[1].center, firstTargets[1].Item2);
            Vector3 richest = LevelController.Instance.GetFollowersSpawnerPositionSortedPercentage()[0].center;
            List<(Difficulty, Vector3)> chosen = firstTargets.Skip(2).ToList();
            Assert.Contains(chosen, c => c.Item1 == Difficulty.Hard);
            Assert.Contains(chosen, c => c.Item1 == Difficulty.Easy);
            Assert.All(chosen.Where(c => c.Item1 == Difficulty.Hard), c => Assert.Equal(richest, c.Item2));
            Assert.All(chosen.Where(c => c.Item1 == Difficulty.Easy), c => Assert.NotEqual(richest, c.Item2));

            // Reach is the bot's radius (2.5) plus 2.5 on Easy, 10 on Normal, 20 on Hard.
            Player easy = spawned[0];
            Player normal = spawned[1];
            Player hard = spawned[2];
            List<FollowerComponent> lures = FreeFollowers();
            easy.transform.position = new Vector3(-60f, 0f, 0f);
            lures[0].transform.position = easy.transform.position + Vector3.forward * 8f;
            normal.transform.position = new Vector3(0f, 0f, 0f);
            lures[1].transform.position = normal.transform.position + Vector3.forward * 8f;
            hard.transform.position = new Vector3(60f, 0f, 0f);
            lures[2].transform.position = hard.transform.position + Vector3.forward * 16f;
            Run(2.5f);
            Assert.Null(easy.GetComponent<NPC>().NearbyMagnet);
            Assert.NotNull(normal.GetComponent<NPC>().NearbyMagnet);
            Assert.NotNull(hard.GetComponent<NPC>().NearbyMagnet);

            // Speed: the level-0 speed of 6 scaled by 0.75 on Easy, 1 on Normal, 1.125 on Hard.
            Dictionary<Player, float> fastest = new Dictionary<Player, float>();
            foreach (Player p in new[] { easy, normal, hard })
            {
                p.EnableAllFunctionality();
                fastest[p] = 0f;
            }
            for (int frame = 0; frame < 30; frame++)
            {
                Dictionary<Player, Vector3> before = fastest.Keys.ToDictionary(p => p, p => p.transform.position);
                Engine.Step();
                foreach (Player p in before.Keys)
                {
                    fastest[p] = Mathf.Max(fastest[p], (p.transform.position - before[p]).magnitude / Engine.frameStep);
                }
            }
            Assert.Equal(4.5f, fastest[easy], 2);
            Assert.Equal(6f, fastest[normal], 2);
            Assert.Equal(6.75f, fastest[hard], 2);
        }

        /// <summary>
        /// A round that times out with the human holding `count` followers and `ahead` bots holding
        /// more; the revive window is closed first (scene data), so the timeout ends the round.
        /// </summary>
        private void PlayTimedOutRound(int count, int ahead)
        {
            StartFrozenRoundAfterBoot(20, null);
            flow.reviveTimer = 0f;
            Give(human, count - human.FollowersCount);
            for (int i = 0; i < ahead; i++)
            {
                Give(bots[i], count + 1 - bots[i].FollowersCount);
            }
            Engine.Step();
            flow.gameTimer = 0.001f;
            Engine.Step();
        }

        [Fact]
        public void EndGamePaysCoinsByRankWithTheBuffsQuarterAndKeepsStreaksBestScoreAndWinRate()
        {
            Boot();
            PlayTimedOutRound(5, 0);
            Assert.Equal(20L, SecurePrefs.GetLong("tk_coin"));
            Assert.Equal(1, SecurePrefs.GetInt("win_streak"));
            Assert.Equal(0, SecurePrefs.GetInt("lose_streak"));
            Assert.Equal(5L, SecurePrefs.GetLong("user_best_classic_score"));
            Assert.Equal(1, SecurePrefs.GetInt("classic_play"));
            Assert.Equal(1f, SecurePrefs.GetFloat("wr_classic_play"));
            Assert.Equal(1, SecurePrefs.GetInt("user_total_win"));

            // Second with the ten-minute buff running: 10 + 10 / 4.
            Boot();
            SecurePrefs.SetLong("user_buff_start", DateTime.UtcNow.Ticks);
            PlayTimedOutRound(2, 1);
            Assert.Equal(32L, SecurePrefs.GetLong("tk_coin"));
            Assert.Equal(0, SecurePrefs.GetInt("win_streak"));
            Assert.Equal(1, SecurePrefs.GetInt("lose_streak"));
            Assert.Equal(5L, SecurePrefs.GetLong("user_best_classic_score"));
            Assert.Equal(0.5f, SecurePrefs.GetFloat("wr_classic_play"));
            Assert.Equal(1, SecurePrefs.GetInt("user_total_win"));

            // Fourth with a buff started eleven minutes ago: no bonus, and the buff is cleared.
            Boot();
            SecurePrefs.SetLong("user_buff_start", DateTime.UtcNow.AddMinutes(-11).Ticks);
            PlayTimedOutRound(2, 3);
            Assert.Equal(35L, SecurePrefs.GetLong("tk_coin"));
            Assert.Equal(0L, SecurePrefs.GetLong("user_buff_start"));
            Assert.Equal(2, SecurePrefs.GetInt("lose_streak"));
            Assert.Equal(1f / 3f, SecurePrefs.GetFloat("wr_classic_play"));
        }
    }
}
