/*
 * Fills one coin-pack card from the Shop catalog by id: sprite, formatted coin amount, and the
 * price string the IAP manager reports for that product.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using Five;

namespace Follower
{
    public class ShopCoinUI : MonoBehaviour
    {
        public RectTransform itself;

        public TextMeshProUGUI textAmount;
        public TextMeshProUGUI textCost;

        public Image image;

        private string shopCoinId;
        private int amount;

        [HideInInspector] public ShopCoin shopCoin;

        public void Initialize(string shopCoinId)
        {
            this.shopCoinId = shopCoinId;

            // An unknown id silently shows the first coin pack, since Shop.GetCoin falls back to
            // it.
            shopCoin = Shop.GetCoin(shopCoinId);

            amount = shopCoin.amount;

            image.sprite = shopCoin.sprite;
            textAmount.text = amount.Format();
            textCost.text = IAPManager.Instance.GetProductCompletePrice(AppController.IapId(shopCoin.id));
        }
    }
}
