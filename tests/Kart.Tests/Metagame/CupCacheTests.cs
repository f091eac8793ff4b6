/*
 * These tests check that CupCache keeps the story record and the ranked and single-player cup
 * slots it is given. Each test starts from MetagameData.CupCache(), and the Cup helper builds the
 * protocol cups it feeds in.
 */
using BRIBEVEL.Kart.Client.Metagame;
using Cup = Protos.Cup;
using CupProgress = Protos.CupProgress;
using Xunit;

namespace Kart.Tests.Metagame
{
    public class CupCacheTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own fresh cache.
        /// </summary>
        readonly CupCache cupCache = MetagameData.CupCache();

        /// <summary>
        /// A null stars value leaves Progress unset, and the record reads such a cup as zero stars.
        /// </summary>
        static Cup Cup(string id, int? stars, bool active = false)
        {
            var cup = new Cup { CupId = id, Active = active };
            if (stars.HasValue)
            {
                cup.Progress = new CupProgress { Stars = stars.Value };
            }
            return cup;
        }

        [Fact]
        public void RecordsDecideTheNextStoryCup()
        {
            cupCache.UpdateRecord(new[] { Cup("c_t0", 3), Cup("c_t1", null) });

            Assert.True(cupCache.Record.HasCompletedCup("c_t0", CupStars.Three));
            Assert.Equal(CupStars.Zero, cupCache.Record.GetCupStars("c_t1"));
            // c_t1 has no stars, so it is the next cup to reach one star, and c1 stays locked
            // behind it.
            Assert.Equal("c_t1", cupCache.Record.NextCupIdOrNull(CupStars.One));
            Assert.True(cupCache.Record.IsCupLocked("c1"));

            // With c_t1 at one star, the tutorial series is done at One but not at Two, which
            // unlocks c1 and moves the next cup to it.
            cupCache.Record.AddCupToRecords(Cup("c_t1", 1));

            Assert.True(cupCache.Record.HasCompletedSeries("tutorial", CupStars.One));
            Assert.False(cupCache.Record.HasCompletedSeries("tutorial", CupStars.Two));
            Assert.Equal("c1", cupCache.Record.NextCupIdOrNull(CupStars.One));
            Assert.False(cupCache.Record.IsCupLocked("c1"));
            Assert.True(cupCache.Record.IsCupLocked("c2"));
        }

        [Fact]
        public void AddedRecordOverwritesTheStars()
        {
            cupCache.UpdateRecord(new[] { Cup("c1", 3) });

            // Adding a cup that is already in the record replaces its stars, so c1 goes from three
            // to one.
            cupCache.Record.AddCupToRecords(Cup("c1", 1));
            cupCache.Record.AddCupToRecords(Cup("c2", 2));

            Assert.Equal(CupStars.One, cupCache.Record.GetCupStars("c1"));
            Assert.Equal(CupStars.Two, cupCache.Record.GetCupStars("c2"));
        }

        [Fact]
        public void RankedAndSinglePlayerCupsKeepSeparateSlots()
        {
            cupCache.UpdateCup(Cup("r1", null, active: true));
            cupCache.UpdateCup(Cup("c1", null, active: true));

            // EnterCup fills the ranked slot and StartRace fills the single-player slot and
            // records the race kart, so CurrentCup here is c1.
            cupCache.EnterCup("r1");
            cupCache.StartRace("c1", "kart_7");

            Assert.Equal("r1", cupCache.RankedCup.CupId);
            Assert.Equal("c1", cupCache.SinglePlayerCup.CupId);
            Assert.Equal("kart_7", cupCache.CurrentCup.CurrentRaceKartId);
            Assert.True(cupCache.IsSPStatusOngoing);

            // ExitCup clears only the single-player slot; the ranked cup stays.
            cupCache.ExitCup("c1");

            Assert.Null(cupCache.SinglePlayerCup);
            Assert.False(cupCache.IsCupActive("c1"));
            Assert.Equal("r1", cupCache.RankedCup.CupId);
        }
    }
}
