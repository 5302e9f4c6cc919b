/*
 * Fills one bundle card from a ShopBundle: name, sprite, optional coin label and the store price.
 * For limited bundles it rewrites a countdown every frame. Initialize must run first; until then
 * shopBundle is null and Update returns at once.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using Five;

namespace Follower
{
    public class ShopBundleUI : MonoBehaviour
    {
        private string shopBundleId;
        public ShopBundle shopBundle;

        public RectTransform itself;

        public TextMeshProUGUI textBundleName;
        public RectTransform bundleInformationContainer;

        public Image imageBundle;
        public TextMeshProUGUI textCoin;
        public TextMeshProUGUI textStatus;

        public TextMeshProUGUI textPricePrevious;
        public TextMeshProUGUI textPriceCurrent;

        public GameObject particle;

        float priceCurrent;

        ShopItem[] shopItems;

        public void Initialize(ShopBundle bundle)
        {
            shopBundleId = bundle.id;
            shopBundle = bundle;

            // A coin value of 0, as on the limited bundle, hides the coin label instead of showing
            // 0.
            if (shopBundle.coinValue > 0)
            {
                textCoin.text = bundle.coinValue.Format();

                // The offset is added to the label's current position, so calling Initialize twice
                // on one card shifts the label twice.
                textCoin.rectTransform.localPosition += bundle.textCoinOffset;
            }
            else
            {
                textCoin.gameObject.SetActive(false);
            }

            // For limited bundles this placeholder lasts only until the next Update writes the
            // real countdown. Ordinary bundles keep the "SAVE 40%" label.
            textStatus.text = Shop.IsBundleLimited(shopBundle)
                 ? "0d 0m 0s"
                 : "SAVE 40%";

            textBundleName.text = bundle.name;
            imageBundle.sprite = bundle.sprite;

            textPriceCurrent.text = IAPManager.Instance.GetProductCompletePrice(AppController.IapId(bundle.id));

        }

        private void Update()
        {
            if (shopBundle == null)
            {
                return;
            }

            if (Shop.IsBundleLimited(shopBundle))
            {
                TimeSpan duration = ((ShopBundleLimited)shopBundle).GetLimitedDuration();

                StringBuilder timeText = new StringBuilder();

                // Whole seconds left, clamped to 0 after the promo ends so the label reads 0H 0M
                // 0S instead of negative values.
                long secondsLeft = Convert.ToInt64(Mathf.Max(0f, duration.Ticks / System.TimeSpan.TicksPerSecond));

                // Example: 90061 seconds gives 1 day, 25 % 24 = 1 hour, 61 / 60 = 1 minute and 1
                // second, shown as 1D 1H 1M 1S. With 3725 seconds there is no day, so the label
                // reads 1H 2M 5S.
                long durationDays = secondsLeft / 60 / 60 / 24;
                long durationHours = secondsLeft / 60 / 60 % 24;
                long durationMinutes = (secondsLeft % 3600) / 60;
                long durationSeconds = secondsLeft % 60;

                // With one day or more left, the display shows days too.
                if (durationDays > 0)
                {
                    timeText.Append(durationDays);
                    timeText.Append("D ");
                    timeText.Append(durationHours);
                    timeText.Append("H ");
                    timeText.Append(durationMinutes);
                    timeText.Append("M ");
                    timeText.Append(durationSeconds);
                    timeText.Append("S");
                }
                else
                {
                    timeText.Append(durationHours);
                    timeText.Append("H ");
                    timeText.Append(durationMinutes);
                    timeText.Append("M ");
                    timeText.Append(durationSeconds);
                    timeText.Append("S");
                }

                textStatus.text = timeText.ToString();
            }
        }
    }
}
