/*
 * Controls a popup for one server offer and runs its purchase. Setup chooses the layout from the
 * offer's hard price. Any price other than 25 is shown with a randomly chosen discount and bought
 * by spending hard currency, then calling the server. A price of 25 shows the price of the
 * remote-configured store product and buys that product first. The store purchase callback grants
 * the product's rewards, deducts the offer's hard price and then calls the server the same way.
 * Server success switches the view to its success layout, and server failure refunds the hard
 * price.
 */
using System;
using Protos;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Framework;
using BRIBEVEL.Kart.Utils;
using BRIBEVEL.Kart.Utils.Analytics;
using BRIBEVEL.Kart.Utils.RemoteConfig;
using BRIBEVEL.Modules.Iap;
using Transaction = BRIBEVEL.Modules.Iap.Transaction;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.UI.Store
{
    public class OfferPopupViewController : CloseableViewController<OfferPopupView>, IIapDelegate
    {
        private readonly SceneWireframe wireframe;
        private readonly AssetsConfig assetsConfig;
        private readonly ViewControllerFactory vcFactory;
        private readonly StoreClient storeClient;
        private readonly PlayerCache playerCache;
        private readonly IapCache iapCache;
        private readonly InventoryCache inventoryCache;

        private IapItem[] iapList;

        /// <summary>
        /// Set by Setup and read by every later step, so Setup must run before presentation or any
        /// click.
        /// </summary>
        private Protos.Offer currentOffer;

        public OfferPopupViewController(GameObject viewPrefab, SceneWireframe wireframe, ViewControllerFactory vcFactory, AssetsConfig assetsConfig
        , PlayerCache playerCache, IapCache iapCache, InventoryCache inventoryCache, StoreClient storeClient) : base(viewPrefab)
        {
            this.assetsConfig = assetsConfig;
            this.vcFactory = vcFactory;
            this.storeClient = storeClient;
            this.playerCache = playerCache;
            this.iapCache = iapCache;
            this.inventoryCache = inventoryCache;
            this.wireframe = wireframe;
        }

        public void Setup(Protos.Offer offer)
        {
            currentOffer = offer;
            // Without a "hard" entry, the view is left unconfigured.
            if (offer.Price.Currencies_.ContainsKey("hard"))
            {
                var hardPrice = offer.Price.Currencies_["hard"];
                var rewards = offer.Rewards.ToRewardMap();

                if (hardPrice != 25)
                {
                    var discountPrcList = new[] {50, 60, 70, 80, 90};
                    // Creates a new Random on each call to pick one of the five percentages. The
                    // choice only feeds the displayed original price and labels, not the amount
                    // charged.
                    var discountPrc = discountPrcList[new System.Random().Next(0, discountPrcList.Length)];
            
                    View.Setup(assetsConfig, Localization.Get(offer.OfferId), hardPrice.ToString(), rewards, OnOfferClick, Close);
                    View.SetupDiscount(discountPrc, hardPrice);
                }
                else
                {
                    // The displayed price string comes from the store product named in remote
                    // config, not from the offer.
                    var iap = iapCache.GetIap(RemoteConfigUtils.Config.OfferIapId);
                    View.Setup(assetsConfig, Localization.Get(offer.OfferId), iap.GetPrice(), rewards, OnOfferClick, Close);
                    View.SetupIap();
                }
            }
        }

        private void OnOfferClick()
        {
            if (currentOffer.Price.Currencies_.ContainsKey("hard"))
            {
                var hardPrice = currentOffer.Price.Currencies_["hard"];
                
                if (hardPrice != 25)
                {
                    // When the player is short, a popup offers to buy the difference. For example,
                    // with 100 hard owned and a price of 150, it asks for 50.
                    if (playerCache.Hard < hardPrice)
                    {
                        int missingHards = hardPrice - playerCache.Hard;
                        vcFactory.CreateBuyIapPopupViewController(wireframe, missingHards, "hard").PresentOver(wireframe.CurrentViewController);
                    }
                    else
                    {
                        wireframe.PresentRequesting();
                        // Spent locally before the server call so the balance updates at once;
                        // OnBuyFailure adds it back.
                        playerCache.SpendHard(hardPrice);
                        storeClient.BuyOffer(currentOffer.OfferId, OnBuySuccess, OnBuyFailure);
                    }
                }
                else
                {
                    wireframe.PresentRequesting();
                    // No hard currency is spent yet; the deduction happens in PurchaseEvent after
                    // the store reports success.
                    Modules.Iap.Iap.Buy(RemoteConfigUtils.Config.OfferIapId, "OfferPopupViewController");
                }
            }
        }

        /// <summary>
        /// Closes the requesting overlay for both the direct path and the store-product path.
        /// </summary>
        private void OnBuySuccess(Reward reward)
        {
            wireframe.DismissRequesting();
            View.ShowPurchaseSuccessful();
        }

        private void OnBuyFailure(string code)
        {
            if (currentOffer.Price.Currencies_.ContainsKey("hard"))
            {
                // Refunds the same amount that was spent before the server call, whichever path
                // spent it. The popup stays open without the success layout.
                playerCache.AddHard(currentOffer.Price.Currencies_["hard"]);
            }
            wireframe.DismissRequesting();
        }

        public override void OnPresent()
        {
            IapUtils.SetIapDelegate(this);
            // Opening and closing are reported with the offer id, in OnPresent and OnDismiss
            // respectively.
            AnalyticsUtils.OpenOfferPopup(currentOffer.OfferId);
        }

        public override void OnDismiss()
        {
            // Clears the delegate set in OnPresent.
            IapUtils.SetIapDelegate(null);
            AnalyticsUtils.CloseOfferPopup(currentOffer.OfferId);
        }

        #region IapDelegates
        
        void IIapDelegate.InitializedEvent(IapEvent iapEvent)
        {
            
        }

        void IIapDelegate.SubscriptionUpdateEvent(SubscriptionEvent subscriptionEvent)
        {
            
        }

        void IIapDelegate.ItemUpdateEvent(IapEvent iapEvent)
        {
            
        }

        void IIapDelegate.PurchaseEvent(Transaction transaction)
        {
            // On success the requesting overlay stays up until the server call answers. On failure
            // it is closed here and an error popup is shown.
            if (transaction.Error == ErrorCode.PURCHASE_SUCCESS)
            {
                // Looks up the product by the returned SKU, and a product with no reward map
                // grants nothing.
                RewardMap reward = iapCache.GetIap(transaction.ProductSku).Rewards;
                reward?.GiveItemsTo(inventoryCache);
                reward?.GiveCurrenciesTo(playerCache);
                //Add iap currencies(hard and soft) called into rewards
                playerCache.SpendHard(currentOffer.Price.Currencies_["hard"]);
                //Call to buy the offer in the server with all the rewards charged into player cache.
                storeClient.BuyOffer(currentOffer.OfferId, OnBuySuccess, OnBuyFailure);
            }
            else
            {
                wireframe.DismissRequesting();
                Debug.LogError(transaction.Error);
                wireframe.PresentPopup(Localization.Get("error"), Localization.Get("iap_error"),
                    Localization.Get("ok"), null);
            }
        }
        #endregion
    }
}
