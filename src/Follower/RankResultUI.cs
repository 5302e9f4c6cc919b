using UnityEngine;
using UnityEngine.UI;
using TMPro;

using Five;

namespace Follower
{
    /// <summary>
    /// One row of the standings on the result screen: rank, name and follower count, on the
    /// player's rank colour.
    /// </summary>
    public class RankResultUI : MonoBehaviour
    {
        // The row's own RectTransform.
        public RectTransform itself;

        public TextMeshProUGUI textRank;
        public TextMeshProUGUI textName;
        public TextMeshProUGUI textFollowers;
        public Image background;

        // The human's row is marked.
        public GameObject highlight;

        [HideInInspector]
        public Vector3 originalScaleGameObject;

        public void Set(int rank, Player player)
        {
            textRank.text = rank.Format();
            textName.text = player.PlayerName;
            textFollowers.text = player.FollowersCount.Format();
            background.color = player.RankColor;
            highlight.SetActive(!player.IsBot);
        }
    }
}
