using BRIBEVEL.Kart.Client.UI.Common;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Kart.Tests.Engine
{
    // The engine stand-in is one player loop for the whole process: tests that step it share this collection.
    [Collection("EngineLoop")]
    public class FeedbackMessageViewTests
    {
        static void Run(float seconds)
        {
            for (float t = 0f; t < seconds - 0.001f; t += 0.1f)
            {
                EngineLoop.Step(0.1f);
            }
        }

        [Fact]
        public void LabelFadesOutOnlyAfterTheLastMessageHasShownForItsTime()
        {
            // The view comes from a blank prefab, as the view factory instantiates its prefabs.
            var prefab = Placeholder.Create("FeedbackMessage");
            prefab.GetComponent<FeedbackMessageView>();
            var view = Object.Instantiate(prefab).GetComponent<FeedbackMessageView>();
            var label = view.GetComponentInChildren<Text>();

            view.ShowMessage("Not enough coins");
            Run(1f);
            view.ShowMessage("Kart unlocked");
            Run(1f);

            Assert.Equal("Kart unlocked", label.text);
            Assert.True(label.gameObject.activeSelf);
            Assert.Equal(1f, label.canvasRenderer.GetAlpha());

            Run(1.1f);

            Assert.Equal(0f, label.canvasRenderer.GetAlpha());
        }
    }
}
