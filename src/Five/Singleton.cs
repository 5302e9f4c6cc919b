using UnityEngine;

namespace Five
{
    /// <summary>
    /// A manager that lives for the whole run: the first copy to wake becomes the instance and
    /// survives scene changes, a later copy destroys itself. Nothing creates one on demand.
    /// </summary>
    public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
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
            if (instance != null && instance != this)
            {
                Destroy(gameObject);
                return;
            }

            instance = this as T;
            DontDestroyOnLoad(transform.root.gameObject);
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
