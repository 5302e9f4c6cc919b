/*
 * Gathers NPCs as they register and, through Setup, gives each a target spawn position from the
 * LevelController's follower spawner positions, then starts it. An NPC whose index falls inside
 * npcTargets gets that fixed position; the rest get a random pick whose range depends on
 * difficulty. Setup does its work once, and later calls return early.
 */
using Five;
using System.Collections.Generic;
using UnityEngine;

namespace Follower
{
    public class NPCManager : SceneSingleton<NPCManager>
    {
        private List<NPC> npcs;
        /// <summary>
        /// Indices into the unsorted spawner list, matched to npcs by list position.
        /// </summary>
        public int[] npcTargets;
        
        bool doneSetup = false;

        public void Initialize()
        {
            npcs = new List<NPC>();
        }

        public void AddNPC(NPC npc)
        {
            if (npcs == null)
            {
                Initialize();
            }
            npcs.Add(npc);
        }

        protected override void Awake()
        {
            base.Awake();
            Initialize();
        }

        public void Setup()
        {
            if (doneSetup)
            {
                return;
            }

            List<LevelController.FollowersSpawnerPosition> worldPosition = LevelController.Instance.followersSpawnerPosition;
            List<LevelController.FollowersSpawnerPosition> sortedBasedOnCurveValue = LevelController.Instance.GetFollowersSpawnerPositionSortedPercentage();


            for (var i = 0; i < npcs.Count; i++)
            {
                NPC npc = npcs[i];

                if (npc != null)
                {
                    if (npcTargets.Length <= i)
                    {
                        var length = worldPosition.Count;
                        // The default range covers the first tenth of the sorted list, for any
                        // difficulty other than Easy or Normal; e.g. length 30 gives 0–2, Normal
                        // 3–29, Easy 6–29.
                        var index = Random.Range(0, length / 10);
                        switch (npc.Difficulty)
                        {
                            case Difficulty.Easy:
                                index = Random.Range(length / 5, length);
                                break;
                            case Difficulty.Normal:
                                index = Random.Range(length / 10, length);
                                break;
                        }
                        // Random picks index the sorted list, whereas explicit targets index the
                        // unsorted one.
                        npc.TargetSpawnPosition = sortedBasedOnCurveValue[index].center;
                    }
                    else
                    {
                        npc.TargetSpawnPosition = worldPosition[npcTargets[i]].center;
                    }
                    npc.InitialStart();
                }
            }

            // Set only after the loop, so a second call never restarts NPCs already started.
            doneSetup = true;
        }

        private void Update()
        {
        }
    }
}
