/*
 * Keeps a game-wide UTC clock that is corrected by an offset learned from a network time source.
 * Awake restores a saved offset only if the date detector reports no date change since the last
 * validation. Start, and every resume that finds the time unvalidated, starts an NTP and an HTTP
 * sync together, and Update polls until either clock is ready, preferring NTP. While the time is
 * not validated, UtcNow returns the last saved valid time, which does not advance. That time is
 * kept in PlayerPrefs and is refreshed on pause, on resume and every ten minutes while validated.
 */
using System;
using BRIBEVEL.Core.Ntp;
using UnityEngine;

namespace BRIBEVEL
{
    /// <summary>
    /// Provides an 'NtpClock' deletage for the rest of the game.
    /// </summary>
    public class AppDateTime : AutoCreateManager<AppDateTime>
    {
        /// <summary>
        /// Server time minus device UTC, added to DateTime.UtcNow while validated. Example: server
        /// 12:00:05 with device 12:00:00 gives +5 s.
        /// </summary>
        TimeSpan serverOffset = TimeSpan.Zero;
        NtpClock ntpClock;
        HTTPClock httpClock;
        DateChangedDetector dateChangedDetector;
        /// <summary>
        /// True from SyncClock until the first Update that finds either clock ready.
        /// </summary>
        bool waitingClock = false;

        const string appDateTimeServerOffset = "AppDateTimeServerOffset";
        const string latestValidTimeKey = "AppDateTime_LatestValidTime";
        /// <summary>
        /// Update saves the last valid time again once the corrected clock is more than this many
        /// minutes past it.
        /// </summary>
        const double lastValidTimeThreshold = 10; // In minutes

        /// <summary>
        /// Caches the stored value so PlayerPrefs is read and parsed at most once.
        /// </summary>
        DateTime? latestValidTimeCache;

        bool validatedCache;

        public static event Action<bool> OnValidationChanged;

        public static DateTime UtcNow
        {
            get
            {
                // The inherited Instance getter creates the manager on demand, so this fallback is
                // reached when creation is skipped after quit has begun.
                if (Instance == null)
                {
                    return DateTime.UtcNow;
                }

                return Instance.GetUtcNow();
            }
        }

        public static bool Invalid => !Validated;

        bool _validated
        {
            get => validatedCache;
            // The event fires before the cache is updated, so a handler that reads Validated still
            // sees the old state.
            set
            {
                if (value != validatedCache)
                {
                    OnValidationChanged?.Invoke(value);
                }

                validatedCache = value;
            }
        }
        public static bool Validated => Instance._validated || !IsEnabled;

        const string _validationIsEnableKey = "AppDateTime_IsEnabled";
        public static bool IsEnabled
        {
            // The getter returns true and the setter only persists through IsEnabledInternal.
            get => true;
            set => Instance.IsEnabledInternal = value;
        }

        public static HTTPClock HttpClock => Instance.httpClock;
        public static NtpClock NtpClock => Instance.ntpClock;

        DateTime LastValidTime
        {
            get
            {
                if (latestValidTimeCache != null)
                {
                    return latestValidTimeCache.Value;
                }

                string latestValidStringTime = PlayerPrefs.GetString(latestValidTimeKey);

                // With no stored value, the device time is used and cached but not written back.
                if (string.IsNullOrEmpty(latestValidStringTime))
                {
                    latestValidTimeCache = DateTime.UtcNow;
                }
                else
                {
                    if (DateTime.TryParse(latestValidStringTime, out var latestValidTime))
                    {
                        // Converts whatever Kind the parse produced into a UTC-kind value.
                        latestValidTimeCache = latestValidTime.ToLocalTime().ToUniversalTime();
                    }
                }

                return latestValidTimeCache.Value;
            }

            set
            {
                // The "O" round-trip format keeps full precision and the UTC marker for the parse
                // above.
                PlayerPrefs.SetString(latestValidTimeKey, value.ToString("O"));
                latestValidTimeCache = value;
            }
        }

        /// <summary>
        /// Needs to be post with 0 to prepend initialization in the execution order routine.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        static void Initialize()
        {
            // Runs before the first scene loads, so the manager exists before scene objects ask
            // for the time.
            AppDateTime.Create();
        }

