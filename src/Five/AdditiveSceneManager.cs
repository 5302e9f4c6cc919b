using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;

namespace Five
{
    /// <summary>
    /// Screens loaded additively on top of each other; Back unloads the one on top.
    /// </summary>
    public class AdditiveSceneManager : Singleton<AdditiveSceneManager>
    {
        private readonly List<string> stack = new List<string>();

        public void ShowScene(string sceneName)
        {
            ShowScene(sceneName, null);
        }

        /// <summary>
        /// Loads the scene additively and calls back once it is loaded, after its objects' Awake:
        /// (true, scene), or (false, scene) when the load did not happen.
        /// </summary>
        public void ShowScene(string sceneName, Action<bool, Scene> onLoaded)
        {
            stack.Add(sceneName);
            SceneManager.LoadScene(sceneName, LoadSceneMode.Additive);
            StartCoroutine(WaitForLoad(sceneName, onLoaded));
        }

        public void Back()
        {
            if (stack.Count == 0) { return; }

            string sceneName = stack[stack.Count - 1];
            stack.RemoveAt(stack.Count - 1);
            SceneManager.UnloadSceneAsync(sceneName);
        }

        /// <summary>
        /// A scene loaded with LoadScene is in place by the next frame.
        /// </summary>
        private IEnumerator WaitForLoad(string sceneName, Action<bool, Scene> onLoaded)
        {
            yield return null;

            Scene scene = SceneManager.GetSceneByName(sceneName);
            if (scene.isLoaded == false)
            {
                stack.Remove(sceneName);
            }
            if (onLoaded != null) { onLoaded(scene.isLoaded, scene); }
        }
    }
}
