/*
 * Wires the results view to the race outcome and to navigation. Setup picks the quick-race or cup
 * display and subscribes the next button to return to the main menu. When the results animation
 * finishes, it presents the victory popup over the current screen if the player won. SetupTryAgain
 * instead turns the button into a retry that runs the caller's action.
 */
using BRIBEVEL.Kart.Client.Gameplay;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Framework;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.UI.Gameplay
{
    public class ResultsViewController : CloseableViewController<ResultsView>
    {
        private readonly SceneWireframe wireframe;
        private readonly CupCache cupCache;
        private readonly GameModesConfig gmConfig;
        private readonly ViewControllerFactory vcFactory;

        public ResultsViewController(GameObject viewPrefab, SceneWireframe wireframe, ViewControllerFactory vcFactory, CupCache cupCache, GameModesConfig gmConfig) : base(viewPrefab)
        {
            this.wireframe = wireframe;
            this.cupCache = cupCache;
            this.gmConfig = gmConfig;
            this.vcFactory = vcFactory;
        }

        public void Setup(GameplayKart player, bool won, bool quickRace, System.Collections.Generic.IReadOnlyCollection<RaceResult> results, RewardMap rewardMap)
        {
            if (quickRace)
            {
                // Quick races use a fixed progress cutoff of 4; cup races read
                // MaxPositionToProgress from the current cup's config.
                View.SetQuickRaceResults(won, results, player.PlayerId, 4);
            }
            else
            {
                View.SetResults(won, results, cupCache.CurrentCup.CupResults, player.PlayerId, gmConfig, gmConfig.CupConfig.CupById(cupCache.CurrentCup.CupId).MaxPositionToProgress);
            }
            View.OnNextAction += NextRaceHandler;
            View.FinishedAnimatingResults += () =>
            {
                if (!won)
                {
                    return;
                }

                var vc = vcFactory.CreateVictoryPopupViewController(wireframe, rewardMap);
                vc.AfterCloseCallback = () => { };
                vc.PresentOver(wireframe.CurrentViewController);
            };
        }

        public void SetupTryAgain(System.Action tryAgain)
        {
            View.SetTryAgain();
            // Added with +=, so if Setup ran earlier on this view, its NextRaceHandler also runs
            // on the same click.
            View.OnNextAction += tryAgain;
        }

        private void NextRaceHandler()
        {
            // Closes the results first, then dismisses the gameplay screen if it is the current
            // one, then opens the main menu through a page transition.
            Close();
            (wireframe.CurrentViewController as GameplayViewController)?.OnDismiss();
            wireframe.PresentPageViewController(() => wireframe.PresentMainMenu(null, null));
        }

        public override void OnPresent()
        {
            // DO NOTHING
        }

        public override void OnDismiss()
        {
            // DO NOTHING
        }
    }
}
