/*
 * Level and experience panel. Enabled panels stack in a static list, and Instance returns the
 * newest. Every frame, it compares stored experience minus the pending amount against the last
 * value and redraws through UpdateUI. That method handles two experience layouts, and UpdateRank
 * picks the rank sprite and name. Show animates a gain with DOTween, filling the bar to the end
 * and restarting it on a level-up.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Five;
using DG.Tweening;

namespace Follower
{
	public class PanelExperience : PanelCurrency
	{
        private static List<PanelExperience> activePanelExperiences = new List<PanelExperience>();

		/// <summary>
		/// This field hides the inherited transform with the RectTransform, filled in OnEnable if
		/// not assigned.
		/// </summary>
		public RectTransform transform;

        public TextMeshProUGUI levelValue;
        public TextMeshProUGUI textExperience;
        public TextMeshProUGUI textRankName;
        public TextMeshProUGUI textRankNameShadow;
        public Image rank;
        public Slider sliderProgress;

        public Sprite[] rankSprites;
		
		private void OnEnable()
		{
            activePanelExperiences.Add(this);

			if (transform == null)
			{
				transform = GetComponent<RectTransform>();
			}
		}

        private void OnDisable()
        {
            activePanelExperiences.Remove(this);
        }

        public static PanelExperience Instance
        {
            get
            {
                if (activePanelExperiences.Count == 0)
                {
                    return null;
                }

                return activePanelExperiences[activePanelExperiences.Count - 1];
            }
        }

		protected override long GetCurrentValue()
        {
            return UserData.Experience;
		}

        public void Initialize(long experiencePlayer)
        {
            UpdateUI(experiencePlayer);
        }
        public void Initialize(int playerLevel, int playerProgress, int nextLevelRequirement)
        {
            this.levelValue.text = playerLevel.Format();
            // Casting before dividing avoids integer division: 30 of 120 gives 0.25.
            sliderProgress.value = (float)playerProgress/ nextLevelRequirement;
        }

        public void Show(long experiencePlayer, int experienceGain)
        {
            // Old layout: a level every 200 XP, e.g. 390 XP plus 20 goes from level 1 to level 2.
            // The new one counts XP inside the stored level, which takes ExperienceRequired.
            long required = UserData.ExperienceRequired;
            int levelBase = UserData.usingNewLevelUpData ? UserData.Level : 0;
            int levelAfterGain = levelBase + (int)((experiencePlayer + experienceGain) / required);
            int currentLevel = levelBase + (int)(experiencePlayer / required);

            // Slider trace: 390 XP plus 20 with 200 required starts at 0.95, fills to 1, then
            // restarts and ends at (190+20) % 200 / 200 = 0.05.
            long experienceProgress = experiencePlayer % required; 

            int experienceAfterGain = (int)experienceProgress + experienceGain;

            UpdateUI(experiencePlayer);

            sliderProgress.value = experienceProgress / (float)required;

            // Same level: the bar slides to the new fraction over 1 second.
            if (currentLevel == levelAfterGain)
            {
                sliderProgress.DOValue(experienceAfterGain / (float)required, 1f);
            }
            else
            {
                // A gain that crosses several levels still plays one fill, labels the final level,
                // and ends at the remainder.
                sliderProgress.DOValue(1f, .5f).OnComplete(() =>
                 {
                     UpdateRank(levelAfterGain);
                     this.levelValue.text = (levelAfterGain + 1).Format();
                     sliderProgress.DOKill();
                     sliderProgress.value = 0;
                     sliderProgress.DOValue((experienceAfterGain % required) / (float)required, .5f);
                 });

            }
        }
		
        //initialize all data required
        public void UpdateUI(long experiencePlayer)
        {
            // In the new layout, the argument is experience within the stored level. In the old
            // one, it is the total, at 200 per level: 450 gives level 2, labelled 3, with the
            // slider at 0.25 and the text "50/200".
            bool newXPStructure = UserData.usingNewLevelUpData;

            if (newXPStructure)
            {
                int playerLevel = UserData.Level;
                long playerRequirement =  UserData.ExperienceRequired;

                UpdateRank(playerLevel);
                this.levelValue.text = (playerLevel + 1).Format();
                sliderProgress.value = (float)experiencePlayer / playerRequirement;
                this.textExperience.text = experiencePlayer + "/" + playerRequirement;
            }
            else
            {
                int playerLevel = (int)(experiencePlayer / 200);

                UpdateRank(playerLevel);
                this.levelValue.text = (playerLevel + 1).Format();
                sliderProgress.value = experiencePlayer % 200 / 200f;
                this.textExperience.text = experiencePlayer % 200 + "/" + 200;
            }
        }

        public void UpdateRank(int level)
        {
            // Levels past the last sprite reuse the last one.
            Sprite rankSprite = rankSprites[0];

            if (level > rankSprites.Length - 1)
            {
                rankSprite = rankSprites[rankSprites.Length - 1];
            }
            else
            {
                rankSprite = rankSprites[level];
            }

            this.rank.sprite = rankSprite;
            this.textRankName.text = Singleton<AppController>.Instance.GetRankName(level);
            this.textRankNameShadow.text = Singleton<AppController>.Instance.GetRankName(level);
        }

		public void Update()
		{
			// The starting lastValue of -1 forces the first redraw.
			var value = GetCurrentValue() - valueToBeAdded;

			if (lastValue != value)
			{
                lastValue = value;
                UpdateUI(lastValue);
			}
		}
	}
}
