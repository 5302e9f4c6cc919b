/*
 * Set fills the row's texts, and Show and Hide animate it with DOTween scale tweens on its
 * transform, while the CanvasGroup alpha marks eliminated rows. Initialize, Show and Hide each
 * kill running tweens on the transform first, so a new animation never competes with an old one.
 * IsShowing records the last Show or Hide call, not whether its animation has finished.
 */
using DG.Tweening;
using Five;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Follower
{
    /// <summary>
    /// One row of the in-round standings: rank, follower count and name in the player's colour, with
    /// a highlight on the human's row. Hidden rows shrink away; a row hidden as eliminated stays,
    /// faded.
    /// </summary>
    public class RankUI : MonoBehaviour
    {
        public TextMeshProUGUI textRank;
        public TextMeshProUGUI textFollowers;
        public TextMeshProUGUI textName;
        public Image highlight;
        public CanvasGroup canvasGroup;
        public float duration = 0.2f;
        public float eliminatedAlpha = 0.4f;

        public bool IsShowing { get; set; }

        public void Initialize()
        {
            transform.DOKill();
            transform.localScale = Vector3.one;
            canvasGroup.alpha = 1;
        }

        public void Set(int rank, int followers, string playerName, bool isBot, Color color)
        {
            textRank.text = "#" + rank;
            textFollowers.text = followers.Format();
            textName.text = playerName;
            textName.color = color;
            // The highlight is shown only on a row that is not a bot.
            highlight.gameObject.SetActive(!isBot);
        }

        public void Show(bool immediate)
        {
            IsShowing = true;
            transform.DOKill();
            canvasGroup.alpha = 1;
            if (immediate)
            {
                transform.localScale = Vector3.one;
            }
            else
            {
                // Scales from wherever the row currently is, so a row hidden immediately grows
                // back from 0 with the OutBack overshoot over duration seconds.
                transform.DOScale(1, duration).SetEase(Ease.OutBack);
            }
        }

        public void Hide(bool immediate, bool eliminated)
        {
            IsShowing = false;
            transform.DOKill();
            // Eliminated takes priority over immediate: the scale is left as it is and only the
            // alpha drops, to 0.4 by default. A Show tween killed just above leaves the row at its
            // part-grown size. Show or Initialize restores alpha 1.
            if (eliminated)
            {
                canvasGroup.alpha = eliminatedAlpha;
            }
            else if (immediate)
            {
                transform.localScale = Vector3.zero;
            }
            else
            {
                transform.DOScale(0, duration).SetEase(Ease.InBack);
            }
        }
    }
}
