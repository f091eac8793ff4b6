using System;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Utils;
using Xunit;

namespace Kart.Tests.Metagame
{
    public class TutorialCacheTests
    {
        [Fact]
        public void StepsAreCompletedInOrderAndKept()
        {
            EnvPlayerPrefs.DeleteKey("tutorialCurrentStep");
            var cupCache = MetagameData.CupCache();
            var gmConfig = MetagameData.GameModesConfig();
            var tutorial = new TutorialCache(cupCache, gmConfig);

            Assert.Equal(MetagameTutorialStep.Upgrade, tutorial.CurrentStep);
            Assert.Throws<Exception>(() => tutorial.CompleteStep(MetagameTutorialStep.Race));

            tutorial.CompleteStep(MetagameTutorialStep.Upgrade);

            Assert.True(tutorial.HasCompletedStep(MetagameTutorialStep.Upgrade));
            Assert.False(tutorial.HasCompletedStep(MetagameTutorialStep.Race));
            Assert.Equal(MetagameTutorialStep.Race, new TutorialCache(cupCache, gmConfig).CurrentStep);

            tutorial.CompleteStep(MetagameTutorialStep.Race);

            Assert.True(tutorial.HasCompletedAllSteps);
            EnvPlayerPrefs.DeleteKey("tutorialCurrentStep");
        }
    }
}
