/*
 * Keeps the main-menu offer button in step with the store cache and opens the store's Offer tab
 * when clicked. While an offer is available, each refresh from the view shows the panel with the
 * countdown of the offer that expires next. Otherwise the panel is hidden.
 */
namespace BRIBEVEL.Kart.Client.UI.MainMenu
{
    using BRIBEVEL.Kart.Client.Metagame;
    using BRIBEVEL.Kart.Client.UI.Framework;
    using BRIBEVEL.Kart.Client.UI.Store;
    using BRIBEVEL.Kart.Utils;
    using UnityEngine;

    public class ContextOfferViewController : ViewController<ContextOfferView>, IDataProvider
    {
        private readonly SceneWireframe wireframe;
        private readonly StoreCache storeCache;

        public ContextOfferViewController(
            GameObject viewPrefab,
            SceneWireframe wireframe,
            StoreCache storeCache) : base(viewPrefab)
        {
            this.wireframe = wireframe;
            this.storeCache = storeCache;
        }

        public override void OnPresent()
        {
            this.View.Setup(this, this.ClickedCallback);
        }

        public override void OnDismiss() { }

        private void ClickedCallback()
        {
            this.wireframe.PresentStore(StoreViewController.StoreTab.Offer);
        }

        void IDataProvider.RequestUpdate()
        {
            if (this.storeCache.HasOfferAvailable)
            {
                this.View.SetViewEnabled(true);
                // The countdown comes from NextExpiringOffer.ExpiresAt converted to DateTime and
                // then epoch. It is read only when HasOfferAvailable is true.
                this.View.SetTimerText(TimeFormatter.FormatDuration(this.storeCache.NextExpiringOffer.ExpiresAt.ToDateTime().ToEpoch()));
            }
            else
            {
                this.View.SetViewEnabled(false);
            }
        }
    }
}
