using UnityEngine;

namespace Follower
{
    /// <summary>
    /// Shows a face on a preview player: the face picture is loaded from Resources by the face's
    /// index.
    /// </summary>
    public class PlayerFaceUpdater : MonoBehaviour
    {
        public string faceId;

        public Sprite face;

        /// <summary>
        /// An empty or unknown id falls back to the starting face.
        /// </summary>
        public void UpdateFace(string faceId)
        {
            FaceItems item = Cosmetics.GetFace(faceId);
            this.faceId = item.id;
            face = Resources.Load<Sprite>("Faces/face_" + item.index);
        }
    }
}
