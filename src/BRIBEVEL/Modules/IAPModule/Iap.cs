using System;
using System.Collections.Generic;
using System.Linq;
using BRIBEVEL.Modules.IAPModule;

namespace BRIBEVEL.Modules.Iap
{
    /// <summary>
    /// The game's store, over the native billing binding. A purchase counts only when the billing
    /// service reports it; consumables are then consumed so they can be bought again.
    /// </summary>
    public static class Iap
    {
        private static HashSet<string> nonConsumables = new HashSet<string>();

        public static bool Initialized { get; private set; }

        public static event Action<SubscriptionEvent> SubscriptionUpdateEvent;
        public static event Action<IapEvent> InitializedEvent;
        public static event Action<IapEvent> ItemUpdateEvent;
        public static event Action<Transaction> PurchaseEvent;
        /// <summary>
        /// Gives the sku of each product consumed.
        /// </summary>
        public static event Action<string> ConsumeEvent;

        public static void Initialize(IEnumerable<string> consumables, IEnumerable<string> nonConsumables, IEnumerable<string> validatorSkuWhiteList)
        {
            Iap.nonConsumables = new HashSet<string>(nonConsumables ?? Enumerable.Empty<string>());
            Initialized = true;

            AndroidBillingBinding.OnBillingStarted += success => InitializedEvent?.Invoke(new IapEvent());
            AndroidBillingBinding.OnProductsUpdateFinished += success => ItemUpdateEvent?.Invoke(new IapEvent());
            AndroidBillingBinding.OnSubscriptionUpdated += info => SubscriptionUpdateEvent?.Invoke(new SubscriptionEvent());
            AndroidBillingBinding.OnConsumeFinished += (sku, success) => ConsumeEvent?.Invoke(sku);
            AndroidBillingBinding.OnPurchaseFinished += OnPurchaseFinished;

            // The binding's device path reads every list, so none may be null.
            AndroidBillingBinding.Initialize(IapData.Data.AndroidPublicKey,
                (consumables ?? Enumerable.Empty<string>()).Concat(Iap.nonConsumables).ToList(),
                (validatorSkuWhiteList ?? Enumerable.Empty<string>()).ToList());
        }

        public static void SetPayload(IDictionary<string, string> payload)
        {
            AndroidBillingBinding.SetPayload(payload.ToDictionary(pair => pair.Key, pair => (object)pair.Value));
        }

        /// <summary>
        /// The store's localized price, or null while the product is unknown.
        /// </summary>
        public static string GetItemPrice(string sku)
        {
            return AndroidBillingBinding.GetProduct(sku)?.Price;
        }

        public static void Buy(string sku, string placement)
        {
            AndroidBillingBinding.BuyProduct(sku, placement, null);
        }

        private static void OnPurchaseFinished(AndroidBillingBinding.PurchaseInfo info, AndroidBillingBinding.PurchaseResult result)
        {
            PurchaseEvent?.Invoke(new Transaction(info.Sku, (ErrorCode)result));

            if (result == AndroidBillingBinding.PurchaseResult.SUCCESS && !info.IsSubscription && !nonConsumables.Contains(info.Sku))
            {
                AndroidBillingBinding.ConsumeProduct(info.Sku);
            }
        }
    }
}
