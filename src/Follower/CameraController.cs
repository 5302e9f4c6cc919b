using Five;
using UnityEngine;

namespace Follower
{
    /// <summary>
    /// Game scene: sits on the gameplay Camera (the main one) and follows the human from above. The
    /// offset grows with the human's scale, so a bigger crowd stays in view.
    /// </summary>
    public class CameraController : SceneSingleton<CameraController>
    {
        public Vector3 offset = new Vector3(0, 20, -12);

        private Camera mainCamera;

        public Camera MainCamera => mainCamera;

        protected override void Awake()
        {
            base.Awake();
            mainCamera = GetComponent<Camera>();
            transform.rotation = Quaternion.LookRotation(-offset, Vector3.up);
        }

        private void LateUpdate()
        {
            if (GameController.Instance == null || GameController.Instance.CurrentPlayer == null)
            {
                return;
            }

            Transform target = GameController.Instance.CurrentPlayer.transform;
            transform.position = target.position + offset * target.localScale.x;
        }
    }
}
