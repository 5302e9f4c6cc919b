using UnityEngine.SceneManagement;

using Five;
using MobileGame;

namespace Follower
{
    /// <summary>
    /// The GDPR consent scene: the player's answer is passed to MobileController and the scene
    /// closes.
    /// Scene "GDPR": one GDPRController, with an accept button calling Accept and a decline button
    /// calling Decline.
    /// </summary>
    public class GDPRController : SceneSingleton<GDPRController>
    {
        public void Accept()
        {
            Answer(true, true);
        }

        public void Decline()
        {
            Answer(false, false);
        }

        private void Answer(bool analytics, bool ads)
        {
            MobileController.Instance.ConfirmGDPRConsent(analytics, ads);

            // The menu's consent notice is refreshed once this scene is gone.
            if (SceneSingleton<MenuController>.Instance != null)
            {
                SceneSingleton<MenuController>.Instance.UpdateGDPRUIWait();
            }

            SceneManager.UnloadSceneAsync("GDPR");
        }
    }
}
