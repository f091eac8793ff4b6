using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Utils;
using Xunit;

namespace Kart.Tests.Metagame
{
    public class TutorialCacheTests
    {
        // The step is kept in the player prefs: the next run goes on from the step after the completed one.
        [Fact]
        public void CompletedStepIsKeptForTheNextRun()
        {
            EnvPlayerPrefs.DeleteKey("tutorialCurrentStep");
            var cupCache = MetagameData.CupCache();
            var gmConfig = MetagameData.GameModesConfig();

            new TutorialCache(cupCache, gmConfig).CompleteStep(MetagameTutorialStep.Upgrade);

            Assert.Equal(MetagameTutorialStep.Race, new TutorialCache(cupCache, gmConfig).CurrentStep);
            EnvPlayerPrefs.DeleteKey("tutorialCurrentStep");
        }
    }
}
