// Stand-in for the Unity engine (UnityEngine): the host's handle on the headless player loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public static float frameStep = 1f / 30f;

        internal static System.Action physicsStep;
        internal static System.Action systemsUpdate;
        internal static System.Action tweenTick;
        internal static System.Action onReset;            // parts that keep their own state clear it here

        // Every GameObject not yet destroyed, prefab assets included, in creation order.
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static SceneData buildingScene;
        internal static bool creatingPrefab;
        private static readonly List<GameObject> builtObjects = new List<GameObject>();
        private static readonly List<Object> pendingDestroy = new List<Object>();
        private static readonly Dictionary<(Type, string, bool), MethodInfo> messageCache = new Dictionary<(Type, string, bool), MethodInfo>();

        public static void Reset()
        {
            // The player quits: every object is destroyed and its behaviours get OnDisable and OnDestroy.
            foreach (GameObject go in objects.ToArray())
            {
                // No OnApplicationQuit is sent before this teardown, whereas Unity sends it to
                // every behaviour before the player quits.
                if (!go.destroyed && (object)go.transform.parent == null)
                {
                    DestroyTree(go);
                }
            }
            objects.Clear();
            builtObjects.Clear();
            pendingDestroy.Clear();
            buildingScene = null;
            Coroutine.Clear();
            SceneManager.ResetScenes();
            Time.ResetTime();
            PlayerPrefs.DeleteAll();
            LayerMask.ResetLayers();
            Input.ResetInput();
            GUI.pendingClick = null;
            onReset?.Invoke();
        }

        public static void DeclareLayer(int index, string name)
        {
            LayerMask.names[index] = name;
        }

        public static void RegisterScene(string name, System.Action build)
        {
            SceneManager.registry[name] = build;
        }

        public static GameObject NewPrefab(string name)
        {
            creatingPrefab = true;
            GameObject prefab = new GameObject(name);
            creatingPrefab = false;
            prefab.assetRoot = true;
            return prefab;
        }

        public static T LoadAsset<T>(System.Action<T> fill) where T : ScriptableObject
        {
            T asset = (T)Activator.CreateInstance(typeof(T), true);
            fill(asset);
            ScriptableObject.Loaded(asset);
            return asset;
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / frameStep - 1e-4);
            for (int i = 0; i < frames; i++)
            {
                Step();
            }
        }

        public static void ClickGUI(float x, float y)
        {
            GUI.pendingClick = new Vector2(x, y);
        }

        // OnApplicationPause(paused) to every live behaviour, as when the app goes to or leaves the background.
        public static void ApplicationPause(bool paused)
        {
            foreach (Component c in LiveComponents())
            {
                MethodInfo method = FindMessage(c.GetType(), "OnApplicationPause", true);
                if (method != null && c.enabledState)
                {
                    Invoke(c, method, new object[] { paused });
                }
            }
        }

        public static void Step()
        {
            Time.Advance(frameStep);
            Input.BeginFrame();
            SceneManager.LoadPending();
            foreach (Component c in LiveComponents())
            {
                if (c.enabledState && !c.started)
                {
                    c.started = true;
                    IEnumerator routine = Send(c, "Start") as IEnumerator;
                    if (routine != null && c is MonoBehaviour mb)
                    {
                        mb.StartCoroutine(routine);
                    }
                }
            }
            Broadcast("Update");
            Hook(systemsUpdate);
            Coroutine.RunAll();
            Hook(tweenTick);
            // Physics steps once per frame here, after Update and the coroutines, with no
            // FixedUpdate message; Unity steps it at a fixed rate, zero or more times per frame,
            // before Update, sending FixedUpdate each time.
            Hook(physicsStep);
            Broadcast("LateUpdate");
            Camera.UpdateVisibility();
            // OnGUI is sent once per frame here; Unity sends it at least twice per frame, for the
            // layout and repaint events, and again for each input event.
            Broadcast("OnGUI");
            GUI.pendingClick = null;
            DestroyPending();
        }

        private static void Hook(System.Action hook)
        {
            if (hook == null)
            {
                return;
            }
            try
            {
                hook();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private static void Broadcast(string message)
        {
            foreach (Component c in LiveComponents())
            {
                if (c.enabledState && c.started)
                {
                    Send(c, message);
                }
            }
        }

        // A snapshot of the enabled behaviours of the live objects, in creation order. enabledState is
        // kept true exactly while a behaviour is enabled on a live object, so it is checked again at
        // each call: an earlier call may have changed it.
        internal static List<Component> LiveComponents()
        {
            List<Component> list = new List<Component>();
            foreach (GameObject go in objects)
            {
                foreach (Component c in go.components)
                {
                    if (c.enabledState)
                    {
                        list.Add(c);
                    }
                }
            }
            return list;
        }

        internal static void AddObject(GameObject go)
        {
            objects.Add(go);
            if (buildingScene != null)
            {
                builtObjects.Add(go);
            }
        }

        // Runs a scene builder with messages held back, then wakes the scene's objects in creation order.
        internal static void Build(SceneData scene, System.Action build)
        {
            buildingScene = scene;
            try
            {
                build();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            buildingScene = null;
            List<GameObject> built = new List<GameObject>(builtObjects);
            builtObjects.Clear();
            foreach (GameObject go in built)
            {
                go.dormant = false;
            }
            foreach (GameObject go in built)
            {
                if (!go.destroyed)
                {
                    Sync(go);
                }
            }
        }

        // Brings the messages of an object and its children in line with its state: Awake, OnEnable, OnDisable.
        internal static void Sync(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                SyncComponent(c);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                Sync(child.gameObjectValue);
            }
        }

        internal static void SyncComponent(Component c)
        {
            GameObject go = c.gameObjectValue;
            if (c.destroyed || !go.components.Contains(c))
            {
                return;
            }
            if (!go.IsLive())
            {
                Disable(c);
                if (c is MonoBehaviour mb)
                {
                    Coroutine.StopAll(mb);
                }
                return;
            }
            if (!c.awoken)
            {
                c.awoken = true;
                Send(c, "Awake");
            }
            bool enable = c is Behaviour b && b.enabledValue && go.IsLive() && !c.destroyed;
            if (enable && !c.enabledState)
            {
                c.enabledState = true;
                Send(c, "OnEnable");
            }
            else if (!enable)
            {
                Disable(c);
            }
        }

        private static void Disable(Component c)
        {
            if (c.enabledState)
            {
                c.enabledState = false;
                Send(c, "OnDisable");
            }
        }

        internal static void QueueDestroy(Object obj)
        {
            if (obj != null)
            {
                pendingDestroy.Add(obj);
            }
        }

        private static void DestroyPending()
        {
            while (pendingDestroy.Count > 0)
            {
                Object[] batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object obj in batch)
                {
                    DestroyNow(obj);
                }
            }
            objects.RemoveAll(go => go.destroyed);
            SceneManager.FinishUnloads();
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                Transform parent = go.transform.parent;
                if ((object)parent != null)
                {
                    parent.children.Remove(go.transform);
                }
                DestroyTree(go);
            }
            else if (obj is Transform t)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject '" + t.name + "' instead.");
            }
            else if (obj is Component c)
            {
                Disable(c);
                if (c.awoken)
                {
                    Send(c, "OnDestroy");
                }
                c.gameObjectValue.components.Remove(c);
                c.gameObjectValue.watchesVisibility = 0;
                c.destroyed = true;
                if (c is MonoBehaviour mb)
                {
                    Coroutine.StopAll(mb);
                }
            }
            else
            {
                Send(obj, "OnDisable");
                Send(obj, "OnDestroy");
                obj.destroyed = true;
            }
        }

        private static void DestroyTree(GameObject go)
        {
            Component[] components = go.components.ToArray();
            foreach (Component c in components)
            {
                Disable(c);
                if (c is MonoBehaviour mb)
                {
                    Coroutine.StopAll(mb);
                }
            }
            foreach (Component c in components)
            {
                if (c.awoken)
                {
                    Send(c, "OnDestroy");
                }
                c.destroyed = true;
            }
            go.destroyed = true;
            foreach (Transform child in go.transform.children.ToArray())
            {
                DestroyTree(child.gameObjectValue);
            }
        }

        // The message method Unity would call: the most-derived declaration, any visibility.
        internal static MethodInfo FindMessage(Type type, string name, bool hasArg)
        {
            (Type, string, bool) key = (type, name, hasArg);
            MethodInfo found;
            if (messageCache.TryGetValue(key, out found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(Object) && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition)
                    {
                        continue;
                    }
                    int count = m.GetParameters().Length;
                    if ((hasArg && count == 1) || (count == 0 && (found == null || !hasArg)))
                    {
                        found = m;
                    }
                }
            }
            messageCache[key] = found;
            return found;
        }

        internal static object Send(Object target, string name)
        {
            MethodInfo method = FindMessage(target.GetType(), name, false);
            return method != null ? Invoke(target, method, null) : null;
        }

        // Calls a message; what it throws is logged and the frame goes on, as in Unity.
        internal static object Invoke(object target, MethodInfo method, object[] args)
        {
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
            return null;
        }
    }
}
