using Xunit;

namespace Kart.Tests.Start
{
    // The start as the host runs it: the boot scene's AppDelegate through GameInitializer to the main menu.
    [Collection("EngineLoop")]
    public class StartTests
    {
        [Fact]
        public void NewPlayerReachesTheMainMenuAndTheSavedOneAuthenticatesNextTime()
        {
            using var game = new StartedGame();
            var caches = game.Caches;
            Assert.Equal("player-1", caches.PlayerCache.Id);
            Assert.Equal(10000, caches.PlayerCache.Soft);
            Assert.Equal(2, caches.KartCache.Karts.Count);
            Assert.Equal(2, caches.StoreCache.AmountAvailableOffers);
            Assert.Equal(15, caches.TaskCache.GetTaskEvent("task_win").Rank.CurrentPoints);

            // The next run must take the saved player's authenticate path: creating would fail now.
            game.Server.SetError("metagame.playerHandler.create", "KAR-500", "no second account");
            game.Quit();
            game.Start();
            Assert.Equal("player-1", game.Caches.PlayerCache.Id);
            Assert.Equal(2, game.Caches.KartCache.Karts.Count);
        }
    }
}
