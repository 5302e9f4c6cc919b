// Stand-in for the Unity engine (UnityEngine): Component, Behaviour, MonoBehaviour and ScriptableObject.
using System.Collections;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public class Component : Object
    {
        internal GameObject gameObjectValue;
        internal bool awoken;
        internal bool started;
        internal bool enabledState;

        public GameObject gameObject
        {
            get { return gameObjectValue; }
        }

        public Transform transform
        {
            get { return gameObjectValue.transform; }
        }

        public override string name
        {
            get { return gameObjectValue.name; }
            set { gameObjectValue.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObjectValue.GetComponent<T>();
        }

        public Component GetComponent(System.Type type)
        {
            return gameObjectValue.GetComponent(type);
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return gameObjectValue.GetComponentInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return gameObjectValue.GetComponentInParent<T>();
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledValue = true;

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue != value)
                {
                    enabledValue = value;
                    Engine.SyncComponent(this);
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return enabledValue && gameObjectValue.IsLive(); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObjectValue.IsLive())
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutine.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.owner == this)
            {
                routine.Stop();
            }
        }

    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            T instance = (T)System.Activator.CreateInstance(typeof(T), true);
            Loaded(instance);
            return instance;
        }

        public static ScriptableObject CreateInstance(System.Type type)
        {
            ScriptableObject instance = (ScriptableObject)System.Activator.CreateInstance(type, true);
            Loaded(instance);
            return instance;
        }

        // What Unity does when an asset is loaded or created: Awake, then OnEnable.
        internal static void Loaded(ScriptableObject asset)
        {
            Engine.Send(asset, "Awake");
            Engine.Send(asset, "OnEnable");
        }
    }
}
