/*
 * Cell for a special-offer in-app purchase: it runs the base cell setup, then fills an extra label
 * with the localized special-offer text.
 */
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Store;
using BRIBEVEL.Kart.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.IapStore.Source
{
    public class SpecialOfferIapCellView : IapCellView
    {
        [SerializeField] Text specialLabel;

        public override void Setup(IapItem item, Sprite iapSprite)
        {
            base.Setup(item, iapSprite);
            specialLabel.text = Localization.Get("special_offer");
        }
    }
}
