/*
 * Parses the game-modes JSON into cups, seasons and series, plus per-position race points and
 * per-level kart limits. Series list season ids and seasons list cup ids, so GameModesConfig
 * resolves cup ids by walking from series to seasons to cups, and answers the reverse lookups by
 * linear search. Each Cup carries its tracks, energy cost, requirements, reward maps and an end
 * time worked out from a repeating availability cycle when it is built. CupConfig, SeasonConfig
 * and SeriesConfig each hold an array built from the values of one JSON object and find entries by
 * id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRIBEVEL.Kart.Utils;

namespace BRIBEVEL.Kart.Client.Metagame
{
    public class Track
    {
        public string TrackName { get; }
        public int Laps { get; }

        public Track(SimpleJson.JsonObject obj)
        {
            this.TrackName = obj.Get<string>("name");
            this.Laps = obj.Get<int>("laps");
        }
    }

    /// <summary>
    /// A null object leaves PreviousCups null and MinimumTeamCC 0; Cup passes an empty object when
    /// "requirements" is missing, which gives an empty PreviousCups instead.
    /// </summary>
    public class CupRequirements
    {
        public string[] PreviousCups;
        public int MinimumTeamCC;

        public CupRequirements(SimpleJson.JsonObject obj)
        {
            if (obj == null)
            {
                return;
            }

            // Each array element is turned into text with ToString.
            this.PreviousCups = obj.GetWithDefault<SimpleJson.JsonArray>("cups", new SimpleJson.JsonArray()).Select(t => t.ToString()).ToArray();
            this.MinimumTeamCC = obj.GetWithDefault<int>("teamCC", 0);
        }
    }

    public class Cup
    {
        private readonly Track[] tracks;

        public int NumberOfTracks
        {
            get
            {
                return this.tracks.Length;
            }
        }

        public string Id { get; }

        public string TaskId { get; }

        public CupType Type { get; private set; }

        public int EnergyCostPerRace { get; }

        public int CCRecommended { get; }

        public CupRequirements CupRequirements { get; }

        public RewardMap Rewards { get; }

        public DateTime EndDateTime { get; }

        public Cup(SimpleJson.JsonObject data)
        {
            this.Id = data.Get<string>("id");
            // Parsing ignores case; a type string that matches no CupType leaves type at
            // default(CupType).
            Enum.TryParse(data.Get<string>("type"), true, out CupType type);
            this.Type = type;
            // The as cast passes null to Track for any element that is not a JSON object.
            this.tracks = data.Get<SimpleJson.JsonArray>("tracks").Select(t => new Track(t as SimpleJson.JsonObject)).ToArray();
            this.EnergyCostPerRace = data.Get<int>("energyCostPerRace");
            this.CCRecommended = data.Get<int>("ccRecommended");
            this.CupRequirements = new CupRequirements(data.GetWithDefault<SimpleJson.JsonObject>("requirements", new SimpleJson.JsonObject()));

            // Counts the reward entries, e.g. three entries give 3; falls back to 4 only when Get
            // returns null.
            this.MaxPositionToProgress = data.Get<SimpleJson.JsonArray>("rewards")?.Count ?? 4;
            // The first reward entry is the track win reward; a missing or empty "rewards" gives
            // an empty map.
            this.TrackFirstPlaceRewards = ((SimpleJson.JsonObject)data.GetWithDefault<SimpleJson.JsonArray>("rewards", null)?.FirstOrDefault())?.ToRewardMap().ToItemAmountMap() ?? new ItemAmountMap();
            // Regular and flawless rewards are single objects rather than arrays, and each falls
            // back to an empty map when absent.
            this.RegularRewards = data.GetWithDefault<SimpleJson.JsonObject>("regularReward", null)?.ToRewardMap().ToItemAmountMap() ?? new ItemAmountMap();
            this.FlawlessRewards = data.GetWithDefault<SimpleJson.JsonObject>("flawlessReward", null)?.ToRewardMap().ToItemAmountMap() ?? new ItemAmountMap();
            // Worked out once from the current clock; the value is not recomputed later.
            this.EndDateTime = CupEndDate(data);
            this.TaskId = data.GetWithDefault<string>("task", null);
        }

        /// <summary>
        /// The index is zero-based and must be below NumberOfTracks, or the array access throws.
        /// </summary>
        public string TrackId(int index)
        {
            return this.tracks[index].TrackName;
        }

        public int TrackLaps(int index)
        {
            return this.tracks[index].Laps;
        }
          
        /// <summary>
        /// Without "startDate" returns default(DateTime). Otherwise the cup repeats every
        /// availableDuration + unavailableDuration seconds from startDate, and the end is the
        /// current cycle's start plus availableDuration, e.g. 3600 available, 1800 unavailable and
        /// 7000 s since start give 7000 % 5400 = 1600, so now − 1600 + 3600 = now + 2000 s. Before
        /// startDate the seconds are negative and the result is startDate plus availableDuration.
        /// </summary>
        private DateTime CupEndDate(SimpleJson.JsonObject data)
        {
            if(!data.ContainsKey("startDate"))
            {
                return default;
            }

            DateTime startTime = TimeFormatter.ParseStringDate(data.GetWithDefault<string>("startDate", null));
            int availableDuration = data.Get<int>("availableDuration");
            int unavailableDuration = data.Get<int>("unavailableDuration");
            int totalDuration = availableDuration + unavailableDuration;
            double secondsSinceStart = AppDateTime.UtcNow.Subtract(startTime).TotalSeconds;

            if(secondsSinceStart > totalDuration)
            {
                secondsSinceStart %= totalDuration;
            }

            var endDateTime = AppDateTime.UtcNow.Subtract(TimeSpan.FromSeconds(secondsSinceStart));

            return endDateTime.Add(TimeSpan.FromSeconds(availableDuration));
        }

        public int MaxPositionToProgress { get; }

        public ItemAmountMap TrackFirstPlaceRewards { get; }

        public ItemAmountMap RegularRewards { get; }

        public ItemAmountMap FlawlessRewards { get; }

    }

    /// <summary>
    /// The "cups" array keeps its order; the as cast turns non-string elements into null.
    /// </summary>
    public class Season
    {
        public string Id { get; }
        public string[] CupIds { get; }


        public Season(SimpleJson.JsonObject data)
        {
            this.Id = data.Get<string>("id");
            this.CupIds = data.Get<SimpleJson.JsonArray>("cups").Select(cupId => cupId as string).ToArray();
        }
    }

    public class Series
    {
        public string Id { get; }

        public string[] SeasonIds { get; }

        public SeriesType Type { get; }

        public Series(SimpleJson.JsonObject data)
        {
            this.Id = data.Get<string>("id");
            this.SeasonIds = data.Get<SimpleJson.JsonArray>("seasons").Select(seasonId => seasonId as string).ToArray();
            this.Type = ConvertStringToSeriesType(data.Get<string>("type"));
        }

        /// <summary>
        /// Matching is case-sensitive, and any unrecognized or null type falls back to Story.
        /// </summary>
        private static SeriesType ConvertStringToSeriesType(string type)
        {
            switch(type)
            {
                case "tutorial":
                    return SeriesType.Tutorial;
                case "event":
                    return SeriesType.Event;
                case "story":
                    return SeriesType.Story;
                default:
                    return SeriesType.Story;
            }
        }
    }

    public class GameModesConfig
    {
        public CupConfig CupConfig { get; }
        public SeasonConfig SeasonConfig { get; }
        public SeriesConfig SeriesConfig { get; }

        /// <summary>
        /// Index 0 holds the points for first place.
        /// </summary>
        private readonly int[] pointsPerPosition;
        /// <summary>
        /// Index 0 holds the limit for player level 1.
        /// </summary>
        private readonly int[] maxKartsPerLevel;

        public GameModesConfig(SimpleJson.JsonObject data)
        {
            this.CupConfig = new CupConfig(data.Get<SimpleJson.JsonObject>("cups"));
            this.SeasonConfig = new SeasonConfig(data.Get<SimpleJson.JsonObject>("seasons"));
            this.SeriesConfig = new SeriesConfig(data.Get<SimpleJson.JsonObject>("series"));

            this.pointsPerPosition = data.Get<SimpleJson.JsonArray>("pointsPerPosition").Select(i => Convert.ToInt32(i)).ToArray();
            this.maxKartsPerLevel = data.Get<SimpleJson.JsonArray>("maxKarts").Select(i => Convert.ToInt32(i)).ToArray();
        }

        public string[] AllStoryCupIdsNonTutorial
        {
            get { return CupIdsForSeriesIds(this.SeriesConfig.StorySeriesIds); }
        }

        public string[] AllStoryCupIdsTutorial
        {
            get { return CupIdsForSeriesIds(this.SeriesConfig.TutorialSeriesIds); }
        }

        /// <summary>
        /// Tutorial cups come first, then story cups, each in series order.
        /// </summary>
        public string[] AllStoryCupIds
        {
            get { return this.CupIdsForSeriesIds(this.SeriesConfig.TutorialSeriesIds).Concat(this.CupIdsForSeriesIds(this.SeriesConfig.StorySeriesIds)).ToArray(); }
        }

        public string[] AllEventCupIds
        {
            get { return CupIdsForSeriesIds(this.SeriesConfig.EventSeriesIds); }
        }

        /// <summary>
        /// Ranked cups are selected by cup type, not through series.
        /// </summary>
        public string[] AllRankedCupIds
        {
            get { return this.CupConfig.CupByType(CupType.Ranked); }
        }

        /// <summary>
        /// Concatenates in the given series order and keeps duplicates if a cup sits in several
        /// seasons.
        /// </summary>
        public string[] CupIdsForSeriesIds(string[] seriesIds)
        {
            List<string> cupIds = new List<string>();
            foreach(string seriesId in seriesIds)
            {
                cupIds.AddRange(this.CupIdsForSeries(seriesId));
            }
            return cupIds.ToArray();
        }

        public string[] CupIdsForSeries(string seriesId)
        {
            List<string> cupIds = new List<string>();
            // An unknown series id makes SeriesById return null and this loop throw
            // NullReferenceException; an unknown season id fails the same way at season.CupIds.
            foreach(string seasonId in this.SeriesConfig.SeriesById(seriesId).SeasonIds)
            {
                Season season = this.SeasonConfig.SeasonById(seasonId);
                cupIds.AddRange(season.CupIds);
            }
            return cupIds.ToArray();
        }

        /// <summary>
        /// Level 1 reads index 0; level 0 or a level beyond the array length throws
        /// IndexOutOfRangeException.
        /// </summary>
        public int GetMaxKarts(int playerLevel)
        {
            return this.maxKartsPerLevel[playerLevel - 1];
        }

        /// <summary>
        /// Positions are 1-based: with points [10, 8, 6], position 2 gives 8 and position 4 gives
        /// 0. A position of 0 or below passes the check and throws on the index.
        /// </summary>
        public int GetRacePoints(int position)
        {
            if(position <= this.pointsPerPosition.Length)
            {
                return this.pointsPerPosition[position - 1];
            }
            return 0;
        }

        /// <summary>
        /// Returns the first series in array order whose cups include cupId, or an empty string;
        /// each step rebuilds that series' cup list.
        /// </summary>
        public string SeriesIdForCup(string cupId)
        {
            foreach(string seriesId in this.SeriesConfig.AllSeriesIds)
            {
                if(this.CupIdsForSeries(seriesId).Contains(cupId))
                {
                    return seriesId;
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// Returns the first season in array order that lists cupId, or an empty string when none
        /// does.
        /// </summary>
        public string SeasonIdForCup(string cupId)
        {
            foreach(string seasonId in this.SeasonConfig.SeasonsIds)
            {
                if(this.SeasonConfig.SeasonById(seasonId).CupIds.Contains(cupId))
                {
                    return seasonId;
                }
            }

            return String.Empty;
        }
    }

    /// <summary>
    /// The JSON object's keys are not used; CupById matches each cup's own "id" field.
    /// </summary>
    public class CupConfig
    {
        private readonly Cup[] cups;

        public CupConfig(SimpleJson.JsonObject data)
        {
            this.cups = data.Select(c => new Cup(c.Value as SimpleJson.JsonObject)).ToArray();
        }

        /// <summary>
        /// Returns null when no cup matches; two cups sharing an id make SingleOrDefault throw
        /// InvalidOperationException.
        /// </summary>
        public Cup CupById(string cupId)
        {
            return this.cups.SingleOrDefault(c => c.Id == cupId);
        }

        public string[] CupByType(CupType cupType)
        {
            return this.cups.Where(c => c.Type == cupType).Select(c => c.Id).ToArray();
        }
    }

    public class SeasonConfig
    {
        private readonly Season[] seasons;

        /// <summary>
        /// As with cups, lookups match each season's "id" field rather than its JSON key.
        /// </summary>
        public SeasonConfig(SimpleJson.JsonObject data)
        {
            this.seasons = data.Select(s => new Season(s.Value as SimpleJson.JsonObject)).ToArray();
        }

        public string[] SeasonsIds
        {
            get { return this.seasons.Select(sr => sr.Id).ToArray(); }
        }

        public Season SeasonById(string seasonsId)
        {
            return this.seasons.SingleOrDefault(c => c.Id == seasonsId);
        }
    }

    public class SeriesConfig
    {
        private readonly Series[] series;

        /// <summary>
        /// As with cups, lookups match each series' "id" field rather than its JSON key.
        /// </summary>
        public SeriesConfig(SimpleJson.JsonObject data)
        {
            this.series = data.Select(s => new Series(s.Value as SimpleJson.JsonObject)).ToArray();
        }

        public string[] TutorialSeriesIds
        {
            // Keeps the order of the series array.
            get { return this.series.Where(sr => sr.Type == SeriesType.Tutorial).Select(sr => sr.Id).ToArray(); }
        }

        public string[] StorySeriesIds
        {
            get { return this.series.Where(sr => sr.Type == SeriesType.Story).Select(sr => sr.Id).ToArray(); }
        }

        public string[] EventSeriesIds
        {
            get { return this.series.Where(sr => sr.Type == SeriesType.Event).Select(sr => sr.Id).ToArray(); }
        }

        public string[] AllSeriesIds
        {
            get { return this.series.Select(sr => sr.Id).ToArray(); }
        }

        public Series SeriesById(string seriesId)
        {
            return this.series.SingleOrDefault(c => c.Id == seriesId);
        }
    }
}
