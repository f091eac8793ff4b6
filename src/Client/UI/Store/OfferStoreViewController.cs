/*
 * Lists the offers held in the store cache as a grid and runs their purchase. The grid is built at
 * construction, rebuilt after a successful purchase, and rebuilt whenever the cache raises
 * CacheUpdated while the controller is presented. Clicking a cell uses the same hard-price split
 * as the offer popup. A price other than 25 spends hard currency and calls the server directly. A
 * price of 25 goes through the remote-configured store product and resumes in PurchaseEvent. Two
 * fields carry the offer across these asynchronous steps: clickedOffer until the store answers,
 * and purchasedOffer until the server answers.
 */
using System;
using System.Linq;
using Protos;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Common;
using BRIBEVEL.Kart.Client.UI.Framework;
using BRIBEVEL.Kart.Utils;
using BRIBEVEL.Kart.Utils.RemoteConfig;
using BRIBEVEL.Modules.Iap;
using Transaction = BRIBEVEL.Modules.Iap.Transaction;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.UI.Store
{
    public class OfferStoreViewController : RootViewController<StoreItemsView>, IIapDelegate
    {
        private readonly ViewControllerFactory vcFactory;
        private readonly ViewFactory vFactory;
        private readonly StoreCache storeCache;
        private readonly PlayerCache playerCache;
        private readonly StoreClient storeClient;
        private readonly IapCache iapCache;
        private readonly InventoryCache inventoryCache;
        private CellCollectionController cellController;

        /// <summary>
        /// The offer awaiting a server answer. OnBuySuccess removes it from the cache and
        /// OnBuyFailure refunds its hard price.
        /// </summary>
        private Protos.Offer purchasedOffer;
        /// <summary>
        /// The offer awaiting the store purchase result; it is moved to purchasedOffer on success.
        /// </summary>
        private Protos.Offer clickedOffer;

        public OfferStoreViewController(GameObject viewPrefab, SceneWireframe wireframe, Transform parent, ViewFactory vFactory
        , ViewControllerFactory vcFactory, PlayerCache playerCache, StoreCache storeCache, IapCache iapCache, InventoryCache inventoryCache,
            StoreClient storeClient) : base(viewPrefab, wireframe, parent)
        {
            this.playerCache = playerCache;
            this.storeCache = storeCache;
            this.iapCache = iapCache;
            this.inventoryCache = inventoryCache;
            this.vFactory = vFactory;
            this.vcFactory = vcFactory;
            this.storeClient = storeClient;

            Setup();
        }

        private void Setup()
        {
            // No cell delegate is passed.
            cellController = new CellCollectionController(-1, null, View.CellCollection);
            UpdateCells();
        }

        public override void OnPresent()
        {
            IapUtils.SetIapDelegate(this);
            // Subscribed only while presented. OnDismiss removes the same handler, so a dismissed
            // controller stops rebuilding.
            storeCache.CacheUpdated += UpdateCells;
            cellController.PerformAnimation(CellTransition.Scale);
        }

        public override void OnDismiss()
        {
            IapUtils.SetIapDelegate(null);
            storeCache.CacheUpdated -= UpdateCells;
        }

        public override void OnApplicationFocus(bool focus)
        {
        }

        public override void OnApplicationPause(bool pause)
        {
        }

        private void UpdateCells()
        {
            // Creates one cell per cached offer, keyed by offer id, in the cache's order.
            var cells = storeCache.Offers.Select(k => new Cell { ItemId = k.OfferId }).ToArray();

            View.SetNoItemViewEnabled(!cells.Any());
            cellController.Reset(cells, CreateOfferCellView, CellTransition.Scale);
        }

        private CellView CreateOfferCellView(CellContext ctx)
        {
            // Every offer uses the hard-currency offer cell layout.
            var cv = vFactory.CreateOfferHardCellView(View.GridContent, storeCache.GetOffer(ctx.ItemId));
            cv.SetupInput(ctx.Index, OnCellClick);

            return cv;
        }

        private void OnCellClick(CellView cv)
        {
            // Maps the clicked view back to its offer through the cell index and then the offer
            // id.
            string itemId = cellController.AllCells()[cv.Index].ItemId;
            var offer = storeCache.GetOffer(itemId);
            if (offer.Price.Currencies_.ContainsKey("hard"))
            {
                var hardPrice = offer.Price.Currencies_["hard"];
                if(hardPrice != 25)
                {
                    // Example of a shortfall: 30 owned against a price of 80 opens a popup asking
                    // for 50.
                    if (playerCache.Hard < hardPrice)
                    {
                        int missingHards = hardPrice - playerCache.Hard;
                        vcFactory.CreateBuyIapPopupViewController(Wireframe, missingHards, "hard")
                            .PresentOver(Wireframe.CurrentViewController);
                    }
                    else
                    {
                        Wireframe.PresentRequesting();
                        // Deducted locally first; OnBuyFailure returns it.
                        playerCache.SpendHard(hardPrice);
                        purchasedOffer = offer;
                        storeClient.BuyOffer(offer.OfferId, OnBuySuccess, OnBuyFailure);
                    }
                }
                else
                {
                    Wireframe.PresentRequesting();
                    clickedOffer = offer;
                    // Hard currency is deducted only in PurchaseEvent, after the store reports
                    // success.
                    Modules.Iap.Iap.Buy(RemoteConfigUtils.Config.OfferIapId, "OfferStoreViewController");
                }
            }
        }

        private void OnBuySuccess(Reward reward)
        {
            // Removing the offer from the cached list before UpdateCells keeps the bought offer
            // out of the rebuilt grid.
            storeCache.Offers.Remove(purchasedOffer);
            purchasedOffer = null;
            Wireframe.DismissRequesting();

            Wireframe.GarageController.ShowFeedbackMessage("Purchase successful");
            UpdateCells();
        }

        private void OnBuyFailure(string code)
        {
            // Refunds the price deducted before the server call, for both the direct path and the
            // store-product path.
            if (purchasedOffer.Price.Currencies_.ContainsKey("hard"))
            {
                playerCache.AddHard(purchasedOffer.Price.Currencies_["hard"]);
            }

            Wireframe.DismissRequesting();
            Wireframe.GarageController.ShowFeedbackMessage("Could not complete purchase.");
        }

        #region IAPDelegates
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
            // On success the overlay stays up until the server answers. On failure it is closed
            // here and an error popup is shown.
            if (transaction.Error == ErrorCode.PURCHASE_SUCCESS)
            {
                // Handing the offer over to purchasedOffer lets OnBuySuccess and OnBuyFailure
                // treat this path like a direct hard purchase.
                purchasedOffer = clickedOffer;
                clickedOffer = null;
                // Because of the null-conditional calls, a product with no reward map grants
                // nothing.
                RewardMap reward = iapCache.GetIap(transaction.ProductSku).Rewards;
                reward?.GiveItemsTo(inventoryCache);
                reward?.GiveCurrenciesTo(playerCache);
                //Add iap currencies(hard and soft) called into rewards
                playerCache.SpendHard(purchasedOffer.Price.Currencies_["hard"]);
                //Call to buy the offer in the server with all the rewards charged into player cache.
                storeClient.BuyOffer(purchasedOffer.OfferId, OnBuySuccess, OnBuyFailure);
            }
            else
            {
                Wireframe.DismissRequesting();
                Debug.LogError(transaction.Error);
                Wireframe.PresentPopup(Localization.Get("error"), Localization.Get("iap_error"),
                    Localization.Get("ok"), null);
            }
        }
        #endregion
    }
}
