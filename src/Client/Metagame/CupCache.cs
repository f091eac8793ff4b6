/*
 * Keeps the client's view of cups: one CurrentCupWrapper per cup id in Cups, a CupRecordWrapper of
 * star results, and the ids of the single-player and ranked cups the player is in. Server protos
 * come in through UpdateCup, UpdateRecord and UpdateAvailableCups, which fill Cups and Record, and
 * the first two then notify observers. EnterCup or StartRace sets the current cup id for the cup's
 * type and CurrentCup, and ExitCup clears that id and drops the wrapper. CupRecordWrapper answers
 * progress and lock questions by comparing each cup's stars with the cup lists in GameModesConfig.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRIBEVEL.Kart.Client.Gameplay;
using BRIBEVEL.Kart.Utils;
using BRIBEVEL.Kart.Utils.Analytics;

namespace BRIBEVEL.Kart.Client.Metagame {
    /// <summary>
    /// Pairs a cup id with its latest server proto; the proto may be null for cups known only by
    /// id, and then the proto-backed properties fall back to null, 0 or false.
    /// </summary>
    public class CurrentCupWrapper {
        private readonly GameModesConfig gmConfig;
        private readonly GameplayPlayerProfileFactory pFactory;

        public string CupId;
        public Protos.Cup CupProto;

        /// <summary>
        /// Builds a new list on every read, so changes to it do not reach CupProto.
        /// </summary>
        public List<Protos.KartStatus> KartStatuses => CupProto?.KartsStatus?.ToList();
        public List<Protos.CupResult> CupResults => CupProto?.CupResults?.ToList();
        public List<GameplayPlayerProfile> BotRacers { get; private set; }

        /// <summary>
        /// Looked up again from config on every read by the current CupId, so it follows the id
        /// after Update.
        /// </summary>
        public Cup Config => gmConfig.CupConfig.CupById(CupId);
        public int TrackIndex => CupProto?.TrackIndex ?? 0;
        public string TrackId => Config.TrackId(TrackIndex);
        public bool Active => CupProto?.Active ?? false;
        public string CurrentRaceKartId { get; set; }
        /// <summary>
        /// Reads KartStatuses, so it needs a non-null proto with kart statuses.
        /// </summary>
        public string[] KartIds => KartStatuses.Select(ks => ks.KartId).ToArray();

        public CurrentCupWrapper(GameModesConfig gmConfig, GameplayPlayerProfileFactory pFactory, string cupId, Protos.Cup cup) {
            this.gmConfig = gmConfig;
            this.pFactory = pFactory;
            CupId = cupId;
            CupProto = cup;
        }

        /// <summary>
        /// Takes the id from the proto, so one wrapper can be moved to another cup id.
        /// </summary>
        public void Update(Protos.Cup cup) {
            CupId = cup.CupId;
            CupProto = cup;
        }

        /// <summary>
        /// Replaces the bot profiles as a whole each time, built by the profile factory.
        /// </summary>
        public void UpdateBotRacers(List<Protos.BotRacer> racers) {
            BotRacers = pFactory.CreateBotProfiles(racers);
        }

        /// <summary>
        /// SingleOrDefault returns null when no kart matches and throws when two statuses share an
        /// id.
        /// </summary>
        public Protos.KartStatus GetKartStatus(string kartId) {
            return KartStatuses.SingleOrDefault(k => k.KartId == kartId);
        }

        /// <summary>
        /// Endurance 0 means decommissioned; any other value, including negative, counts as usable.
        /// </summary>
        public bool IsKartDecommissioned(string kartId) {
            return GetKartStatus(kartId).Endurance == 0;
        }
    }

    /// <summary>
    /// Answers progress and lock questions from per-cup star counts; Update must run before any
    /// query, since CupRecords starts unset.
    /// </summary>
    public class CupRecordWrapper {
        private readonly GameModesConfig gmConfig;

        List<CupRecord> CupRecords { get; set; }

        public CupRecordWrapper(GameModesConfig gmConfig) {
            this.gmConfig = gmConfig;
        }

        public void Update(IEnumerable<Protos.Cup> cups) {
            // Replaces all records; a cup with no Progress gets 0 stars.
            CupRecords = cups.Select(c => new CupRecord { Id = c.CupId, Stars = c.Progress?.Stars ?? 0 }).ToList();
        }

        /// <summary>
        /// Adds the cup when it has no record, or else overwrites its stars, so each id keeps one
        /// record.
        /// </summary>
        public void AddCupToRecords(Protos.Cup cup) {
            var cupRecord = CupRecords.SingleOrDefault(c => c.Id == cup.CupId);
            if (cupRecord == null) {
                cupRecord = new CupRecord { Id = cup.CupId };
                CupRecords.Add(cupRecord);
            }
            cupRecord.Stars = cup.Progress.Stars;
        }

        /// <summary>
        /// True once every cup of the "season_summer" season has at least one star.
        /// </summary>
        public bool HasFinishedFirstSeason => HasCompletedSeason("season_summer", CupStars.One);

        public bool HasCompletedSeries(string seriesId, CupStars stars) {
            var cupIds = gmConfig.CupIdsForSeries(seriesId);
            // All is true for an empty series, so a series with no cups counts as completed.
            return cupIds.All(cupId => HasCompletedCup(cupId, stars));
        }

        public bool HasCompletedSeason(string seasonId, CupStars stars) {
            var season = gmConfig.SeasonConfig.SeasonById(seasonId);
            var cupIds = season.CupIds;
            return cupIds.All(cupId => HasCompletedCup(cupId, stars));
        }

        public bool HasCompletedCup(string cupId, CupStars stars) {
            return GetCupStars(cupId) >= stars;
        }

        /// <summary>
        /// Cups with no record count as Zero; stored star counts are cast straight to CupStars, so
        /// the comparison in HasCompletedCup follows the enum's numeric order.
        /// </summary>
        public CupStars GetCupStars(string cupId) {
            var cupRecord = GetCupRecord(cupId);
            if (cupRecord == null) {
                return CupStars.Zero;
            }

            return (CupStars)cupRecord.Stars;
        }

        public bool HasCompletedAllCups(CupStars stars) {
            var cupIds = gmConfig.AllStoryCupIds;
            return cupIds.All(cupId => HasCompletedCup(cupId, stars));
        }

        /// <summary>
        /// Returns the first story cup, in config order, below the given stars; when every cup has
        /// them it returns the last story cup.
        /// </summary>
        public string NextCupIdOrNull(CupStars stars) {
            var cupId = gmConfig.AllStoryCupIds.FirstOrDefault(cupId => !HasCompletedCup(cupId, stars));

            if (!string.IsNullOrEmpty(cupId)) {
                return cupId;
            }
            else {
                return gmConfig.AllStoryCupIds.Last();
            }
        }

        /// <summary>
        /// A cup is locked when it comes after the next cup to play in story order. Example: story
        /// cups a, b, c with a on one star and b on none gives next b; c has index 2 &gt; 1, so it
        /// is locked, while a and b are not. A cup id outside the story list has index -1 and is
        /// never locked.
        /// </summary>
        public bool IsCupLocked(string cupId) {
            var nextCupId = NextCupIdOrNull(CupStars.One);
            if (nextCupId == null) {
                return false;
            }

            var storyCupIds = gmConfig.AllStoryCupIds.ToList();
            return storyCupIds.IndexOf(cupId) > storyCupIds.IndexOf(nextCupId);
        }

        public bool IsSeasonLocked(string seasonId) {
            var season = gmConfig.SeasonConfig.SeasonById(seasonId);
            // A season is locked only when all its cups are, so one open cup opens the season.
            return season.CupIds.All(IsCupLocked);
        }

        public bool IsSeriesLocked(string seriesId) {
            var series = gmConfig.SeriesConfig.SeriesById(seriesId);
            return series.SeasonIds.All(IsSeasonLocked);
        }

        CupRecord GetCupRecord(string cupId) {
            return CupRecords.SingleOrDefault(cr => cr.Id == cupId);
        }
    }

    public class CupCache : MetagameCache {
        private readonly GameModesConfig gmConfig;
        private readonly SeriesConfig seriesConfig;
        private readonly SeasonConfig seasonConfig;
        private readonly GameplayPlayerProfileFactory pFactory;

        public CurrentCupWrapper CurrentCup;

        public CupRecordWrapper Record { get; }
        public Dictionary<string, CurrentCupWrapper> Cups { get; private set; }

        public CurrentCupWrapper SinglePlayerCup =>
            CurrentSpCupId == null || !Cups.ContainsKey(CurrentSpCupId) ? null : Cups[CurrentSpCupId];
        public CurrentCupWrapper RankedCup =>
            CurrentMpCupId == null || !Cups.ContainsKey(CurrentMpCupId) ? null : Cups[CurrentMpCupId];

        bool IsSPStatusNone => SinglePlayerCup == null;
        /// <summary>
        /// Ongoing means the proto is active and tracks remain: with 3 tracks, TrackIndex 2 is
        /// ongoing and TrackIndex 3 is ended.
        /// </summary>
        public bool IsSPStatusOngoing => !IsSPStatusNone && SinglePlayerCup.Active && SinglePlayerCup.TrackIndex < SinglePlayerCup.Config.NumberOfTracks;
        /// <summary>
        /// Ended covers both an inactive cup and one past its last track.
        /// </summary>
        public bool IsSPStatusEnded => !IsSPStatusNone && !IsSPStatusOngoing;

        public string[] AllAvailableRankedCupIds => gmConfig.AllRankedCupIds.ToArray();

        /// <summary>
        /// Set by EnterCup and StartRace, cleared by ExitCup; CurrentMpCupId does the same for
        /// ranked cups.
        /// </summary>
        public string CurrentSpCupId;
        public string CurrentMpCupId;

        public CupCache(GameModesConfig gmConfig, GameplayPlayerProfileFactory pFactory) {
            this.gmConfig = gmConfig;
            this.pFactory = pFactory;
            this.Record = new CupRecordWrapper(gmConfig);
            this.Cups = new Dictionary<string, CurrentCupWrapper>();
        }

        /// <summary>
        /// Creates the wrapper on first sight, then refreshes its proto and rebuilds its bot racers
        /// from the proto before observers are told.
        /// </summary>
        public void UpdateCup(Protos.Cup cup) {

            if (!Cups.ContainsKey(cup.CupId) || Cups[cup.CupId] == null) {
                Cups.Add(cup.CupId, new CurrentCupWrapper(gmConfig, pFactory, cup.CupId, cup));
            }

            Cups[cup.CupId].Update(cup);
            Cups[cup.CupId].UpdateBotRacers(cup.BotRacers.ToList());
            NotifyObservers();
        }

        /// <summary>
        /// Only adds a placeholder wrapper with a null proto; an existing wrapper keeps its proto.
        /// </summary>
        void UpdateCup(string cupId) {
            if (!Cups.ContainsKey(cupId) || Cups[cupId] == null) {
                Cups.Add(cupId, new CurrentCupWrapper(gmConfig, pFactory, cupId, null));
            }
        }

        /// <summary>
        /// Refreshes every cup wrapper first, then rebuilds the star records from the same list, so
        /// both agree before observers run.
        /// </summary>
        public void UpdateRecord(IEnumerable<Protos.Cup> cups) {
            foreach (Protos.Cup c in cups) {
                UpdateCup(c);
            }

            Record.Update(cups);
            NotifyObservers();
        }


        /// <summary>
        /// Example: with MaxPositionToProgress 3, position 3 is enough and position 4 returns true.
        /// </summary>
        public bool IsResultNotEnoughToProgress(string cupId, string playerId, IReadOnlyCollection<RaceResult> results) {
            RaceResult playerRes = results.SingleOrDefault(r => r.PlayerId == playerId);
            // Returns true when the player is missing or placed worse than MaxPositionToProgress.
            return playerRes == null || (playerRes.Position > gmConfig.CupConfig.CupById(cupId).MaxPositionToProgress);
        }

        /// <summary>
        /// A missing cup gets a fresh wrapper with a null proto that is not added to Cups.
        /// </summary>
        public CurrentCupWrapper GetCup(string cupId) {
            if (!Cups.ContainsKey(cupId)) {
                return new CurrentCupWrapper(gmConfig, pFactory, cupId, null);
            }

            return Cups[cupId];
        }

        public Cup GetCupConfig(string cupId) {
            return gmConfig.CupConfig.CupById(cupId);
        }

        /// <summary>
        /// Registers ids without notifying observers.
        /// </summary>
        public void UpdateAvailableCups(Protos.CupIdsResponse res) {
            foreach (var cupId in res.CupIds) {
                UpdateCup(cupId);
            }
        }

        public bool IsCupActive(string cupId) {
            return Cups.ContainsKey(cupId) && Cups[cupId].Active && Cups[cupId].CupProto != null;
        }

        public bool IsCupTutorial(string cupId) {
            return gmConfig.AllStoryCupIdsTutorial.Contains(cupId);
        }

        /// <summary>
        /// The cup's config type picks the slot: Ranked sets the ranked id, any other type the
        /// single-player id. If the id is not in Cups, CurrentCup is a new wrapper that Cups does
        /// not hold.
        /// </summary>
        public void EnterCup(string cupId) {
            if (GetCup(cupId).Config.Type == CupType.Ranked) {
                CurrentMpCupId = cupId;
            } else {
                CurrentSpCupId = cupId;
            }

            CurrentCup = GetCup(cupId);
        }

        /// <summary>
        /// Enters the cup before storing the kart id on the wrapper that GetCup returns.
        /// </summary>
        public void StartRace(string cupId, string kartId) {
            EnterCup(cupId);
            GetCup(cupId).CurrentRaceKartId = kartId;
        }

        /// <summary>
        /// Removing the wrapper makes later GetCup calls return an empty one; CurrentCup is left as
        /// it was.
        /// </summary>
        public void ExitCup(string cupId) {
            if (GetCup(cupId).Config.Type == CupType.Ranked) {
                CurrentMpCupId = null;
            } else {
                CurrentSpCupId = null;
            }

            Cups.Remove(cupId);
        }

        /// <summary>
        /// Only cups present in Cups are checked; each track of a cup with at least one star is
        /// added once, after the tracks open from the start.
        /// </summary>
        public IEnumerable<string> GetRaceTracksUnlocked() {
            var raceTracks = new List<string> { "GREEN", "REDWOOD" }; // Hardcoded tracks unlocked from start.

            foreach (var cupId in Cups.Keys) {
                if (Record.HasCompletedCup(cupId, CupStars.One)) {
                    var cup = GetCupConfig(cupId);
                    for (int i = 0; i < cup.NumberOfTracks; i++) {
                        string trackId = cup.TrackId(i);
                        if (!raceTracks.Contains(trackId)) {
                            raceTracks.Add(trackId);
                        }
                    }
                }
            }

            return raceTracks;
        }
    }
}
