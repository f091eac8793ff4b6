/*
 * Turns game moments into analytics events: each public method names its event and builds a
 * parameter dictionary, then calls LogEvent, which hands the same id and dictionary to every
 * logger in Loggers. The logger list comes from AnalyticsData's configuration on first use. The
 * two race-finish events share RaceParameters, so both carry the same nine keys.
 */
using System.Collections.Generic;
using BRIBEVEL.Kart.Client.Gameplay;
using BRIBEVEL.Modules.AnalyticsModule;

namespace BRIBEVEL.Kart.Utils.Analytics
{
    /// <summary>
    /// The game's analytics events, each sent to every logger AnalyticsData enables.
    /// </summary>
    public static class AnalyticsUtils
    {
        /// <summary>
        /// Holds the list once built; nothing here resets it, so configuration changes after the
        /// first event are not seen.
        /// </summary>
        private static List<IAnalyticsLogger> loggers;

        /// <summary>
        /// Built on the first event; a native logger is started before its first event.
        /// </summary>
        private static List<IAnalyticsLogger> Loggers
        {
            get
            {
                if (loggers != null)
                {
                    return loggers;
                }

                loggers = new List<IAnalyticsLogger>();
                // A missing logger list in the configuration reads as empty, which leaves no
                // loggers, so every event is dropped without error.
                foreach (var entry in AnalyticsData.Data.AvailableAnalyticsLoggers ?? new List<AnalyticsData.AnalyticsLogger>())
                {
                    if (!entry.Enable)
                    {
                        continue;
                    }

                    // Entries are matched by logger class name; a name matching neither case adds
                    // nothing, and an enabled name listed twice adds two loggers that each get
                    // every event.
                    switch (entry.Logger)
                    {
                        case nameof(ConsoleAnalyticsLogger):
                            loggers.Add(new ConsoleAnalyticsLogger());
                            break;
                        case nameof(TopazAnalyticsLogger):
                            var topaz = new TopazAnalyticsLogger();
                            topaz.Initialize();
                            loggers.Add(topaz);
                            break;
                    }
                }

                return loggers;
            }
        }

        /// <summary>
        /// Events without parameters pass null to each logger; all loggers get the same dictionary
        /// instance for an event.
        /// </summary>
        private static void LogEvent(string eventId, Dictionary<string, object> parameters = null)
        {
            foreach (var logger in Loggers)
            {
                logger.LogEvent(eventId, parameters);
            }
        }

        public static void InitialLoadingStarted()
        {
            LogEvent("InitialLoadingStarted");
        }

        public static void TutorialProgressEvent(string step)
        {
            LogEvent("TutorialProgress", new Dictionary<string, object> { { "step", step } });
        }

        public static void SpentHardCurrency(string placement, string itemId, int amount)
        {
            LogEvent("SpentHardCurrency", new Dictionary<string, object>
            {
                { "placement", placement }, { "itemId", itemId }, { "amount", amount }
            });
        }

        public static void OpenEnergyPopup(int neededEnergy)
        {
            LogEvent("OpenEnergyPopup", new Dictionary<string, object> { { "needed", neededEnergy } });
        }

        public static void CloseEnergyPopup(int neededEnergy)
        {
            LogEvent("CloseEnergyPopup", new Dictionary<string, object> { { "needed", neededEnergy } });
        }

        public static void OpenIapPopup(int neededCurrency)
        {
            LogEvent("OpenIapPopup", new Dictionary<string, object> { { "needed", neededCurrency } });
        }

        public static void CloseIapPopup(int neededCurrency)
        {
            LogEvent("CloseIapPopup", new Dictionary<string, object> { { "needed", neededCurrency } });
        }

        public static void OpenOfferPopup(string offerId)
        {
            LogEvent("OpenOfferPopup", new Dictionary<string, object> { { "offerId", offerId } });
        }

        public static void CloseOfferPopup(string offerId)
        {
            LogEvent("CloseOfferPopup", new Dictionary<string, object> { { "offerId", offerId } });
        }

        /// <summary>
        /// StartRace carries only the track id; the finish events add position, kart CC, time and
        /// metrics.
        /// </summary>
        public static void StartRaceEvent(string trackId)
        {
            LogEvent("StartRace", new Dictionary<string, object> { { "trackId", trackId } });
        }

        public static void FinishQuickRaceEvent(string trackId, int position, int kartCC, float time, KartGameplayMetrics metrics)
        {
            LogEvent("FinishQuickRace", RaceParameters(trackId, position, kartCC, time, metrics));
        }

        /// <summary>
        /// The caller picks the event id; the parameters are the same set FinishQuickRace sends.
        /// </summary>
        public static void FinishRaceEvent(string trackId, int position, int kartCC, float time, KartGameplayMetrics metrics, string eventName)
        {
            LogEvent(eventName, RaceParameters(trackId, position, kartCC, time, metrics));
        }

        /// <summary>
        /// Adds five of the metrics' counters and times after track, position, kart CC and race
        /// time, nine keys in all.
        /// </summary>
        private static Dictionary<string, object> RaceParameters(string trackId, int position, int kartCC, float time, KartGameplayMetrics metrics)
        {
            return new Dictionary<string, object>
            {
                { "trackId", trackId }, { "position", position }, { "kartCC", kartCC }, { "time", time },
                { "wallHits", metrics.WallHits }, { "itemsUsed", metrics.ItemsUsed }, { "coinsCaught", metrics.CoinsCaught },
                { "driftsInitialized", metrics.DriftsInitialized }, { "timeBraking", metrics.TimeBraking }
            };
        }
    }
}
