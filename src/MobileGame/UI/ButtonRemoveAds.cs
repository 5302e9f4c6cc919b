using UnityEngine;

namespace MobileGame.UI
{
    /// <summary>
    /// A "remove ads" button: hidden once the player has removed ads.
    /// </summary>
    public class ButtonRemoveAds : MonoBehaviour
    {
        /// <summary>
        /// Hides every active remove-ads button if ads are removed.
        /// </summary>
        public static void UpdateUI()
        {
            foreach (ButtonRemoveAds button in FindObjectsOfType<ButtonRemoveAds>())
            {
                button.Refresh();
            }
        }

        private void OnEnable()
        {
            Refresh();
        }

        private void Refresh()
        {
            if (MobileController.IsReady && MobileController.Instance.HasRemoveAds)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
