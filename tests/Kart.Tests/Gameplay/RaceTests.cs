using System.Collections.Generic;
using System.Linq;
using BRIBEVEL.Kart.Client.Gameplay;
using BRIBEVEL.Kart.Client.Metagame;
using UnityEngine;
using Xunit;

namespace Kart.Tests.Gameplay
{
    [Collection("EngineLoop")]
    public class RaceTests
    {
        const float Frame = 0.02f;

        /// <summary>
        /// A quick race on the round track: RaceController counts down, then both karts drive
        /// laps along the waypoints under their AI handlers (the player's kart as in the tutorial
        /// race). The bot's kart is worn to half its endurance, so it is slower.
        /// </summary>
        [Fact]
        public void PlayerFinishingItsLapsEndsTheRaceWithTheRankedResults()
        {
            using var setup = new RaceSetup();
            var player = setup.CreateKart("player", 1, false);
            var bot = setup.CreateKart("bot", 2, true);
            bot.PhysicsAttributes.SetEndurancePercentage(50f);
            foreach (var kart in new[] { player, bot })
            {
                kart.gameObject.AddComponent<AIItemHandler>().AssetsConfig = setup.AssetsConfig;
                kart.gameObject.AddComponent<AIInputHandler>().Controllable = kart.GetComponent<KartPhysics>();
            }

            var cameraPrefab = Placeholder.Create("CameraManager");
            cameraPrefab.GetComponent<CameraManager>();
            var race = new GameObject("RaceController").AddComponent<RaceController>();
            race.MaxLaps = 2;
            race.TrackId = "GREEN";
            race.FinishLine = setup.FinishLine;
            race.CameraManager = Object.Instantiate(cameraPrefab).GetComponent<CameraManager>();
            race.InjectDependencies(true, new RaceClientLocal(), setup.AssetsConfig);
            setup.FinishLine.KartCompletedLap += race.KartCompletedLap;
            race.Karts = new List<GameplayKart> { player, bot };
            Object.Destroy(cameraPrefab);

            var lapsAtHalfway = -1;
            var playerAheadAtHalfway = false;
            IReadOnlyCollection<RaceResult> results = null;
            race.RaceFinishedResults += (unlock, quickRace, raceResults, rewards) => results = raceResults;
            for (var frame = 0; results == null && frame < 60 / Frame; frame++)
            {
                EngineLoop.Step(Frame);
                if (lapsAtHalfway < 0 && player.WayPointHandler.TraveledWaypoints == 24)
                {
                    lapsAtHalfway = player.Laps;
                    playerAheadAtHalfway = player.Position == 1 && bot.Position == 2;
                }
            }

            // Half way, the player was on its second lap and ranked ahead.
            Assert.Equal(1, lapsAtHalfway);
            Assert.True(playerAheadAtHalfway);
            Assert.NotNull(results);
            Assert.True(player.FinishedRace);
            Assert.Equal(2, player.Laps);
            Assert.False(bot.FinishedRace);
            Assert.True(bot.Laps < 2);

            // The player's time is its finish; the unfinished bot gets one a tenth longer than
            // the race's time when it ended.
            var ranked = results.ToList();
            Assert.Equal(new[] { "player", "bot" }, ranked.Select(r => r.PlayerId));
            Assert.Equal(new[] { 1, 2 }, ranked.Select(r => r.Position));
            Assert.True(ranked[0].Time > 20f && ranked[0].Time < ranked[1].Time);
            Assert.Equal(ranked[0].Time * 1.1f, ranked[1].Time, 0.01f);
            Assert.Equal(1000, ranked[0].Endurance);
            Assert.Equal(50, ranked[1].Endurance);
        }
    }
}
