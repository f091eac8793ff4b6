// Stand-in for the Android billing plugin (Java class com.bribevel.libs.billing.unity.BillingWrapper): a device with no store account, so every purchase comes back cancelled.
using System.Threading;

namespace UnityEngine
{
    static class BillingPlugin
    {
        internal const string ClassName = "com.bribevel.libs.billing.unity.BillingWrapper";

        // BuyProduct(activity, productId, placement, analyticsParameters): the purchase sheet closes unpaid, and the
        // plugin reports it on a later frame to the binding's object, as UnitySendMessage does
        // ("sku;orderId;token;isSubscription;expiryMs;result"). Every other call answers the default.
        internal static object Answer(string methodName, object[] args)
        {
            if (methodName == "BuyProduct")
            {
                var purchase = args[1] + ";;;false;0;USER_CANCELED";
                SynchronizationContext.Current.Post(_ => GameObject.Find("BRIBEVELBillingManagerBinding")?.SendMessage("onPurchaseFinished", purchase), null);
            }

            return null;
        }
    }
}
