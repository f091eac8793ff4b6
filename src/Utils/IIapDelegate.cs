using BRIBEVEL.Modules.Iap;

namespace BRIBEVEL.Kart.Utils
{
    /// <summary>
    /// The screen that receives the store's events through IapUtils.
    /// </summary>
    public interface IIapDelegate
    {
        void SubscriptionUpdateEvent(SubscriptionEvent subscriptionEvent);
        void ItemUpdateEvent(IapEvent iapEvent);
        void InitializedEvent(IapEvent iapEvent);
        void PurchaseEvent(Transaction transaction);
    }
}
