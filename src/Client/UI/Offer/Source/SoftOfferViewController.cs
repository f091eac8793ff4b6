/*
 * Controller for the soft offer popup: on present it looks the gacha up by id and fills the view,
 * or closes at once if the id is unknown. A buy click either opens the gacha results or, when the
 * player cannot afford a hard-currency gacha, opens an in-app purchase popup for the shortfall.
 */
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Framework;
using BRIBEVEL.Kart.Utils;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BRIBEVEL.Kart.Client.UI.Offer.Source
{
    public class SoftOfferViewController : CloseableViewController<SoftOfferPopupView>
    {
        private readonly ViewControllerFactory vcFactory;
        private readonly PlayerCache playerCache;
        private readonly SceneWireframe wireframe;
        private readonly GachaCache gachaCache;
        private readonly AssetsConfig assetsConfig;
        private readonly string gachaId;
        private readonly Color color;

        public SoftOfferViewController(GameObject viewPrefab, SceneWireframe wireframe, ViewControllerFactory vcFactory, 
            PlayerCache playerCache, GachaCache gachaCache, AssetsConfig assetsConfig, string gachaId, Color color) : base(viewPrefab)
        {
            this.vcFactory = vcFactory;
            this.playerCache = playerCache;
            this.wireframe = wireframe;
            this.gachaCache = gachaCache;
            this.assetsConfig = assetsConfig;
            this.gachaId = gachaId;
            this.color = color;
        }

        public void SetupView()
        {
            var gacha = gachaCache.GetGacha(gachaId);
            if (gacha == null)
            {
                Close();
                return;
            }
            
            // Title and description come from localization keys built from the id, so gacha "x"
            // uses "x_buy" and "x_desc"; Close is passed as the view's close callback.
            View.Setup(Localization.Get($"{gachaId}_buy"), gacha.GachaCost.Cost, Localization.Get($"{gachaId}_desc"),
                assetsConfig.MetagameItems.GetItemSprite(gachaId), color, OnOfferClick, Close);
        }

        private void OnOfferClick()
        {
            var gachaItem = gachaCache.GetGachaItem(gachaId);
            // When the gacha cannot be opened, only the hard-currency shortfall case leads
            // anywhere; other failures return silently.
            if (!gachaCache.CanOpen(gachaItem, playerCache.Soft, playerCache.Hard))
            {
                if (gachaItem.Gacha is CurrencyGacha
                    && gachaItem.Gacha.GachaCost.Currency == "hard"
                    && playerCache.Hard < gachaItem.Gacha.GachaCost.Cost)
                {
                    // Requests just the missing amount: a cost of 50 with 20 hard currency held
                    // asks for 30.
                    var iapVc = vcFactory.CreateBuyIapPopupViewController(wireframe, gachaItem.Gacha.GachaCost.Cost - playerCache.Hard, "hard");
                    iapVc.PresentOver(wireframe.CurrentViewController);
                }
                return;
            }
            
            wireframe.PresentGachaResults(gachaItem);
        }   
        
        public override void OnPresent()
        {
            SetupView();
        }

        public override void OnDismiss()
        {
           
        }
    }
}
