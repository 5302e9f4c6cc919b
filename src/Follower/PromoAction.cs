using UnityEngine.SceneManagement;

using Five;

namespace Follower
{
    /// <summary>
    /// A queued menu popup that opens a promo scene and is done once that scene is closed again.
    /// </summary>
    public class PromoAction : ActionQueue.Action
    {
        public PromoAction(string sceneName)
        {
            start = () =>
            {
                SceneManager.LoadScene(sceneName, LoadSceneMode.Additive);
            };

            // The queue polls from the next frame on, when the scene has been built; the action is
            // done once the scene is no longer loaded (or never was, for a scene not in the build).
            completed = () =>
            {
                return !SceneManager.GetSceneByName(sceneName).isLoaded;
            };
        }
    }
}
