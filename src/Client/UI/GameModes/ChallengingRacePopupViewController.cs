/*
 * Creates the challenging-race popup and binds its buttons to navigation. Upgrade opens the
 * upgrade screen for the equipped kart, store opens the kart shop, cancel closes the popup, and
 * race runs the action the caller passes in. Present and dismiss do no work.
 */
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Framework;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.UI.GameModes
{
    public class ChallengingRacePopupViewController : CloseableViewController<ChallengingRacePopupView>
    {
        private readonly SceneWireframe wireframe;
        private readonly KartCache kartCache;

        public ChallengingRacePopupViewController(GameObject viewPrefab, SceneWireframe wireframe, KartCache kartCache) : base(viewPrefab)
        {
            this.wireframe = wireframe;
            this.kartCache = kartCache;
        }

        public override void OnPresent() { }

        public override void OnDismiss() { }

        /// <summary>
        /// requiredCC goes into the view's recommended slot. The equipped kart id is read when the
        /// button is clicked, not when the popup is set up.
        /// </summary>
        public void SetupChallenging(int currentCC, int requiredCC, System.Action startRaceAction)
        {
            View.SetupChallengingPopup(
                currentCC,
                requiredCC,
                () => wireframe.PresentUpgrade(kartCache.EquippedKartId, null),
                startRaceAction,
                Close
            );
        }

        public void SetupRequired(int currentCC, int requiredCC)
        {
            View.SetupRequiredPopup(
                currentCC,
                requiredCC,
                () => wireframe.PresentUpgrade(kartCache.EquippedKartId, null),
                () => wireframe.PresentKartShop(null),
                Close
            );
        }
    }
}
