/*
 * Drives the game mode menu: each present wires the view's three click events and sets each mode
 * cell from the caches. Story is always open, events need at least three karts, and ranked needs a
 * finished first season. A mode counts as ongoing when the cache holds a matching running cup.
 * Clicks lead to story, to either the running event cup or the events list, and to ranked, which
 * is also blocked below three karts.
 */
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Framework;
using BRIBEVEL.Kart.Utils;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.UI.GameModes
{
    public class GameModesViewController : RootViewController<GameModesView>
    {
        private readonly PlayerCache playerCache;

        private readonly KartCache kartCache;
        private readonly CupCache cupCache;

        public GameModesViewController(GameObject viewPrefab, SceneWireframe wireframe, KartCache kartCache,
            CupCache cupCache, PlayerCache playerCache) : base(viewPrefab, wireframe)
        {
            this.kartCache = kartCache;
            this.cupCache = cupCache;
            this.playerCache = playerCache;
        }

        public void Setup()
        {
        }

        private void SetupView()
        {
            View.StoryButtonClicked += GoToStoryMode;
            View.EventsButtonClicked += OnEventsButton;
            View.RankedButtonClicked += OnRankedButton;
        }

        #region View Setup

        public override void OnPresent()
        {
            SetupView();
            /* Story Button */
            var isStoryOngoing =
                cupCache.IsSPStatusOngoing && cupCache.SinglePlayerCup.Config.Type == CupType.Story;
            var isStoryActive = true;
            View.SetStoryButtonStatus(isStoryActive, isStoryOngoing);

            /* Events Button */
            var isEventsOngoing = cupCache.IsSPStatusOngoing && cupCache.SinglePlayerCup.Config.Type == CupType.Event;
            // Three karts, the same threshold OnRankedButton checks. With two karts the events
            // cell is locked.
            var isEventsActive = kartCache.Karts.Count >= 3;
            View.SetEventsButtonStatus(isEventsActive, isEventsOngoing);

            /* Season Button */
            var isRankedActive = cupCache.Record.HasFinishedFirstSeason;
            // Ranked counts as ongoing whenever the cache holds a ranked cup.
            var isSeasonOngoing = cupCache.RankedCup != null;
            View.SetRankedButtonStatus(isRankedActive, isSeasonOngoing);
        }

        #endregion

        #region GameMode Setup

        public override void OnDismiss()
        {
        }

        public override void OnApplicationFocus(bool focus)
        {
        }

        public override void OnApplicationPause(bool pause)
        {
        }

        #endregion

        #region Cups

        public void GoToStoryMode()
        {
            Wireframe.PresentStory(null);
        }

        private void OnEventsButton()
        {
            // An event cup that is already running is resumed instead of opening the list. This
            // uses the same test that marks the events cell as ongoing.
            if (cupCache.IsSPStatusOngoing && cupCache.SinglePlayerCup.Config.Type == CupType.Event)
            {
                Wireframe.PresentCurrentSPCup(null);
                return;
            }

            Wireframe.PresentEvents(null);
        }

        #endregion

        #region Seasons

        private void OnRankedButton()
        {
            // Checked here as well because the ranked cell is unlocked by season progress, not by
            // kart count.
            if (kartCache.Karts.Count < 3)
            {
                Wireframe.GarageController.ShowFeedbackMessage("You need to unlock 3 karts before trying the ranked mode!");
                return;
            }

            Wireframe.PresentRanked(null);
        }

        #endregion
    }
}
