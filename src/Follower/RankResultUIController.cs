using System.Collections.Generic;
using UnityEngine;

using Five;

namespace Follower
{
    /// <summary>
    /// Builds the standings list of the result screen's second layout, one row per player.
    /// </summary>
    public class RankResultUIController : MonoBehaviour
    {
        public RankResultUI rowPrefab;

        public RectTransform container;

        private List<RankResultUI> rows = new List<RankResultUI>();

        public List<RankResultUI> RankResultUserInterfaces
        {
            get { return rows; }
        }

        /// <summary>
        /// The players come in finishing order. Each row is left at zero scale with its original
        /// scale recorded, so the result screen can grow it in.
        /// </summary>
        public void Initialize(List<Player> players)
        {
            for (int i = 0; i < rows.Count; i++)
            {
                Destroy(rows[i].gameObject);
            }
            rows.Clear();

            for (int i = 0; i < players.Count; i++)
            {
                RankResultUI row = Instantiate(rowPrefab, container);
                row.Set(i + 1, players[i]);
                row.originalScaleGameObject = Utility.SetToZeroScale(row.itself);
                rows.Add(row);
            }
        }
    }
}
