using System;
using BRIBEVEL;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Utils;
using Google.Protobuf.WellKnownTypes;
using SimpleJson;
using Xunit;

namespace Kart.Tests.Core
{
    // PlayerCache reads the time through AppDateTime, a manager on the shared player loop.
    [Collection("EngineLoop")]
    public class TimeFormatterTests
    {
        // PlayerCache writes the energy start date as UTC text and reads it back through
        // TimeFormatter; the energy then recharges one unit per elapsed 600 s since that date.
        [Fact]
        public void EnergyRechargesFromTheDateReadBack()
        {
            var config = new PlayerConfig(("{\"maxEnergy\": [10], \"energyRefreshDuration\": 600, \"energyRefillCost\": {\"hard\": 20}," +
                " \"xpToLevelUp\": [], \"levelUpRewards\": []}").ToJson<JsonObject>());
            var cache = new PlayerCache(new Player(), config);
            var start = AppDateTime.UtcNow - TimeSpan.FromSeconds(1500);

            cache.UpdateCache(new Protos.Player
            {
                Level = 1,
                Energy = new Protos.Energy { Energy_ = 1, StartDate = Timestamp.FromDateTime(start) },
                Accounts = new Protos.Accounts()
            });

            Assert.Equal(3, cache.Energy);
            Assert.Equal(start.AddSeconds(600 * 9), cache.EnergyFullRechargeTime, TimeSpan.FromSeconds(1));
        }
    }
}
