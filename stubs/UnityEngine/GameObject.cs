// Stand-in for the Unity engine (UnityEngine.GameObject): components, activation, lookups and messages.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool dormant;          // created by a scene builder or Instantiate still at work: no messages yet
        internal bool assetRoot;        // a prefab asset root: it and its children never get messages
        internal SceneManagement.SceneData ownScene;   // the scene of a root object
        internal bool visible;          // last state reported by OnBecameVisible/OnBecameInvisible
        internal int watchesVisibility; // 0 not known yet (components changed), 1 yes, 2 no
        private readonly RectTransform transformValue;
        private int layerValue;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            transformValue = new RectTransform();
            transformValue.gameObjectValue = this;
            components.Add(transformValue);
            dormant = Engine.buildingScene != null;
            ownScene = SceneManagement.SceneManager.SceneForNewObject();
            Engine.AddObject(this);
        }

        // Every object's transform is a RectTransform, so UI code finds one wherever it looks.
        public RectTransform transform
        {
            get { return transformValue; }
        }

        public bool activeSelf
        {
            get { return activeSelfValue; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transformValue; t != null; t = t.parent)
                {
                    if (!t.gameObjectValue.activeSelfValue)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public int layer
        {
            get { return layerValue; }
            // Any int is stored, unlike Unity, which accepts only layers 0 to 31 and logs an error
            // for others.
            set { layerValue = value; }
        }

        public SceneManagement.Scene scene
        {
            get { return new SceneManagement.Scene(transformValue.root.gameObjectValue.ownScene); }
        }

        // Active in the hierarchy of a live scene object: receives messages.
        internal bool IsLive()
        {
            if (destroyed)
            {
                return false;
            }
            Transform t = transformValue;
            while (true)
            {
                GameObject go = t.gameObjectValue;
                if (!go.activeSelfValue || go.dormant)
                {
                    return false;
                }
                if (t.parent == null)
                {
                    return !go.assetRoot;
                }
                t = t.parent;
            }
        }

        // What Find* sees: live scene objects, active in the hierarchy.
        internal bool IsLiveForQuery()
        {
            return !destroyed && activeInHierarchy && !transformValue.root.gameObjectValue.assetRoot;
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue != value)
            {
                activeSelfValue = value;
                Engine.Sync(this);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                return transformValue;
            }
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(require.m_Type0) == null)
                {
                    AddComponent(require.m_Type0);
                }
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.gameObjectValue = this;
            components.Add(c);
            watchesVisibility = 0;
            Engine.SyncComponent(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    found.Add(t);
                }
            }
            return found.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] found = GetComponentsInChildren<T>(includeInactive);
            return found.Length > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            if (includeInactive || activeInHierarchy)
            {
                Collect(transformValue, includeInactive, found);
            }
            return found.ToArray();
        }

        private static void Collect<T>(Transform t, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !t.gameObjectValue.activeSelfValue)
            {
                return;
            }
            found.AddRange(t.gameObjectValue.GetComponents<T>());
            for (int i = 0; i < t.childCount; i++)
            {
                Collect(t.GetChild(i), includeInactive, found);
            }
        }

        public T GetComponentInParent<T>()
        {
            if (!activeInHierarchy)
            {
                return default(T);
            }
            for (Transform t = transformValue; t != null; t = t.parent)
            {
                T found = t.gameObjectValue.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            if (activeInHierarchy && !destroyed)
            {
                foreach (Component c in components.ToArray())
                {
                    MethodInfo method = Engine.FindMessage(c.GetType(), methodName, value != null);
                    if (method != null)
                    {
                        received = true;
                        Engine.Invoke(c, method, method.GetParameters().Length == 1 ? new[] { value } : null);
                    }
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }
    }
}
