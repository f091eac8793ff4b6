/*
 * Exposes the main menu's buttons as C# events for its controller and hosts three context panels
 * supplied from outside. Each public On* method raises one event and does nothing when no one is
 * subscribed. The Set* methods move a given panel's transform under its matching holder.
 */
using System;
using BRIBEVEL.Kart.Client.UI.Framework;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.UI.MainMenu {
    public class MainMenuView : MonoBehaviour {
        public event Action RaceButtonAction;
        public event Action QuickRaceButtonAction;
        public event Action KartShopButtonAction;
        public event Action UpgradeButtonAction;
        public event Action GachaButtonAction;
        public event Action TasksButtonAction;
        public ViewUi Ui;
        
        [SerializeField] private RectTransform contextGachaHolder;
        [SerializeField] private RectTransform contextMetaHolder;
        [SerializeField] private RectTransform contextOfferHolder;
        
        /// <summary>
        /// MainMenuViewController anchors tutorial overlays on UpgradeButtonRect and
        /// RaceButtonRect.
        /// </summary>
        public RectTransform UpgradeButtonRect;
        public RectTransform GachaButtonRect;
        public RectTransform RaceButtonRect;
        public KartFeaturedView KartFeaturedView;

        public void OnRaceButton() {
            RaceButtonAction?.Invoke();
        }

        public void OnQuickRaceButton() {
            QuickRaceButtonAction?.Invoke();
        }

        public void OnKartShopButton() {
            KartShopButtonAction?.Invoke();
        }

        public void OnUpgradeButton() {
            UpgradeButtonAction?.Invoke();
        }

        public void OnTasksButton() {
            TasksButtonAction?.Invoke();
        }

        public void OnGachaButton() {
            GachaButtonAction?.Invoke();
        }

        /// <summary>
        /// Dropping subscribers here keeps the destroyed view from holding references to controller
        /// callbacks.
        /// </summary>
        private void OnDestroy() {
            RaceButtonAction = null;
            KartShopButtonAction = null;
            UpgradeButtonAction = null;
            GachaButtonAction = null;
        }

        public void SetContextGacha(ContextGachaView contextGacha) {
            // Passing false keeps the panel's local position, scale and rotation instead of
            // preserving its world placement. Moving it to the first sibling makes it draw beneath
            // any other children of the holder.
            contextGacha.transform.SetParent(contextGachaHolder, false);
            contextGacha.transform.SetAsFirstSibling();
        }

        public void SetContextMetagame(ContextMetagameView contextMeta) {
            contextMeta.transform.SetParent(contextMetaHolder, false);
            contextMeta.transform.SetAsFirstSibling();
        }

        public void SetContextOffer(ContextOfferView contextOffer) {
            contextOffer.transform.SetParent(contextOfferHolder, false);
            contextOffer.transform.SetAsFirstSibling();
        }
    }
}
