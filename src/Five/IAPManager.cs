/*
 * Runs purchases through the Unity IAP store controller and reports each outcome to the caller's
 * callback and to events. OnInitialized stores the controller. Until that happens, Purchase fails
 * at once, and the price and subscription queries give "" and false. Purchase keeps the callback
 * and starts the store purchase. The store later calls ProcessPurchase, which runs the custom
 * validators, or OnPurchaseFailed. Both pass the result to Finish, which hands it to the kept
 * callback once.
 */
using System;

using UnityEngine;
using UnityEngine.Purchasing;

namespace Five
{
    /// <summary>
    /// Purchases through Unity IAP. It is the store listener the IAP launcher initializes the
    /// store with; a purchase reports back once, after the receipt was validated or the store
    /// declined it.
    /// </summary>
    public class IAPManager : Singleton<IAPManager>, IStoreListener
    {
        public enum PurchaseResult
        {
            Success,
            Failed
        }

        /// <summary>
        /// Every handler must accept the receipt for the purchase to count.
        /// </summary>
        public event Func<PurchaseEventArgs, bool> customReceiptValidation;
        public event Action<bool> onInitialized;
        public event Action<string> onReceiptValidated;
        /// <summary>
        /// The argument tells whether the buyer cancelled.
        /// </summary>
        public event Action<bool> onPurchaseFailed;

        private IStoreController controller;
        private Action<PurchaseResult> purchaseCallback;

        public void Purchase(string productId, Action<PurchaseResult> callback)
        {
            if (controller == null)
            {
                Debug.Log("IAPManager: store not initialized, cannot buy " + productId);
                // Fails before returning: the callback runs synchronously, and onPurchaseFailed
                // gets false because no buyer cancelled.
                if (callback != null) { callback(PurchaseResult.Failed); }
                if (onPurchaseFailed != null) { onPurchaseFailed(false); }
                return;
            }

            purchaseCallback = callback;
            controller.InitiatePurchase(productId);
        }

        /// <summary>
        /// The store's localized price with its currency, or "" while it is unknown.
        /// </summary>
        public string GetProductCompletePrice(string productId)
        {
            // An id the store does not know gives a null product here, so the result is the same
            // empty string as before initialization.
            Product product = controller != null ? controller.products.WithID(productId) : null;
            return product != null ? product.metadata.localizedPriceString : string.Empty;
        }

        public bool IsProductSubscription(string productId)
        {
            Product product = controller != null ? controller.products.WithID(productId) : null;
            return product != null && product.definition.type == ProductType.Subscription;
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            this.controller = controller;
            if (onInitialized != null) { onInitialized(true); }
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.Log("IAPManager: store initialization failed: " + error);
            if (onInitialized != null) { onInitialized(false); }
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            // Starts true, so with no handlers registered every receipt is accepted.
            bool valid = true;
            if (customReceiptValidation != null)
            {
                // Each handler is invoked on its own through the invocation list, because calling
                // the event directly would return only the last handler's answer. The &= does not
                // short-circuit, so every handler runs even after one has rejected.
                foreach (Func<PurchaseEventArgs, bool> validate in customReceiptValidation.GetInvocationList())
                {
                    valid &= validate(e);
                }
            }

            if (valid)
            {
                // On success, onReceiptValidated gets the product id first, and the purchase
                // callback runs after it.
                if (onReceiptValidated != null) { onReceiptValidated(e.purchasedProduct.definition.id); }
                Finish(PurchaseResult.Success);
            }
            else
            {
                Debug.Log("IAPManager: receipt of " + e.purchasedProduct.definition.id + " rejected");
                Finish(PurchaseResult.Failed);
                // On rejection the callback gets Failed first, and then onPurchaseFailed gets
                // false.
                if (onPurchaseFailed != null) { onPurchaseFailed(false); }
            }

            // Returning Complete on both branches tells the store the transaction is finished, so
            // a rejected receipt is not delivered again.
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            Debug.Log("IAPManager: purchase of " + product.definition.id + " failed: " + failureReason);
            Finish(PurchaseResult.Failed);
            // The flag is true only for UserCancelled; every other reason reports false.
            if (onPurchaseFailed != null) { onPurchaseFailed(failureReason == PurchaseFailureReason.UserCancelled); }
        }

        private void Finish(PurchaseResult result)
        {
            // The field is cleared before the callback runs. A callback that starts another
            // Purchase therefore keeps its new callback, and a ProcessPurchase with no pending
            // Purchase reports only through the events.
            Action<PurchaseResult> callback = purchaseCallback;
            purchaseCallback = null;
            if (callback != null) { callback(result); }
        }
    }
}
