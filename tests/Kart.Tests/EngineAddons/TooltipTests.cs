using BRIBEVEL.Kart.Client.UI.Common;
using UnityEngine;
using Xunit;

namespace Kart.Tests.EngineAddons
{
    // The engine stand-in is one player loop for the whole process: tests that step it share this collection.
    [Collection("EngineLoop")]
    public class TooltipTests
    {
        // Frames of 1/32 s, a step that adds up exactly.
        static void Run(int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                EngineLoop.Step(1f / 32f);
            }
        }

        [Fact]
        public void TooltipClosesItselfAfterFiveSecondsOnceItsFadeOutHasEnded()
        {
            var prefab = Placeholder.Create("Tooltip");
            prefab.GetComponent<TooltipView>();
            var parent = new TooltipViewController(prefab);
            var tooltip = new TooltipViewController(prefab);
            var content = tooltip.View.ViewUi.GetComponent<CanvasGroup>();
            bool closed = false;
            tooltip.AfterCloseCallback = () => closed = true;

            parent.PresentViewController(tooltip);
            // The auto close comes at 5 s and starts the 0.1 s fade-out.
            Run(162);

            Assert.False(closed);
            Assert.True(tooltip.View.gameObject.activeSelf);
            Assert.InRange(content.alpha, 0.01f, 0.99f);

            Run(8);

            Assert.True(closed);
            Assert.Equal(0f, content.alpha);
            Assert.False(tooltip.View.gameObject.activeSelf);
            Assert.Same(parent, parent.TopMostViewController);
        }
    }
}
