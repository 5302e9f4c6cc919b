using UnityEngine;

namespace Five
{
    /// <summary>
    /// A controller that belongs to its scene: the instance is set when the object wakes and
    /// cleared when it is destroyed with the scene. Nothing creates one on demand.
    /// </summary>
    public abstract class SceneSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        /// <summary>
        /// Null until the object's Awake and again once it is destroyed.
        /// </summary>
        public static T Instance
        {
            get { return instance; }
        }

        protected virtual void Awake()
        {
            instance = this as T;
        }

        protected virtual void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }
    }
}
