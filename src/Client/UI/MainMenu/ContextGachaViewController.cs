/*
 * Picks which gacha the main-menu gacha shortcut shows and keeps its view current. A gacha that
 * can be opened wins; otherwise the timed gacha whose availability time is nearest to now is
 * shown. The view calls RequestUpdate every other frame, which re-picks the item, swaps the sprite
 * only when the gacha id changes, and shows either the ready panel or a countdown. A click opens
 * the gacha when it can be opened, and otherwise the store's IAP tab.
 */
namespace BRIBEVEL.Kart.Client.UI.MainMenu
{
    using System;
    using System.Linq;
    using BRIBEVEL.Kart.Client.Metagame;
    using BRIBEVEL.Kart.Client.UI.Framework;
    using BRIBEVEL.Kart.Client.UI.Store;
    using BRIBEVEL.Kart.Utils;
    using UnityEngine;

    public class ContextGachaViewController : ViewController<ContextGachaView>, IDataProvider
    {
        private readonly SceneWireframe wireframe;
        private readonly PlayerCache playerCache;
        private readonly GachaCache gachaCache;
        private readonly AssetsConfig assetsConfig;

        /// <summary>
        /// Item currently shown; null until OnPresent first sets it.
        /// </summary>
        private GachaItem contextGachaItem;

        public ContextGachaViewController(
            GameObject viewPrefab,
            SceneWireframe wireframe,
            PlayerCache playerCache,
            GachaCache gachaCache,
            AssetsConfig assetsConfig) : base(viewPrefab)
        {
            this.wireframe = wireframe;
            this.playerCache = playerCache;
            this.gachaCache = gachaCache;
            this.assetsConfig = assetsConfig;
        }

        public override void OnPresent()
        {
            // The item is chosen before the view receives this controller as its provider, so
            // RequestUpdate never meets a null item.
            this.SetContextGachaItem(this.GetCurrentContextGachaItem());
            this.View.Setup(this, this.ClickedCallback);
        }

        public override void OnDismiss() { }

        private void SetContextGachaItem(GachaItem gachaItem)
        {
            // On the first call the field is null, so the ids don't match and the sprite is set.
            // Later calls replace the sprite and replay the punch only when the id differs.
            if (this.contextGachaItem?.Gacha.Id == gachaItem.Gacha.Id)
            {
                return;
            }

            this.contextGachaItem = gachaItem;
            this.View.SetGachaImage(this.assetsConfig.MetagameItems.GetItemSprite(this.contextGachaItem.Gacha.Id));
        }

        private GachaItem GetCurrentContextGachaItem()
        {
            // Timed gachas are checked before fragment gachas. The first one that CanOpen accepts
            // with the player's soft and hard currency wins.
            foreach (var openableGachaId in this.gachaCache.GetTimedGachas().Select(g => g.Id)
                .Concat(this.gachaCache.GetFragmentGachas().Select(g => g.Id)).ToArray())
            {
                if (this.gachaCache.CanOpen(this.gachaCache.GetGachaItem(openableGachaId), this.playerCache.Soft, this.playerCache.Hard))
                {
                    return this.gachaCache.GetGachaItem(openableGachaId);
                }
            }

            var now = AppDateTime.UtcNow;
            // The distance is absolute, so past times count too. With now at 12:00, items at 11:50
            // and 12:30 are 10 and 30 minutes away, so 11:50 is chosen. First needs at least one
            // timed gacha.
            return this.gachaCache.GetTimedGachas()
                .Select(timedGacha => this.gachaCache.GetGachaItem(timedGacha.Id))
                .OrderBy(t => Math.Abs((t.TimeToBeAvailable - now).Ticks)).First();
        }

        private void ClickedCallback()
        {
            if (this.gachaCache.CanOpen(this.contextGachaItem, this.playerCache.Soft, this.playerCache.Hard))
            {
                this.wireframe.PresentGachaResults(this.contextGachaItem);
                return;
            }

            this.wireframe.PresentStore(StoreViewController.StoreTab.Iap);
        }

        void IDataProvider.RequestUpdate()
        {
            this.SetContextGachaItem(this.GetCurrentContextGachaItem());

            if (this.gachaCache.CanOpen(this.contextGachaItem, this.playerCache.Soft, this.playerCache.Hard))
            {
                this.View.SetReadyVisible();
            }
            else
            {
                // The countdown text is the item's TimeToBeAvailable converted to epoch and
                // formatted.
                this.View.SetTimerText(TimeFormatter.FormatDuration(this.contextGachaItem.TimeToBeAvailable.ToEpoch()));
                this.View.SetTimerVisible();
            }
        }
    }
}
