using UnityEngine;

namespace Follower
{
    /// <summary>
    /// Draws the circle under a preview player: the circle object is scaled to the radius every
    /// frame (the screens tween the radius) and takes the colour of the chosen circle cosmetic.
    /// </summary>
    public class PlayerRadiusDrawer : MonoBehaviour
    {
        public float radius = 1.5f;

        // The flat circle graphic lying under the player.
        public Transform circle;

        public Color color = Color.white;

        public string circleId;

        /// <summary>
        /// An empty or unknown id falls back to the starting circle.
        /// </summary>
        public void UpdateColor(string circleId)
        {
            CircleItems item = Cosmetics.GetCircle(circleId);
            this.circleId = item.id;
            color = item.color;
        }

        private void LateUpdate()
        {
            float diameter = radius * 2f;
            circle.localScale = new Vector3(diameter, 1f, diameter);
        }
    }
}
