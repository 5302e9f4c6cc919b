// Stand-in for the Unity engine (UnityEngine.Camera): a perspective camera's projections and the visibility messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private static readonly Dictionary<Type, bool> watchesVisibility = new Dictionary<Type, bool>();

        [SerializeField] private float m_FieldOfView = 60f;
        [SerializeField] private float m_NearClipPlane = 0.3f;
        [SerializeField] private float m_FarClipPlane = 1000f;

        // The first live, enabled camera.
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.objects)
                {
                    if (go.IsLive())
                    {
                        foreach (Component c in go.components)
                        {
                            // Any enabled camera on a live object counts here, with no tag check,
                            // whereas Unity's Camera.main returns only an enabled camera tagged
                            // MainCamera.
                            if (c is Camera camera && camera.enabledValue)
                            {
                                return camera;
                            }
                        }
                    }
                }
                return null;
            }
        }

        private float aspect
        {
            get { return (float)Screen.width / Screen.height; }
        }

        // x and y in 0..1 across the view, z the distance in front of the camera (negative behind it).
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = local.z * (float)Math.Tan(m_FieldOfView * Mathf.Deg2Rad / 2f);
            float halfWidth = halfHeight * aspect;
            return new Vector3(0.5f + 0.5f * local.x / halfWidth, 0.5f + 0.5f * local.y / halfHeight, local.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            return new Vector3(position.x * Screen.width, position.y * Screen.height, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return ViewportToScreenPoint(WorldToViewportPoint(position));
        }

        private bool Sees(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return v.z >= m_NearClipPlane && v.z <= m_FarClipPlane && v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f;
        }

        // After LateUpdate: objects whose behaviours listen get OnBecameVisible/OnBecameInvisible when
        // their position enters or leaves the main camera's view.
        internal static void UpdateVisibility()
        {
            Camera camera = main;
            foreach (GameObject go in Engine.objects.ToArray())
            {
                // An object is first rendered once its behaviours have started.
                if (!WatchesVisibility(go) || !go.IsLive() || go.components.Exists(c => c.enabledState && !c.started))
                {
                    continue;
                }
                // Visibility here rests on the object's position and the main camera alone; Unity
                // sends these messages when an object's Renderer bounds enter or leave the view of
                // any camera, the scene view included.
                bool visible = camera != null && camera.Sees(go.transform.position);
                if (visible != go.visible)
                {
                    go.visible = visible;
                    go.SendMessage(visible ? "OnBecameVisible" : "OnBecameInvisible", null, SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        private static bool WatchesVisibility(GameObject go)
        {
            if (go.watchesVisibility == 0)
            {
                go.watchesVisibility = AnyWatches(go) ? 1 : 2;
            }
            return go.watchesVisibility == 1;
        }

        private static bool AnyWatches(GameObject go)
        {
            foreach (Component c in go.components)
            {
                bool watches;
                if (!watchesVisibility.TryGetValue(c.GetType(), out watches))
                {
                    watches = Engine.FindMessage(c.GetType(), "OnBecameVisible", false) != null
                        || Engine.FindMessage(c.GetType(), "OnBecameInvisible", false) != null;
                    watchesVisibility[c.GetType()] = watches;
                }
                if (watches)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
