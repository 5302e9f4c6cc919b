using UnityEngine;

namespace MobileGame.UI
{
    /// <summary>
    /// A "remove ads" button: its tap buys ad removal, and it is hidden once the player has removed
    /// ads.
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

        /// <summary>
        /// The button's onClick. A refused purchase leaves the button, and MobileController shows
        /// its failure dialog.
        /// </summary>
        public void OnClick()
        {
            MobileController.Instance.PurchaseRemoveAds(result => UpdateUI());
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