        protected override void Awake()
        {
            base.Awake();

            dateChangedDetector = new DateChangedDetector();

            ntpClock = new NtpClock();
            httpClock = new HTTPClock();

            if (dateChangedDetector.IsDateSameSinceLastValidation())
            {
                // The local variable shadows the field; only a parsed value is copied into it.
                if (TimeSpan.TryParse(PlayerPrefs.GetString(appDateTimeServerOffset),
                    out TimeSpan serverOffset))
                {
                    this.serverOffset = serverOffset;
                    _validated = true;
                    SaveLastValidTime();
                }
            }
        }

        void Start()
        {
            // CheckTime runs first, but SyncClock runs here even when Awake restored a saved
            // offset.
            CheckTime();
            SyncClock();
        }

        void OnApplicationPause(bool pausing)
        {
            if (!pausing)
            {
                // On resume, a date change clears validation first, so a network sync starts
                // whenever time is not validated.
                CheckTime();

                if (!_validated)
                {
                    SyncClock();
                }
            }

            // Runs on both pause and resume; it does nothing while unvalidated.
            SaveLastValidTime();
        }

        void SyncClock()
        {
            waitingClock = true;

            // Both sources are started at once; the HTTP sync runs as a coroutine on this
            // component.
            ntpClock.Sync();
            StartCoroutine(httpClock.Sync());
        }

        void Update()
        {
            if (waitingClock)
            {
                if (ntpClock.Ready || httpClock.Ready)
                {
                    DateTime time;
                    if (ntpClock.Ready)
                    {
                        time = ntpClock.ServerTime;
                    }
                    else
                    {
                        time = httpClock.ServerTime;
                    }

                    DateTime utcTime = DateTime.UtcNow;

                    // Offset against the device clock as read now. Example: NTP at 09:00:03 and
                    // device at 09:00:00 give +3 s.
                    serverOffset = time - utcTime;
                    waitingClock = false;

                    _validated = true;
                    // Records the date so a later CheckTime does not clear validation on the same
                    // date.
                    dateChangedDetector.ValidateDate();

                    // TimeSpan.ToString gives the format that TimeSpan.TryParse in Awake reads
                    // back.
                    PlayerPrefs.SetString(appDateTimeServerOffset, serverOffset.ToString());
                    PlayerPrefs.Save();

                    SaveLastValidTime();
                }
            }

            // Example: last valid 12:00:00 and corrected now 12:10:01 exceed ten minutes, so the
            // time is saved.
            if (_validated &&
                (GetUtcNow() - LastValidTime) > TimeSpan.FromMinutes(lastValidTimeThreshold))
            {
                SaveLastValidTime();
            }
        }

        void CheckTime()
        {
            // Only clears validation; only a completed sync or the restore in Awake sets it.
            if (_validated && !dateChangedDetector.IsDateSameSinceLastValidation())
            {
                _validated = false;
            }
        }

        DateTime GetUtcNow()
        {
            if (!IsEnabled)
            {
                return DateTime.UtcNow;
            }

            if (_validated)
            {
                return DateTime.UtcNow + serverOffset;
            }

            // Without validation the clock stays frozen at the last saved valid time.
            return LastValidTime;
        }

        void SaveLastValidTime()
        {
            // Keeps a frozen or uncorrected time from being stored as valid.
            if (!_validated)
            {
                return;
            }

            LastValidTime = GetUtcNow();
        }

        bool? _isEnabledInternal;
        bool IsEnabledInternal
        {
            get
            {
                if (_isEnabledInternal == null)
                {
                    // A missing key reads as 0, which becomes false.
                    _isEnabledInternal = PlayerPrefs.GetInt(_validationIsEnableKey) != 0;
                }

                return _isEnabledInternal.Value;
            }
            set
            {
                _isEnabledInternal = value;
                PlayerPrefs.SetInt(_validationIsEnableKey, value ? 1 : 0);
            }
        }
    }

    public static class DateTimeExtensions
    {
        public static long ToEpoch(this DateTime p_date)
        {
            // Integer division truncates toward zero: 1500 ms gives 1 s, and -1500 ms gives -1 s.
            return p_date.ToMillis() / 1000;
        }

        public static long ToMillis(this DateTime p_date)
        {
            // DateTime subtraction ignores Kind, so the count runs from midnight at the 1970 epoch
            // on the input's own clock; a UTC input gives Unix milliseconds.
            var epochStart = new DateTime(1970, 1, 1, 0, 0, 0, p_date.Kind);
            var ret = (long)(p_date - epochStart).TotalMilliseconds;
            return ret;
        }

        public static DateTime FromEpoch(long timestamp)
        {
            // Reverses ToEpoch for UTC inputs, apart from the truncated milliseconds.
            var ret = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return ret.AddSeconds(timestamp);
        }
    }
}
