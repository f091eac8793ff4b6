/*
 * Root controller for the store: it routes tab selections from the view to child controllers, one
 * per tab, and keeps only the current tab's view visible. On each present it shows the view's
 * first tab if no tab has been chosen yet, subscribes to store cache updates and checks right away
 * for an offer waiting to be shown, presenting it as a popup over the current screen. Child
 * controllers are created on first use and reused after that.
 */
using System;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Framework;
using BRIBEVEL.Kart.Client.UI.Offer;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.UI.Store
{
    public class StoreViewController : RootViewController<StoreView>
    {
        private readonly ViewControllerFactory vcFactory;
        private readonly StoreCache storeCache;
        private readonly TutorialCache tutorialCache;

        public enum StoreTab
        {
            Gacha,
            Consumable,
            Iap,
            Offer,
            Gold,
            None
        }

        private GachaViewController gachaViewController;
        private ConsumableStoreViewController consumableViewController;
        /// <summary>
        /// Gems and gold tabs share one controller type, told apart by the currency passed at
        /// creation, "hard" or "soft".
        /// </summary>
        private IapStoreViewController gemsStoreViewController;
        private IapStoreViewController goldStoreViewController;
        private OfferStoreViewController offerStoreViewController;

        private ViewController currentVcTab;
        /// <summary>
        /// None means no tab has been presented yet; OnPresent uses it to decide whether to show
        /// the first tab.
        /// </summary>
        private StoreTab currentTab = StoreTab.None;

        public StoreViewController(GameObject viewPrefab, SceneWireframe wireframe, ViewControllerFactory vcFactory, StoreCache storeCache, TutorialCache tutorialCache)
            : base(viewPrefab, wireframe, null)
        {
            this.vcFactory = vcFactory;
            this.storeCache = storeCache;
            this.tutorialCache = tutorialCache;
            // The view's tab callback is wired once, at construction, so it is in place before any
            // present.
            SetupView();
        }
        
        private void SetupView()
        {
            View.Setup(PresentTab);
        }
        
        public override void OnPresent()
        {
            if (currentTab == StoreTab.None)
            {
                PresentTab(View.FirstTab);
            }
           
            // Subscribed here and removed in OnDismiss so updates only reach the store while it is
            // shown; the direct call then handles an offer already pending.
            storeCache.CacheUpdated += StoreCacheUpdated;
            StoreCacheUpdated();
        }

        public override void OnDismiss()
        {
            // Without this removal, cache updates would keep opening offer popups after the store
            // is dismissed, and each re-present would subscribe again.
            storeCache.CacheUpdated -= StoreCacheUpdated;
        }

        public override void OnApplicationFocus(bool focus)
        {
            
        }

        public override void OnApplicationPause(bool pause)
        {
           
        }
        
        private void StoreCacheUpdated()
        {
            var offer = storeCache.GetPendingPresentOffer();
            // No pending offer means nothing to show.
            if (offer == null)
            {
                return;
            }

            // The offer popup is presented over whatever screen is current, which need not be the
            // store itself.
            var offerVc = vcFactory.CreateOfferPopupViewController(Wireframe);
            offerVc.Setup(offer);
            offerVc.PresentOver(Wireframe.CurrentViewController);
        }
        
        /// <summary>
        /// None and any other value throw before the tab bar is updated.
        /// </summary>
        public void PresentTab(StoreTab tab)
        {
            // currentTab is set before the switch, so the child controllers and HandleViews
            // already see the new tab.
            currentTab = tab;
            switch (currentTab)
            {
                case StoreTab.Consumable:
                    InstantiateConsumables();
                    HandleViews();
                    break;
                case StoreTab.Gacha:
                    InstantiateGacha();
                    HandleViews();
                    break;
                case StoreTab.Iap:
                    InstantiateIap();
                    HandleViews();
                    break;
                case StoreTab.Offer:
                    InstantiateOffers();
                    HandleViews();
                    break;
                case StoreTab.Gold:
                    InstantiateGold();
                    HandleViews();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            
            View.UpdateTabsState(currentTab);
        }

        private void InstantiateConsumables()
        {
            if (consumableViewController == null)
            {
                // The consumable tab is created with a fixed list of five item ids.
                consumableViewController = vcFactory.CreateConsumableStoreViewController(Wireframe, View.StorePanel,
                    new[] { "energyRefill", "endurance", "teamEndurance", "rebuild", "teamRebuild" });
            }
            
            // The tab being left is dismissed before the new one is presented, so only one child
            // controller is presented at a time; on the very first tab there is nothing to
            // dismiss.
            currentVcTab?.OnDismiss();
            currentVcTab = consumableViewController;
            consumableViewController.OnPresent();
        }

        private void InstantiateGacha()
        {
            if (gachaViewController == null)
            {
                gachaViewController = vcFactory.CreateGachaViewController(Wireframe, View.StorePanel);
            }
            
            currentVcTab?.OnDismiss();
            // Selecting the tab that is already current dismisses and re-presents the same
            // controller, as in the other tab methods.
            currentVcTab = gachaViewController;
            gachaViewController.OnPresent();
        }

        private void InstantiateIap()
        {
            if (gemsStoreViewController == null)
            {
                gemsStoreViewController = vcFactory.CreateIapStoreViewController(Wireframe, View.StorePanel, "hard");
            }

            currentVcTab?.OnDismiss();
            currentVcTab = gemsStoreViewController;
            gemsStoreViewController.OnPresent();
        }

        private void InstantiateGold()
        {
            if (goldStoreViewController == null)
            {
                goldStoreViewController = vcFactory.CreateIapStoreViewController(Wireframe, View.StorePanel, "soft");
            }

            currentVcTab?.OnDismiss();
            currentVcTab = goldStoreViewController;
            goldStoreViewController.OnPresent();
        }

        private void InstantiateOffers()
        {
            if (offerStoreViewController == null)
            {
                offerStoreViewController = vcFactory.CreateOfferStoreViewController(Wireframe, View.StorePanel);
            }

            currentVcTab?.OnDismiss();
            currentVcTab = offerStoreViewController;
            offerStoreViewController.OnPresent();
        }

        /// <summary>
        /// Shows only the view that belongs to currentTab. Controllers not yet created are skipped
        /// by the null checks.
        /// </summary>
        private void HandleViews()
        {
            gachaViewController?.View.gameObject.SetActive(currentTab == StoreTab.Gacha);
            consumableViewController?.View.gameObject.SetActive(currentTab == StoreTab.Consumable);
            gemsStoreViewController?.View.gameObject.SetActive(currentTab == StoreTab.Iap);
            goldStoreViewController?.View.gameObject.SetActive(currentTab == StoreTab.Gold);
            offerStoreViewController?.View.gameObject.SetActive(currentTab == StoreTab.Offer);
        }

    }
}
