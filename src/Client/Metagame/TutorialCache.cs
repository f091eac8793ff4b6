/*
 * Tracks the player's tutorial step, kept in EnvPlayerPrefs under kCurrentStepKey and starting at
 * step 0 when nothing is saved. Steps move forward one at a time through CompleteStep;
 * IsTutorialDone also checks cup records from CupCache and can jump straight to Completed.
 */
using System;
using System.Linq;
using BRIBEVEL.Kart.Utils;
using BRIBEVEL.Kart.Utils.Analytics;

namespace BRIBEVEL.Kart.Client.Metagame {
    public class TutorialCache : MetagameCache {
        readonly CupCache cupCache;
        readonly GameModesConfig gmConfig;

        const string kCurrentStepKey = "tutorialCurrentStep";

        public MetagameTutorialStep CurrentStep { get; private set; }

        public TutorialCache(CupCache cupCache, GameModesConfig gmConfig) {
            this.cupCache = cupCache;
            this.gmConfig = gmConfig;
            CurrentStep = (MetagameTutorialStep)EnvPlayerPrefs.GetInt(kCurrentStepKey, 0);
        }

        /// <summary>
        /// Saves at once, so the step survives a restart.
        /// </summary>
        void SetCurrentStep(MetagameTutorialStep newStep) {
            CurrentStep = newStep;
            EnvPlayerPrefs.SetInt(kCurrentStepKey, (int)CurrentStep);
            EnvPlayerPrefs.Save();
        }

        /// <summary>
        /// Completing a step other than the current one throws by default and is silently ignored
        /// when checkCurrent is false. The new step is saved before the callback and observers run.
        /// </summary>
        public void CompleteStep(MetagameTutorialStep step, bool checkCurrent = true, Action onStepCompletion = null) {
            if (CurrentStep != step) {
                if (checkCurrent) {
                    throw new Exception("Trying to complete step that is not the current step");
                }

                return;
            }

            AnalyticsUtils.TutorialProgressEvent("Complete");

            SetCurrentStep(CurrentStep.Next());

            onStepCompletion?.Invoke();

            NotifyObservers();
        }

        /// <summary>
        /// Relies on enum order: a step counts as done once CurrentStep is later.
        /// </summary>
        public bool HasCompletedStep(MetagameTutorialStep step) {
            return CurrentStep > step;
        }

        public bool HasCompletedAllSteps => CurrentStep == MetagameTutorialStep.Completed;

        public bool IsTutorialDone() {
            var isTutorialSeriesCompleted = gmConfig.SeriesConfig.TutorialSeriesIds.All(id => cupCache.Record.HasCompletedSeries(id, CupStars.One));

            // When all tutorial series have one star and any non-tutorial story cup has one star,
            // the steps are forced to Completed even if some were never finished.
            if (isTutorialSeriesCompleted && !HasCompletedAllSteps && gmConfig.AllStoryCupIdsNonTutorial.Any(id => cupCache.Record.HasCompletedCup(id, CupStars.One))) {
                SetCurrentStep(MetagameTutorialStep.Completed);
                NotifyObservers();
            }

            return isTutorialSeriesCompleted && HasCompletedAllSteps;
        }

        public bool HasFinishedTutorialCup0() {
            // Requires at least one tutorial story cup in config; HasFinishedTutorialCup1 needs
            // two.
            return cupCache.Record.HasCompletedCup(gmConfig.AllStoryCupIdsTutorial[0], CupStars.One);
        }

        public bool HasFinishedTutorialCup1() {
            return cupCache.Record.HasCompletedCup(gmConfig.AllStoryCupIdsTutorial[1], CupStars.One);
        }
    }
}
