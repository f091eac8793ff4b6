/*
 * Store screen view: it holds the panel where tab content is placed, the tab chosen first, and an
 * active and inactive label and border for each of the five tabs. Setup localizes every tab label
 * and stores the callback that tab buttons reach through OnTabSelect; UpdateTabsState then
 * switches each tab's active or inactive look to match the selected tab.
 */
using System;
using BRIBEVEL.Kart.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.Store
{
    public class StoreView : MonoBehaviour
    {
        [SerializeField] private Transform storePanelTransform;
        /// <summary>
        /// Tab that the controller presents the first time the store is shown, chosen in the
        /// inspector.
        /// </summary>
        public StoreViewController.StoreTab FirstTab;

        /// <summary>
        /// Parent transform the controller passes to each tab controller it creates.
        /// </summary>
        public Transform StorePanel
        {
            get { return storePanelTransform; }
        }

        /// <summary>
        /// Only one handler is kept: Setup assigns rather than adds, so a later Setup replaces the
        /// earlier callback.
        /// </summary>
        private event Action<StoreViewController.StoreTab> TabSelectAction;
       
        [Header("Tabs")]
        [SerializeField] private Text tabGachaLabelActive;
        [SerializeField] private Text tabConsumableLabelActive;
        [SerializeField] private Text tabIapLabelActive;
        [SerializeField] private Text tabGoldLabelActive;
        [SerializeField] private Text tabOfferLabelActive;
        [SerializeField] private Text tabGachaLabelInactive;
        [SerializeField] private Text tabConsumableLabelInactive;
        [SerializeField] private Text tabIapLabelInactive;
        [SerializeField] private Text tabGoldLabelInactive;
        [SerializeField] private Text tabOfferLabelInactive;

        /// <summary>
        /// Border objects follow the same active and inactive pairing as the labels.
        /// </summary>
        [SerializeField] private GameObject activeBorderGacha;
        [SerializeField] private GameObject activeBorderConsumable;
        [SerializeField] private GameObject activeBorderIap;
        [SerializeField] private GameObject activeBorderGold;
        [SerializeField] private GameObject activeBorderOffer;

        [SerializeField] private GameObject inactiveBorderGacha;
        [SerializeField] private GameObject inactiveBorderConsumable;
        [SerializeField] private GameObject inactiveBorderIap;
        [SerializeField] private GameObject inactiveBorderGold;
        [SerializeField] private GameObject inactiveBorderOffer;

        public void Setup(Action<StoreViewController.StoreTab> tabSelectAction)
        {
            TabSelectAction = tabSelectAction;
            tabGachaLabelActive.text = Localization.Get("gacha");
            tabConsumableLabelActive.text = Localization.Get("consumable");
            tabGachaLabelInactive.text = Localization.Get("gacha");
            tabConsumableLabelInactive.text = Localization.Get("consumable");
            
            tabIapLabelActive.text = Localization.Get("iap_tab");
            tabIapLabelInactive.text = Localization.Get("iap_tab");
            
            tabOfferLabelActive.text = Localization.Get("offer_tab");
            tabOfferLabelInactive.text = Localization.Get("offer_tab");

            tabGoldLabelActive.text = Localization.Get("gold_tab");
            tabGoldLabelInactive.text = Localization.Get("gold_tab");
        }

        public void OnTabSelect(int storeTab)
        {
            // The integer comes from a tab button and is cast by enum order, so 0 is Gacha, 1
            // Consumable, 2 Iap, 3 Offer and 4 Gold; any other number reaches the controller as a
            // value it rejects with an exception.
            TabSelectAction?.Invoke((StoreViewController.StoreTab)storeTab);
        }
        
        public void UpdateTabsState(StoreViewController.StoreTab currentTab)
        {
            // For each tab the active label and border are shown only when it is the current tab
            // and the inactive ones otherwise, so exactly one tab looks selected; passing None
            // would leave all five looking unselected.
            tabGachaLabelActive.gameObject.SetActive(currentTab == StoreViewController.StoreTab.Gacha);
            tabConsumableLabelActive.gameObject.SetActive(currentTab == StoreViewController.StoreTab.Consumable);
            tabIapLabelActive.gameObject.SetActive(currentTab == StoreViewController.StoreTab.Iap);
            tabGoldLabelActive.gameObject.SetActive(currentTab == StoreViewController.StoreTab.Gold);
            tabOfferLabelActive.gameObject.SetActive(currentTab == StoreViewController.StoreTab.Offer);

            tabGachaLabelInactive.gameObject.SetActive(currentTab != StoreViewController.StoreTab.Gacha);
            tabConsumableLabelInactive.gameObject.SetActive(currentTab != StoreViewController.StoreTab.Consumable);
            tabIapLabelInactive.gameObject.SetActive(currentTab != StoreViewController.StoreTab.Iap);
            tabGoldLabelInactive.gameObject.SetActive(currentTab != StoreViewController.StoreTab.Gold);
            tabOfferLabelInactive.gameObject.SetActive(currentTab != StoreViewController.StoreTab.Offer);

            activeBorderGacha.gameObject.SetActive(currentTab == StoreViewController.StoreTab.Gacha);
            activeBorderConsumable.gameObject.SetActive(currentTab == StoreViewController.StoreTab.Consumable);
            activeBorderIap.gameObject.SetActive(currentTab == StoreViewController.StoreTab.Iap);
            activeBorderGold.gameObject.SetActive(currentTab == StoreViewController.StoreTab.Gold);
            activeBorderOffer.gameObject.SetActive(currentTab == StoreViewController.StoreTab.Offer);

            inactiveBorderGacha.gameObject.SetActive(currentTab != StoreViewController.StoreTab.Gacha);
            inactiveBorderConsumable.gameObject.SetActive(currentTab != StoreViewController.StoreTab.Consumable);
            inactiveBorderIap.gameObject.SetActive(currentTab != StoreViewController.StoreTab.Iap);
            inactiveBorderGold.gameObject.SetActive(currentTab != StoreViewController.StoreTab.Gold);
            inactiveBorderOffer.gameObject.SetActive(currentTab != StoreViewController.StoreTab.Offer);
        }
    }
}
