// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes built by host-registered builders.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    internal sealed class SceneData
    {
        private static int nextHandle;

        internal readonly int handle = ++nextHandle;
        internal readonly string name;
        internal bool isLoaded;
        internal AsyncOperation unloading;

        internal SceneData(string name)
        {
            this.name = name;
        }
    }

    public struct Scene
    {
        private readonly SceneData data;

        internal Scene(SceneData data)
        {
            this.data = data;
        }

        public string name
        {
            get { return data != null ? data.name : null; }
        }

        public bool isLoaded
        {
            get { return data != null && data.isLoaded; }
        }

        public bool IsValid()
        {
            return data != null;
        }

        /// <summary>
        /// An invalid scene gives an empty array here, whereas Unity throws an ArgumentException
        /// when asked for the roots of a scene that is not loaded.
        /// </summary>
        public GameObject[] GetRootGameObjects()
        {
            List<GameObject> roots = new List<GameObject>();
            foreach (GameObject go in Engine.objects)
            {
                if (!go.destroyed && go.transform.parent == null && go.ownScene == data && data != null)
                {
                    roots.Add(go);
                }
            }
            return roots.ToArray();
        }

        public static bool operator ==(Scene a, Scene b) { return a.data == b.data; }
        public static bool operator !=(Scene a, Scene b) { return a.data != b.data; }
        public override bool Equals(object other) { return other is Scene s && s.data == data; }
        public override int GetHashCode() { return data != null ? data.handle : 0; }
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> registry = new Dictionary<string, Action>();
        private static readonly List<SceneData> loaded = new List<SceneData>();
        private static readonly List<(string name, LoadSceneMode mode, AsyncOperation operation)> pending = new List<(string, LoadSceneMode, AsyncOperation)>();
        private static readonly List<SceneData> unloading = new List<SceneData>();
        private static SceneData active;
        private static SceneData dontDestroy;

        public static int sceneCount
        {
            get { return loaded.Count; }
        }

        public static Scene GetSceneAt(int index)
        {
            return new Scene(loaded[index]);
        }

        public static Scene GetActiveScene()
        {
            return new Scene(ActiveScene());
        }

        public static Scene GetSceneByName(string name)
        {
            foreach (SceneData scene in loaded)
            {
                if (scene.name == name)
                {
                    return new Scene(scene);
                }
            }
            return new Scene(null);
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Queue(sceneName, mode);
        }

        private static AsyncOperation Queue(string sceneName, LoadSceneMode mode)
        {
            if (!registry.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.\nTo add a scene to the build settings use the menu File->Build Settings...");
                return null;
            }
            AsyncOperation operation = new AsyncOperation();
            pending.Add((sceneName, mode, operation));
            return operation;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            return UnloadSceneAsync(GetSceneByName(sceneName));
        }

        // The scene leaves the loaded list now; its objects are destroyed at the end of the frame.
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            SceneData data = null;
            foreach (SceneData s in loaded)
            {
                if (scene == new Scene(s))
                {
                    data = s;
                }
            }
            if (data == null)
            {
                Debug.LogError("Scene to unload is invalid");
                return null;
            }
            // The last loaded scene may be unloaded here, leaving no active scene until one is
            // loaded or made on demand, whereas Unity refuses to unload the last loaded scene and
            // logs an error.
            loaded.Remove(data);
            data.isLoaded = false;
            data.unloading = new AsyncOperation();
            unloading.Add(data);
            foreach (GameObject root in new Scene(data).GetRootGameObjects())
            {
                Object.Destroy(root);
            }
            if (active == data)
            {
                active = loaded.Count > 0 ? loaded[0] : null;
            }
            return data.unloading;
        }

        internal static void FinishUnloads()
        {
            foreach (SceneData scene in unloading)
            {
                scene.unloading.Finish();
            }
            unloading.Clear();
        }

        // Start of a frame: the scenes asked for since the last frame are built, in order.
        internal static void LoadPending()
        {
            var requests = pending.ToArray();
            pending.Clear();
            foreach (var request in requests)
            {
                if (request.mode == LoadSceneMode.Single)
                {
                    foreach (SceneData old in loaded.ToArray())
                    {
                        foreach (GameObject root in new Scene(old).GetRootGameObjects())
                        {
                            Engine.DestroyNow(root);
                        }
                        old.isLoaded = false;
                    }
                    loaded.Clear();
                    Engine.objects.RemoveAll(go => go.destroyed);
                }
                SceneData scene = new SceneData(request.name);
                loaded.Add(scene);
                if (request.mode == LoadSceneMode.Single || active == null)
                {
                    active = scene;
                }
                Engine.Build(scene, registry[request.name]);
                scene.isLoaded = true;
                request.operation.Finish();
            }
        }

        internal static SceneData SceneForNewObject()
        {
            return Engine.creatingPrefab ? null : Engine.buildingScene ?? ActiveScene();
        }

        // Objects made outside any scene build go to the active scene; with none loaded, an untitled one.
        private static SceneData ActiveScene()
        {
            if (active == null)
            {
                active = new SceneData("Untitled");
                active.isLoaded = true;
                loaded.Add(active);
            }
            return active;
        }

        internal static SceneData DontDestroyScene()
        {
            if (dontDestroy == null)
            {
                dontDestroy = new SceneData("DontDestroyOnLoad");
                dontDestroy.isLoaded = true;
            }
            return dontDestroy;
        }

        internal static void ResetScenes()
        {
            registry.Clear();
            loaded.Clear();
            pending.Clear();
            unloading.Clear();
            active = null;
            dontDestroy = null;
        }
    }
}
