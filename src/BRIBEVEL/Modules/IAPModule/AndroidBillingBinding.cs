/*
 * Bridges Unity code to a native Android billing library. Static methods forward initialization,
 * purchases, consumption and queries to a Java wrapper class through JNI. The lowercase on*
 * instance methods receive semicolon-separated strings, parse them and re-raise them as static C#
 * events. One of the Initialize variants must run first on a device, because only it creates the
 * shared Java class handle that every other call uses. In the Unity editor nearly every call
 * returns early or yields false or null, so no native code runs there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BRIBEVEL.Modules.IAPModule
{
    public class AndroidBillingBinding : AutoCreateManager<AndroidBillingBinding>
    {
        #region Product settings

        /// <summary>
        /// Filled from native strings. IsSubscription and SubscriptionExpiration are set only by
        /// onPurchaseFinished; GetPurchase leaves them at their defaults.
        /// </summary>
        public class PurchaseInfo
        {
            public string Sku;
            public string OrderId;
            public string Token;

            public bool IsSubscription;
            public DateTime SubscriptionExpiration; //DateTime on UTC
        }
        
        /// <summary>
        /// Built only by onSubscriptionExpirationUpdated from a four-field string.
        /// </summary>
        public class SubscriptionInfo
        {
            public string Sku;
            public string OrderId;
            public string Token;

            public DateTime Expiration; //DateTime on UTC
        }
    
        /// <summary>
        /// Price is kept as the string delivered by the native side, not parsed into a number.
        /// </summary>
        public class ProductInfo
        {
            public string Name;
            public string Price;
            public string Sku;
        }

        /// <summary>
        /// onPurchaseFinished parses the sixth field by member name, ignoring case, so these names
        /// must match the native result strings.
        /// </summary>
        public enum PurchaseResult
        {
            SUCCESS,
            SKU_INVALID,
            FAILED,
            PRODUCT_ALREADY_OWNED,
            RECEIPT_INVALID,
            USER_CANCELED
        }
        
        #endregion

        #region Events

        /// <summary>
        /// Each bool event carries the success flag parsed by the matching on* callback. The events
        /// are static, so handlers stay attached until their subscribers remove them.
        /// </summary>
        public static event Action<bool> OnProductsUpdateFinished;
        public static event Action<bool> OnPurchasesUpdateFinished;
        public static event Action<bool> OnBillingStarted;
        public static event Action<PurchaseInfo, PurchaseResult> OnPurchaseFinished;

        public static event Action<SubscriptionInfo> OnSubscriptionUpdated;
        public static event Action<string, bool> OnConsumeFinished;
        public static event Action<string> OnCancelProduct;
        public static event Action<string> OnRefundProduct;

        #endregion

        #region Initialize

        /// <summary>
        /// The lambda turns both lists into arrays and passes them with the key and debug flag to
        /// the wrapper's Init. It runs only on a device, after CommonInitialize has created the
        /// helper class.
        /// </summary>
        public static void Initialize(string googleKey, IEnumerable<string> productList, IEnumerable<string> validatorSkuWhiteList)
        {
            CommonInitialize(productList,
                validatorSkuWhiteList,
                (unityActivity, debug) =>
                {
                    AndroidBillingHelper.CallStatic("Init", unityActivity, googleKey, productList.ToArray(), validatorSkuWhiteList.ToArray(), debug);
                });
        }

        public static void InitializeForAmazon(IEnumerable<string> productList, IEnumerable<string> validatorSkuWhiteList)
        {
            CommonInitialize(productList,
                validatorSkuWhiteList,
                (unityActivity, debug) =>
                {
                    AndroidBillingHelper.CallStatic("InitAmazon", unityActivity, productList.ToArray(), validatorSkuWhiteList.ToArray(), debug);
                });
        }

        /// <summary>
        /// A null non-consumables list is replaced with an empty one before the lambda captures it.
        /// No validator whitelist is passed, so CommonInitialize receives null for it.
        /// </summary>
        public static void InitializeForXiaomi(string appId, string key, IEnumerable<string> consumablesProductList, IEnumerable<string> nonConsumablesProductList)
        {
            if (nonConsumablesProductList == null)
                nonConsumablesProductList = new List<string>();
            
            CommonInitialize(consumablesProductList,
                null,
                (unityActivity, debug) =>
                {
                    AndroidBillingHelper.CallStatic("InitWithXiaomi", unityActivity, appId, key, consumablesProductList.ToArray(), nonConsumablesProductList.ToArray(), debug);
                });
        }

        public static void InitializeForCafeBazaar(string key, IEnumerable<string> productList, IEnumerable<string> validatorSkuWhiteList)
        {
            CommonInitialize(productList, validatorSkuWhiteList,
                (unityActivity, debug) =>
                {
                    AndroidBillingHelper.CallStatic("InitWithCafeBazaar", unityActivity, key, productList.ToArray(), validatorSkuWhiteList.ToArray(), debug);
                });
        }
        
        /// <summary>
        /// Renames the singleton instance and stops in the editor. It then creates the Java class
        /// handle once and hands the Unity player's current activity and a fixed debug flag to the
        /// store-specific lambda. Both Java handles are disposed when the lambda returns, so the
        /// lambda must not keep them.
        /// </summary>
        private static void CommonInitialize(IEnumerable<string> productList, IEnumerable<string> validatorSkuWhiteList, Action<AndroidJavaObject, bool> unityActivityAction)
        {
            // The rename comes before the editor check, so it also happens in the editor.
            Instance.name = "BRIBEVELBillingManagerBinding";

            if (Application.isEditor) return;

            if (validatorSkuWhiteList == null) 
                validatorSkuWhiteList = new List<string>();

            if (productList == null)
                productList = new List<string>();
        
            // The handle is created once and reused, so later Initialize calls keep the first one.
            if (AndroidBillingHelper == null)
                AndroidBillingHelper =  new AndroidJavaClass("com.bribevel.libs.billing.unity.BillingWrapper");

            using (var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (var unityActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                // The debug flag is fixed here, so every store variant initializes with it off.
                const bool debug = false;
            
                unityActivityAction(unityActivity, debug);
            }
        }
        
        #endregion
        
        /// <summary>
        /// Null until an Initialize variant runs on a device; the public calls below use it without
        /// checking.
        /// </summary>
        private static AndroidJavaObject AndroidBillingHelper;

        #region public methods

        public static void SetPayload(IDictionary<string,object> payload)
        {
            if (Application.isEditor) return;
            
            // A null payload is ignored. Otherwise AndroidUtils converts the dictionary into a
            // Java HashMap for the wrapper.
            if (payload != null)
                AndroidBillingHelper.CallStatic("SetCustomPayload", (AndroidJavaObject) AndroidUtils.HashMapFromDictionary(payload));
        }
        
        public static void SetPlayerId(string playerId)
        {
            // Null or empty player ids are ignored, as is every call made in the editor.
            if (Application.isEditor || string.IsNullOrEmpty(playerId)) return;

            AndroidBillingHelper.CallStatic("SetCustomPlayerId", playerId);
        }

        public static void MarkAsPayingUser()
        {
            if (Application.isEditor) return;

            AndroidBillingHelper.CallStatic("MarkPayingUser");
        }

        public static bool IsBillingIsAvailable()
        {
            // Reports billing as unavailable in the editor without asking the native side.
            if (Application.isEditor) return false;
            return AndroidBillingHelper.CallStatic<bool>("IsAvailable");
        }

        public static bool IsPayingUser()
        {
            if (Application.isEditor) return false;

            var isPaying = AndroidBillingHelper.CallStatic<bool>("IsPayingUser");
            return isPaying;
        }


        public static void BuyProduct(string productId, string placement, IDictionary<string, string> customAnalyticsParameters)
        {
            if (Application.isEditor) return;
            
            using (var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (var unityActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                AndroidJavaObject analyticsParameters = null;
                if (customAnalyticsParameters != null)
                {
                    // String values are widened to object so AndroidUtils can build a Java
                    // HashMap. Without parameters, a null reference is passed to Java.
                    analyticsParameters = (AndroidJavaObject) AndroidUtils.HashMapFromDictionary(customAnalyticsParameters.ToDictionary(pair => pair.Key, pair => (object)pair.Value));
                }
            
                AndroidBillingHelper.CallStatic("BuyProduct", unityActivity, productId, placement, analyticsParameters);
            }
        }

        public static void ConsumeProduct(string productId)
        {
            if (Application.isEditor) return;

            AndroidBillingHelper.CallStatic("Consume", productId);
        }


        /// <summary>
        /// Follows the same flow as BuyProduct, with the ids to replace passed last as given,
        /// including null.
        /// </summary>
        public static void BuySubscription(string productId, string placement, string[] subscriptionIdsToReplace, IDictionary<string, string> customAnalyticsParameters)
        {
            if (Application.isEditor) return;
                
            using (var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (var unityActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                AndroidJavaObject analyticsParameters = null;
                if (customAnalyticsParameters != null)
                {
                    analyticsParameters = (AndroidJavaObject) AndroidUtils.HashMapFromDictionary(customAnalyticsParameters.ToDictionary(pair => pair.Key, pair => (object)pair.Value));
                }
                AndroidBillingHelper.CallStatic("BuySubscription", unityActivity, productId, placement, analyticsParameters, subscriptionIdsToReplace);
            }
        }
        
        public static void ResetSubscriptionExpirations()
        {
            if (Application.isEditor) return;
            AndroidBillingHelper.CallStatic("ResetSubscriptionExpirations");
        }

        public static void UpdatePurchases()
        {
            if (Application.isEditor) return;
            
            AndroidBillingHelper.CallStatic("UpdatePurchases");
        }

        /// <summary>
        /// Expects "name;sku;price"; for example, "Gems;gems_100;1.99" gives Name Gems, Sku
        /// gems_100 and Price 1.99. An empty reply, or the editor, gives null. Fewer than three
        /// fields logs a warning and returns null, and any extra fields are ignored.
        /// </summary>
        public static ProductInfo GetProduct(string productId)
        {
            string productInfoUnparsed = null;
            if(!Application.isEditor)
                productInfoUnparsed = AndroidBillingHelper.CallStatic<string>("GetProduct", productId);
            if(string.IsNullOrEmpty(productInfoUnparsed)) 
                return null;

            var productInfo = productInfoUnparsed.Split(new[] {';'});
            if(productInfo.Count() < 3)
            {
                Debug.LogWarning("IAP: missing parameters coming from native android");
                return null;
            }

            return new ProductInfo
            {
                Name = productInfo[0], 
                Sku = productInfo[1], 
                Price = productInfo[2]
            };
        }
        
        /// <summary>
        /// Reads "sku;orderId;token" into a PurchaseInfo. An empty reply or the editor gives null.
        /// </summary>
        public static PurchaseInfo GetPurchase(string productId)
        {
            string unparsedPurchaseinformation = null;
            if(Application.isEditor) 
                return null;
            
            unparsedPurchaseinformation = AndroidBillingHelper.CallStatic<string>("GetPurchase", productId);

            if(string.IsNullOrEmpty(unparsedPurchaseinformation))
                return null;

            var purchaseInfo = unparsedPurchaseinformation.Split(new[] {';'});
            return new PurchaseInfo
            {
                Sku = purchaseInfo[0], 
                OrderId = purchaseInfo[1], 
                Token = purchaseInfo[2]
            };
        }

        #endregion

        #region Handling android state

        public static void UpdateProducts()
        {
            if (Application.isEditor) return;
            AndroidBillingHelper.CallStatic("UpdateProducts");
        }
        #endregion

        #region callbacks

        public void onProductsUpdateFinished(string successString)
        {
            // bool.Parse accepts "true" or "false" in any case, with surrounding whitespace, and
            // throws on anything else.
            var success = bool.Parse(successString);
            OnProductsUpdateFinished?.Invoke(success);
        }

        public void onPurchasesUpdateFinished(string successString)
        {
            var success = bool.Parse(successString);
            OnPurchasesUpdateFinished?.Invoke(success);
        }
        
        public void onBillingStarted(string successString)
        {
            var success = bool.Parse(successString);
            OnBillingStarted?.Invoke(success);
        }
        
        /// <summary>
        /// Expects six fields: sku, orderId, token, isSubscription, expiration in epoch
        /// milliseconds and result. For example, "gems;o1;t1;false;0;success" gives a
        /// non-subscription purchase with PurchaseResult.SUCCESS, because the result is matched
        /// ignoring case.
        /// </summary>
        public void onPurchaseFinished(string purchaseString)
        {
            // Returns before parsing when nobody listens, so a malformed string with no subscriber
            // goes unnoticed.
            if (OnPurchaseFinished == null) return;
            
            var purchaseStringSplitted = purchaseString.Split(new[] {';'});
            var purchase = new PurchaseInfo
            {
                Sku = purchaseStringSplitted[0],
                OrderId = purchaseStringSplitted[1],
                Token = purchaseStringSplitted[2],
                IsSubscription = bool.Parse(purchaseStringSplitted[3]),
                SubscriptionExpiration = DateFromEpochString(purchaseStringSplitted[4]),
            };
            var result = (PurchaseResult) Enum.Parse(typeof(PurchaseResult), purchaseStringSplitted[5], true);
            
            OnPurchaseFinished(purchase, result);
        }
        
        /// <summary>
        /// Expects "sku;success", and parses it only when a handler is attached.
        /// </summary>
        public void onConsumeFinished(string consumeString)
        {
            if (OnConsumeFinished != null)
            {
                var consumeStringSplitted = consumeString.Split(new[] {';'});

                var sku = consumeStringSplitted[0];
                var success = bool.Parse(consumeStringSplitted[1]);
                
                OnConsumeFinished.Invoke(sku, success);
            }
        }
        
        public void onCancelProduct(string productId)
        {
            OnCancelProduct?.Invoke(productId);
        }

        public void onRefundProduct(string productId)
        {
            OnRefundProduct?.Invoke(productId);
        }

        /// <summary>
        /// Expects "sku;orderId;token;expirationMillis". Empty input or the lack of a listener
        /// returns before parsing.
        /// </summary>
        public void onSubscriptionExpirationUpdated(string subscriptionExpirationUpdatedString)
        {
            if(string.IsNullOrEmpty(subscriptionExpirationUpdatedString)) return;
            if (OnSubscriptionUpdated == null) return;
            
            var splittedInfo = subscriptionExpirationUpdatedString.Split(new[] {';'});

            var subscriptionInfo = new SubscriptionInfo
            {
                Sku = splittedInfo[0],
                OrderId = splittedInfo[1],
                Token = splittedInfo[2],
                Expiration = DateFromEpochString(splittedInfo[3])
            };
            
            OnSubscriptionUpdated.Invoke(subscriptionInfo);
        }
        
        /// <summary>
        /// Parses an epoch-millisecond string and divides it by 1000 before
        /// DateTimeExtensions.FromEpoch, so "1500000000000" becomes 1500000000 and the sub-second
        /// part is dropped. Unparsable input logs an error and yields DateTime.MinValue instead of
        /// throwing.
        /// </summary>
        private DateTime DateFromEpochString(string epochString)
        {
            long epoch;
            if(!long.TryParse(epochString, out epoch))
            {
                Debug.LogError("IAP: Couldn't parse to new subscription expiration date to float!");

                return DateTime.MinValue;
            }

            return DateTimeExtensions.FromEpoch(epoch/1000);
        }

        public void onException(string error)
        {
        }
        #endregion
    }
}
