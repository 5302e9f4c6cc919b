using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Follower
{
    /// <summary>
    /// The edge arrow of an off-screen bot (navigationPrefab of ClassicFlowController): its name and
    /// its circle colour. ClassicFlowController places, turns and shows it.
    /// </summary>
    public class NavigationUI : MonoBehaviour
    {
        public TextMeshProUGUI textName;
        public Image arrow;

        public void Init(string playerName, Color color)
        {
            textName.text = playerName;
            arrow.color = color;
        }
    }
}
