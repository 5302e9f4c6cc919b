/*
 * Collects product definitions and a listener through chained setters. On the first Launch it
 * builds a Unity IAP configuration with the standard purchasing module and starts initialization,
 * whose result reaches the listener's OnInitialized or OnInitializeFailed.
 */
using System.Collections.Generic;

using UnityEngine.Purchasing;

namespace Five.Module.Launcher
{
    /// <summary>
    /// Initializes Unity IAP with the registered products and the given store listener.
    /// </summary>
    public class IAPLauncher : ILauncher
    {
        private readonly List<ProductDefinition> products = new List<ProductDefinition>();
        private IAPManager listener;
        private bool launched;

        public IAPLauncher SetListener(IAPManager listener)
        {
            this.listener = listener;
            return this;
        }

        public IAPLauncher AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id, type));
            return this;
        }

        public void Launch()
        {
            // Later calls return at once, so products added after the first Launch are never
            // registered with the store.
            if (launched) { return; }
            launched = true;

            ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            foreach (ProductDefinition product in products)
            {
                builder.AddProduct(product.id, product.type);
            }
            UnityPurchasing.Initialize(listener, builder);
        }
    }
}
