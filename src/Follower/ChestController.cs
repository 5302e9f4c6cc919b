using System;
using System.Collections;
using DG.Tweening;
using Five;
using MobileGame;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Follower
{
    /// <summary>
    /// Chest scene (loaded additively at the end of some rounds): InitializeAndShow pops the chest
    /// up; OpenChest (the chest's button) grants its coins and shows them, and after showDuration
    /// the panel closes, the scene unloads and the callback opens the result screen.
    /// </summary>
    public class ChestController : SceneSingleton<ChestController>
    {
        public RectTransform panelChest;
        public CanvasGroup canvasGroupChest;
        public TextMeshProUGUI textReward;
        public int rewardCoins = 20;
        public float showDuration = 1.5f;

        private Action onClosed;
        private bool opened;

        public void InitializeAndShow(Action callback)
        {
            onClosed = callback;
            opened = false;
            textReward.text = string.Empty;
            panelChest.localScale = Vector3.zero;
            canvasGroupChest.alpha = 0;
            panelChest.DOScale(1, 0.3f).SetEase(Ease.OutBack);
            canvasGroupChest.DOFade(1, 0.2f);
        }

        public void OpenChest()
        {
            if (opened)
            {
                return;
            }
            opened = true;

            UserData.AddCoins(rewardCoins);
            MobileController.Instance.SaveProgress();
            textReward.text = "+" + rewardCoins.Format();
            StartCoroutine(CloseCoroutine());
        }

        private IEnumerator CloseCoroutine()
        {
            yield return new WaitForSeconds(showDuration);
            panelChest.DOScale(0, 0.3f).SetEase(Ease.InBack);
            yield return canvasGroupChest.DOFade(0, 0.3f).WaitForCompletion();

            Action callback = onClosed;
            SceneManager.UnloadSceneAsync("Chest");
            callback();
        }
    }
}
