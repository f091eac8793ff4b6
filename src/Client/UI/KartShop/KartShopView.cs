using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Common;
using UnityEngine;
using UnityEngine.UI;
using BRIBEVEL.Kart.Client.UI.MainMenu;

namespace BRIBEVEL.Kart.Client.UI.KartShop
{
    /// <summary>
    /// Garage shop view: shows the selected kart's status, buy cost and stats, and forwards button
    /// presses to the handlers given to Setup.
    /// </summary>
    public class KartShopView : MonoBehaviour
    {
        [SerializeField] private ScrollableCellGrid itemGrid;
        [SerializeField] private Text contextLabel;
        [SerializeField] private GameObject buyButton;
        [SerializeField] private Image buyIcon;
        [SerializeField] private Text buyCostLabel;
        [SerializeField] private GameObject equipButton;
        [SerializeField] private Text equipLabel;
        [SerializeField] private GameObject equippedPanel;
        [SerializeField] private Text equippedLabel;
        [SerializeField] private KartInformationView kartInfoView;

        public CellCollectionView CellCollection => itemGrid;
        public Transform GridContent => itemGrid.Content;

        /// <summary>
        /// Public field, separate from the serialized kartInfoView used by SetKartInfo; the
        /// controller reads attribute data through this one.
        /// </summary>
        public KartInformationView KartInfoView;

        public ScrollViewSelection ScrollViewSelection;

        #region Events

        /// <summary>
        /// Handlers are assigned here, so each Setup call replaces the previous ones and one
        /// press fires only the latest registered handler.
        /// </summary>
        event System.Action PressedLeft;
        event System.Action PressedRight;
        event System.Action PressedBuy;
        event System.Action PressedEquip;

        #endregion

        #region UI lifecycle

        /// <summary>
        /// Setup all the events needed
        /// </summary>
        /// <param name="pressedLeft">When the user presses the left button</param>
        /// <param name="pressedRight">When the user presses the right button</param>
        /// <param name="pressedBuy">When the user presses the buy button</param>
        /// <param name="pressedEquip">When the user presses the equip button</param>
        public void Setup(System.Action pressedLeft, System.Action pressedRight, System.Action pressedBuy,
            System.Action pressedEquip)
        {
            PressedLeft = pressedLeft;
            PressedRight = pressedRight;
            PressedBuy = pressedBuy;
            PressedEquip = pressedEquip;

            equipLabel.text = BRIBEVEL.Kart.Utils.Localization.Get("equip");
            equippedLabel.text = BRIBEVEL.Kart.Utils.Localization.Get("equipped");
        }

        /// <summary>
        /// Setup the kart specific info in the UI
        /// - Set the texts
        /// - Set the buttons
        /// </summary>
        /// <param name="status"></param>
        public void SetupKartInfo(KartShopStatus status)
        {
            buyButton.SetActive(status == KartShopStatus.CanBuy);
            equipButton.SetActive(status == KartShopStatus.Owned);
            equippedPanel.SetActive(status == KartShopStatus.Equipped);
            contextLabel.text = TextForStatus(status);
        }

        public void SetBuyCost(Sprite sprite, int cost)
        {
            buyIcon.sprite = sprite;
            buyCostLabel.text = $"{cost}";
        }

        public void SetKartInfo(Metagame.Kart kart)
        {
            // SetupSimple runs before SetKart so the kart is drawn with the simple layout.
            kartInfoView.SetupSimple();
            kartInfoView.SetKart(kart);
        }

        #endregion


        #region Auxiliary Methods

        /// <summary>
        /// Owned and Equipped share one label; any status outside the switch throws rather than
        /// showing an empty label.
        /// </summary>
        private string TextForStatus(KartShopStatus status)
        {
            switch (status)
            {
                case KartShopStatus.CanBuy:
                    return BRIBEVEL.Kart.Utils.Localization.Get("buy");
                case KartShopStatus.Owned:
                case KartShopStatus.Equipped:
                    return BRIBEVEL.Kart.Utils.Localization.Get("owned");
            }

            throw new System.ArgumentOutOfRangeException(nameof(status), status, null);
        }

        #endregion

        #region UI Events

        public void OnRight()
        {
            PressedRight?.Invoke();
        }

        public void OnLeft()
        {
            PressedLeft?.Invoke();
        }

        public void OnBuy()
        {
            PressedBuy?.Invoke();
        }

        public void OnEquip()
        {
            PressedEquip?.Invoke();
        }

        #endregion
    }
}
