/*
 * Fills one store list cell for a gacha and decides which cost and open widgets it shows. Setup
 * stores the item, then runs four separate type switches, and each one turns its own widget group
 * on or off. When the player holds owned boxes (Amount > 0), the item is treated as an AmountGacha
 * whatever its real kind, so only the owned-count group appears. For timed gachas,
 * SetupTimedGachaTime compares the unlock time with the current UTC time, and Update repeats that
 * check every frame so the cell can switch from countdown to open-now.
 */
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Common;
using BRIBEVEL.Kart.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.Store
{
    /// <summary>
    /// Represents a specific cell in a list of
    /// gachas to display in a UI view.
    /// </summary>
    public class GachaCellView : CellView
    {
        // textures
        [SerializeField]
        private Text gachaTitle;
        [SerializeField]
        private Image gachaImage;
        [SerializeField]
        private GameObject gachaAvailable;
        // currency
        [Header("GachaCurrency")]
        [SerializeField]
        private Image gachaCurrencyIcon;
        [SerializeField]
        private Text gachaCurrencyCost;
        [SerializeField]
        private GameObject gachaCurrencyButton;
        // fragment
        [Header("GachaFragment")]
        [SerializeField]
        private Image gachaFragmentIcon;
        [SerializeField]
        private Text gachaFragmentCost;
        [SerializeField]
        private GameObject gachaFragmentButton;
        // timed
        [Header("GachaTimed")]
        [SerializeField]
        private GameObject gachaTimedOpenNowGlow;
        [SerializeField]
        private Text gachaTimedOpenNow;
        [SerializeField]
        private GameObject gachaTimedButtonOpenNow;
        [SerializeField]
        private Text gachaTimedTimeToOpen;
        [SerializeField]
        private GameObject gachaTimedButtonTimeToOpen;
        // amount gacha
        [Header("GachaAmount")]
        [SerializeField]
        private Text gachaAmountText;
        [SerializeField]
        private Text gachaAmountOpenNow;
        [SerializeField]
        private GameObject gachaAmountButtonOpenNow;

        /// <summary>
        /// Set by Setup and read by SetupTimedGachaTime and Update; while it is null, Update
        /// returns early.
        /// </summary>
        private GachaItem gachaItem;

        /// <summary>
        /// Setup the content of the cell.
        /// </summary>
        /// <param name="item">The item to be displayed inside the cell.</param>
        /// <param name="gachaSprite">Art to represent the gacha inside the cell.</param>
        /// <param name="fragmentSprite">Gacha fragment icon.</param>
        public void Setup(GachaItem item, Sprite gachaSprite, Sprite fragmentSprite = null)
        {
            gachaItem = item;

            gachaImage.sprite = gachaSprite;
            gachaTitle.text = Localization.Get(item.Gacha.Id);

            // Example: a timed gacha item with Amount 2 becomes a new AmountGacha with the same
            // id, so the currency, fragment and timed groups are hidden and the text reads "x2".
            // With Amount 0 the item's own gacha decides the switches.
            Gacha itemGacha = item.Amount > 0 ? new AmountGacha(item.Gacha.Id) : item.Gacha;
            switch (itemGacha)
            {
                case CurrencyGacha _:
                    gachaCurrencyButton.SetActive(true);
                    // The shown cost always comes from item.Gacha, not from itemGacha; for
                    // example, a cost of 50 is written as "50".
                    gachaCurrencyCost.text = string.Format("{0}", item.Gacha.GachaCost.Cost);
                    break;
                default:
                    gachaCurrencyButton.SetActive(false);
                    break;
            }

            switch (itemGacha)
            {
                case FragmentGacha _:
                    gachaFragmentButton.SetActive(true);
                    // fragmentSprite defaults to null, and in that case the icon object is hidden
                    // rather than left showing an empty image.
                    gachaFragmentIcon.gameObject.SetActive(fragmentSprite != null);
                    gachaFragmentIcon.sprite = fragmentSprite;
                    // Shows owned fragments over the required cost, so 3 owned fragments against a
                    // cost of 10 reads "3/10".
                    gachaFragmentCost.text = string.Format("{0}/{1}", item.Fragments,
                        item.Gacha.GachaCost.Cost);
                    break;
                default:
                    gachaFragmentButton.SetActive(false);
                    break;
            }
            switch (itemGacha)
            {
                case TimedGacha _:
                    SetupTimedGachaTime();
                    break;
                default:
                    // Both timed buttons are hidden here because SetupTimedGachaTime, which would
                    // set them, is skipped for non-timed kinds.
                    gachaTimedButtonTimeToOpen.SetActive(false);
                    gachaTimedButtonOpenNow.SetActive(false);
                    break;
            }
            switch (itemGacha)
            {
                case AmountGacha _:
                    gachaAmountButtonOpenNow.SetActive(true);
                    gachaAmountText.gameObject.SetActive(true);

                    gachaAmountText.text = string.Format("x{0}", item.Amount);
                    gachaAmountOpenNow.text = Localization.Get("open_now");

                    gachaAvailable.SetActive(true);
                    break;
                default:
                    gachaAvailable.SetActive(false);
                    gachaAmountButtonOpenNow.SetActive(false);
                    gachaAmountText.gameObject.SetActive(false);
                    break;
            }
        }

        private void SetupTimedGachaTime()
        {
            // The unlock time counts as reached when it equals the current time, not only after
            // it.
            var available = gachaItem.TimeToBeAvailable <= AppDateTime.UtcNow;

            // Set to true while the gacha is still locked and cleared once the unlock time is
            // reached, so the value follows the clock on every call.
            ShouldBlockClick = !available;

            gachaTimedButtonTimeToOpen.SetActive(!available);
            gachaTimedButtonOpenNow.SetActive(available);
            gachaTimedOpenNowGlow.SetActive(available);
            gachaAvailable.SetActive(available);
            if (available)
            {
                gachaTimedOpenNow.text = Localization.Get("open_now");
            }
            else
            {
                // The countdown text is built by TimeFormatter from the unlock time converted with
                // ToEpoch.
                gachaTimedTimeToOpen.text = TimeFormatter.FormatDuration(gachaItem.TimeToBeAvailable.ToEpoch());
            }
        }

        /// <summary>
        /// Unity calls this every frame, so the timed widgets and ShouldBlockClick are refreshed
        /// continuously rather than only at Setup.
        /// </summary>
        private void Update()
        {
            // Applies the same owned-box override used in Setup before testing the gacha's kind.
            if (!(gachaItem?.Gacha is TimedGacha) || gachaItem.Amount > 0)
            {
                return;
            }

            SetupTimedGachaTime();
        }
    }
}
