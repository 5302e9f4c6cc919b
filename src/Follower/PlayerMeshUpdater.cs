using UnityEngine;

namespace Follower
{
    /// <summary>
    /// Shows a skin on a preview player: the mesh is a placeholder child object named after the
    /// skin, replaced when the skin changes.
    /// </summary>
    public class PlayerMeshUpdater : MonoBehaviour
    {
        public string meshId;

        private GameObject mesh;

        /// <summary>
        /// An empty or unknown id falls back to the starting skin.
        /// </summary>
        public void UpdateMesh(string cosmeticId)
        {
            CosmeticsItem item = Cosmetics.GetCosmetic(cosmeticId);
            if (mesh != null && meshId == item.id)
            {
                return;
            }

            if (mesh != null)
            {
                Destroy(mesh);
            }

            meshId = item.id;
            mesh = new GameObject("Mesh " + item.id);
            mesh.transform.SetParent(transform);
            mesh.transform.localPosition = Vector3.zero;
            mesh.transform.localScale = Vector3.one;
        }
    }
}
