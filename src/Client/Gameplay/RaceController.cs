/*
 * Runs one race from the introduction to the results. Start calls StartRace, which freezes input
 * and plays the camera introduction when a CameraManager exists; then a countdown coroutine
 * enables controls and sets State to Started. From that point Update accumulates race Time and a
 * loop re-sorts Karts every 0.1 s. KartCompletedLap records finishers as laps are reported. When
 * the human kart finishes, State becomes Finished, unfinished karts get estimated times, the
 * player's kart is handed to AI, and results go to the race client, with a retry offered through
 * RaceFinishTryAgain. Karts, TrackId, CameraManager and the injected dependencies must be set
 * before Start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BRIBEVEL.Kart.Client.Gameplay.Ghost;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Utils.Analytics;
using UnityEngine;
using UnityEngine.Networking;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    public class RaceController : MonoBehaviour
    {
        /// <summary>
        /// The lap count at which KartCompletedLap marks a kart finished; it is also sent with the
        /// ghost upload.
        /// </summary>
        [SerializeField]
        public int MaxLaps = 2;
        /// <summary>
        /// Seconds counted down by StartCountdown, one per second, before controls are enabled.
        /// </summary>
        private int countdownTime = 3;
        /// <summary>
        /// Set by LockCountdown; while true, StartCountdown waits frame by frame before it begins,
        /// so other code can hold the race after the introduction.
        /// </summary>
        private bool countdownLocked = false;
        /// <summary>
        /// Backing field for Player; PerformFinishRace and UploadGhost read it directly, and rely
        /// on EndGame having filled it through Player.
        /// </summary>
        protected GameplayKart player;

        /// <summary>
        /// When true, a successful non-quick FinishRace reply also starts UploadGhost.
        /// </summary>
        public bool UploadGhostAtTheEnd { protected get; set; }
        public string TrackId { get; set; }
        public FinishLine FinishLine { protected get; set; }
        public CameraManager CameraManager { protected get; set; }

        public Action<TrackData> RaceIntroductionStarted;
        public Action RaceIntroductionFinished;
        public Action RaceCountdownStarted;
        public Action RaceStarted;
        /// <summary>
        /// Raised with true when the player finished in positions 1 to 4.
        /// </summary>
        public Action<bool> RaceFinished;
        /// <summary>
        /// Raised when the finish request fails; the passed action repeats that request.
        /// </summary>
        public Action<Action> RaceFinishTryAgain;
        /// <summary>
        /// Arguments are whether rewards unlocked (a non-empty reward map), quick race mode, the
        /// results and the reward map.
        /// </summary>
        public Action<bool, bool, IReadOnlyCollection<RaceResult>, RewardMap> RaceFinishedResults;
        protected RaceState State { get; set; }
        /// <summary>
        /// Seconds counted from the race start; it keeps growing while State is Finished, so karts
        /// that finish later record later times.
        /// </summary>
        public float Time { get; protected set; }
        public int Countdown { get; protected set; }
        public List<GameplayKart> Karts { get; set; }
        /// <summary>
        /// Finishers in finish order with their Time at the line; StartRace resets it, and
        /// CompleteRankingWithOtherKarts adds estimated entries.
        /// </summary>
        public List<KeyValuePair<GameplayKart, float>> KartsFinalRanking { protected get; set; }

        protected IRaceClient raceClient;
        protected AssetsConfig assetsConfig;
        protected bool quickRaceMode;

        protected GameplayKart Player
        {
            get
            {
                if (player == null)
                {
                    // Caches the first kart that is not AI on first access, so Karts must be set
                    // by then.
                    return player = Karts.First(k => !k.IsAI);
                }

                return player;
            }
        }

        /// <summary>
        /// Must run before Start, because StartRace reads assetsConfig and the finish steps use
        /// raceClient.
        /// </summary>
        public void InjectDependencies(bool isQuickRace, IRaceClient raceClientDep, AssetsConfig assetsConfigDep)
        {
            quickRaceMode = isQuickRace;
            raceClient = raceClientDep;
            assetsConfig = assetsConfigDep;
        }

        protected virtual void Start()
        {
            StartRace();
        }

        private void OnDestroy()
        {
            // Unity's bool test is false once the CameraManager is destroyed, so the unsubscribe
            // is skipped in that case.
            if (CameraManager)
            {
                CameraManager.IntroductionFinished -= OnIntroductionFinished;
            }
        }

        protected virtual void Update()
        {
            if (State != RaceState.Started && State != RaceState.Finished)
            {
                return;
            }

            Time += UnityEngine.Time.deltaTime;
        }

        /// <summary>
        /// Re-ranks every 0.1 s from the race start until State becomes Finished, which happens
        /// when the human kart finishes.
        /// </summary>
        protected IEnumerator UpdateRankingTask()
        {
            while (State != RaceState.Finished)
            {
                yield return new WaitForSeconds(0.1f);
                UpdateRanking();
            }
        }

        private void UpdateRanking()
        {
            // Leaders sort first: more laps; then karts that checked all waypoints on this lap
            // ahead of those that did not; among those, smaller PositionDistance first.
            Karts.Sort((x, y) =>
            {
                if (x.Laps != y.Laps)
                {
                    return y.Laps - x.Laps;
                }
                
                if (x.CheckedAllWaypoints && y.CheckedAllWaypoints)
                {
                    if (x.WayPointHandler.PositionDistance < y.WayPointHandler.PositionDistance)
                    {
                        return -1;
                    }
                    
                    return x.WayPointHandler.PositionDistance > y.WayPointHandler.PositionDistance ? 1 : 0;
                }

                if (x.CheckedAllWaypoints != y.CheckedAllWaypoints)
                {
                    return x.CheckedAllWaypoints ? -1 : 1;
                }

                if (x.WayPointHandler.CurrentWaypoint != y.WayPointHandler.CurrentWaypoint)
                {
                    // Higher Sequence ranks ahead: for x at Sequence 7 and y at 5, 5 - 7 = -2 puts
                    // x first.
                    return y.WayPointHandler.CurrentWaypoint.Sequence - x.WayPointHandler.CurrentWaypoint.Sequence;
                }

                if (x.WayPointHandler.PositionDistance < y.WayPointHandler.PositionDistance)
                {
                    return -1;
                }

                return x.WayPointHandler.PositionDistance > y.WayPointHandler.PositionDistance ? 1 : 0;
            });

            int kartPosition = 0;
            var firstKart = Karts[0];
            foreach (var kart in Karts)
            {
                kart.Position = ++kartPosition;
                // With the leader at 500 and this kart at 480 traveled, the result is 20; the
                // leader itself gives 0, which is clamped to 1.
                kart.DistanceToLeader = Math.Max(1, firstKart.WayPointHandler.TraveledDistance - kart.WayPointHandler.TraveledDistance);
                // Positive when the player has passed more waypoints than this kart, negative when
                // this kart is ahead of the player.
                kart.DistanceToPlayerInWaypoints = Player != null ? Player.WayPointHandler.TraveledWaypoints - kart.WayPointHandler.TraveledWaypoints : 0;
                kart.KartInFirst = firstKart;
                // kartPosition is already incremented, so index kartPosition - 2 is the kart one
                // place ahead; position 3 gets Karts[1].
                kart.KartAhead = kartPosition > 1 ? Karts[kartPosition - 2] : null;
                kart.SetNameInfo(kart.DistanceToPlayerInWaypoints);
            }
        }

        /// <summary>
        /// Counts a lap only if the kart checked every waypoint, then clears that flag so the next
        /// lap must check them again; calls before the race starts are ignored.
        /// </summary>
        public void KartCompletedLap(GameplayKart kart)
        {
            if (State != RaceState.Started && State != RaceState.Finished)
            {
                return;
            }

            if (kart.CheckedAllWaypoints)
            {
                kart.CheckedAllWaypoints = false;
                kart.Laps++;
                // With MaxLaps 2, the crossing that raises Laps to 2 finishes the kart and records
                // the current Time.
                if (kart.Laps == MaxLaps)
                {
                    kart.FinishedRace = true;
                    KartsFinalRanking.Add(new KeyValuePair<GameplayKart, float>(kart, Time));
                    
                    if (!kart.IsAI)
                    {
                        // StartCoroutine runs synchronously up to the first yield, so State is
                        // already Finished when EndGame runs; this stops UpdateRankingTask while
                        // laps from AI karts are still counted.
                        StartCoroutine(ChangePortalTriggerPositions(kart));
                        EndGame();
                    }
                    else if (State == RaceState.Finished)
                    {
                        KartFinishedRace();
                    }
                }
            }
        }

        /// <summary>
        /// Appends unfinished karts in their current ranking order, matched by PlayerId, at 10%
        /// more time per place: with Time 100, the first gets 110 and the next 120. It then
        /// renumbers Position from the final list, so finishers stay ahead.
        /// </summary>
        private void CompleteRankingWithOtherKarts()
        {
            if (KartsFinalRanking.Count == Karts.Count)
            {
                return;
            }

            int kartPosition = 0;
            foreach (var kart in Karts)
            {
                if (!KartsFinalRanking.Exists((kvp) => kvp.Key.PlayerId == kart.PlayerId))
                {
                    float timeBasedOnKartPosition = Time * (1 + (0.1f * (kartPosition + 1)));
                    KartsFinalRanking.Add(new KeyValuePair<GameplayKart, float>(kart, timeBasedOnKartPosition));
                    kartPosition++;
                }
            }

            for (var i = 0; i < KartsFinalRanking.Count; i++)
            {
                KartsFinalRanking[i].Key.Position = i + 1;
            }
        }

        /// <summary>
        /// Resets the ranking and freezes input before the introduction, which requires Karts to be
        /// set already.
        /// </summary>
        protected virtual void StartRace()
        {
            State = RaceState.Waiting;
            Time = 0.0f;
            Countdown = 0;
            KartsFinalRanking = new List<KeyValuePair<GameplayKart, float>>();
            DisableControls();
            // Without a CameraManager there is no introduction, so the countdown starts at once.
            if (CameraManager)
            {
                RaceIntroductionStarted?.Invoke(assetsConfig.Tracks.GetById(TrackId));
                CameraManager.IntroductionFinished += OnIntroductionFinished;
                CameraManager.StartIntroductionCameraRoll();
            }
            else
            {
                OnIntroductionFinished();
            }

            AnalyticsUtils.StartRaceEvent(TrackId);
        }

        private void OnIntroductionFinished()
        {
            RaceIntroductionFinished?.Invoke();
            StartCoroutine(StartCountdown(countdownTime));
        }

        /// <summary>
        /// Acts only while Waiting, that is before the countdown starts; detaching the handler
        /// keeps any later IntroductionFinished from starting a second countdown.
        /// </summary>
        public void SkipIntroduction()
        {
            if (State == RaceState.Waiting)
            {
                CameraManager.ForceFinishIntroduction();
                CameraManager.IntroductionFinished -= OnIntroductionFinished;
            }
        }

        protected void EnableControls()
        {
            foreach (var kart in Karts)
            {
                foreach (IInputHandler inputHandler in kart.GetComponents<IInputHandler>())
                {
                    inputHandler.SetActive(true);
                }
            }
        }

        protected void DisableControls()
        {
            foreach (var kart in Karts)
            {
                foreach (IInputHandler inputHandler in kart.GetComponents<IInputHandler>())
                {
                    inputHandler.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Only karts with a StartTurbo get it; AI karts that also have an AIStartTurboHandler get
        /// a randomized start.
        /// </summary>
        protected void EnableStartTurbo()
        {
            foreach (var kart in Karts)
            {
                var startTurbo = kart.GetComponent<StartTurbo>();
                if (startTurbo != null)
                {
                    startTurbo.SetActive(true);
                    if (kart.IsAI && kart.GetComponent<AIStartTurboHandler>() != null)
                    {
                        kart.GetComponent<AIStartTurboHandler>().RandomizeStartTurbo();
                    }
                }
            }
        }

        /// <summary>
        /// Expects every kart to carry a StartTurbo, unlike EnableStartTurbo, which checks for it.
        /// </summary>
        protected void DisableStartTurbo()
        {
            foreach (var kart in Karts)
            {
                kart.GetComponent<StartTurbo>().SetActive(false);
            }
        }

        /// <summary>
        /// Hands the finished player's kart to AI: input handlers are turned off, then AI item and
        /// input handlers are added the first time, wired to the assets config and KartPhysics, or
        /// re-enabled if they already exist.
        /// </summary>
        protected virtual void DisablePlayerControls()
        {
            if (Player != null)
            {
                foreach (IInputHandler inputHandler in Player.GetComponents<IInputHandler>())
                {
                    inputHandler.SetActive(false);
                }
                var aiInputHandler = Player.GetComponent<AIInputHandler>();
                var aiItemHandler = Player.GetComponent<AIItemHandler>();

                if (aiInputHandler == null)
                {
                    Player.gameObject.AddComponent<AIItemHandler>().AssetsConfig = assetsConfig;
                    var kartPhysics = Player.GetComponent<KartPhysics>();
                    Player.gameObject.AddComponent<AIInputHandler>().Controllable = kartPhysics;
                }
                else
                {
                    aiInputHandler.enabled = true;
                    aiItemHandler.enabled = true;
                }
            }
        }

        protected void DisablePlayerNames()
        {
            foreach (var kart in Karts) 
            {
                kart.GetComponent<KartVisuals>().SetPlayerNameEnabled(false);
            }
        }

        protected void EndGame()
        {
            // Runs first so that Player.Position comes from the completed final ranking, which
            // analytics, the confetti check and RaceFinished then use.
            var results = GetEndResults();

            DisablePlayerNames();
            DisablePlayerControls();
            KartMetricsBehaviour kartMetrics = Player.GetComponent<KartMetricsBehaviour>();

            if (quickRaceMode)
            {
                AnalyticsUtils.FinishQuickRaceEvent(TrackId, Player.Position, Player.InitialKartCC, Time, kartMetrics.Gameplay);
            }
            else
            {
                AnalyticsUtils.FinishRaceEvent(TrackId, Player.Position, Player.InitialKartCC, Time, kartMetrics.Gameplay, "FinishRace");
            }

            if (Player.Position <= 4)
            {
                CameraManager.ActivateConfetti();
            }

            RaceFinished?.Invoke(Player.Position <= 4);

            // A local function, so it can pass itself to RaceFinishTryAgain as the retry action.
            void PerformFinishRace()
            {
                DateTime requestTime = System.DateTime.Now;
                if (quickRaceMode)
                {
                    raceClient.FinishQuickRace(results, player.Handicap,
                        (rewardMap) =>
                        {
                            // Pads the reply to about 4 s after the request: a reply after 1.3 s
                            // leaves 2.7 s, whose Seconds part, 2, becomes the wait; a later reply
                            // waits 0.
                            TimeSpan delay = requestTime.AddSeconds(4).Subtract(System.DateTime.Now);
                            if (delay.Seconds < 0)
                            {
                                delay = TimeSpan.Zero;
                            }

                            StartCoroutine(Finished(rewardMap, results, delay.Seconds));
                        },
                        () =>
                        {
                            RaceFinishTryAgain?.Invoke(PerformFinishRace);
                        });
                }
                else
                {
                    raceClient.FinishRace(results, player.Handicap,
                        (rewardMap) =>
                        {
                            if (UploadGhostAtTheEnd)
                            {
                                // Started by name, so the method must keep the name UploadGhost.
                                StartCoroutine("UploadGhost");
                            }

                            TimeSpan delay = requestTime.AddSeconds(4).Subtract(System.DateTime.Now);
                            if (delay.Seconds < 0)
                            {
                                delay = TimeSpan.Zero;
                            }

                            StartCoroutine(Finished(rewardMap, results, delay.Seconds));
                        },
                        () =>
                        {
                            RaceFinishTryAgain?.Invoke(PerformFinishRace);
                        });
                }
            }

            PerformFinishRace();
        }

        /// <summary>
        /// After a 4 s wait, shifts the box trigger centers of the two root-level portal objects
        /// along local z; a portal that is not found is skipped.
        /// </summary>
        private IEnumerator ChangePortalTriggerPositions(GameplayKart kart)
        {
            if (kart.IsAI)
            {
                yield break;
            }

            // Wait until state changes to "finished"... If not, second attempt at ending the game will finish this coroutine and change triggers positions
            // before time!
            var isNotRepeatingCall = SetState(RaceState.Finished);
            if (!isNotRepeatingCall)
            {
                yield break;
            }

            Debug.Log("Will wait...");
            yield return new WaitForSeconds(4.0f);
            Debug.Log("Already waited!");

            // The leading slash makes Find match only root objects.
            var portal1to2 = GameObject.Find("/Portal1to2");
            var portal2to1 = GameObject.Find("/Portal2to1");
            if (portal1to2 != null)
            {
                portal1to2.GetComponent<BoxCollider>().center = new Vector3(0, 0, 0.08f);
            }
            if (portal2to1 != null)
            {
                portal2to1.GetComponent<BoxCollider>().center = new Vector3(0, 0, -0.08f);
            }
        }

        /// <summary>
        /// Switches to the end camera at once, waits the padded delay, then reports the results.
        /// </summary>
        protected IEnumerator Finished(RewardMap rewardMap, IReadOnlyCollection<RaceResult> results, int delay)
        {
            ActivateEndGameCamera();
            yield return new WaitForSeconds(delay);
            var unlock = rewardMap.Count > 0;
            RaceFinishedResults?.Invoke(unlock, quickRaceMode, results, rewardMap);
        }

        /// <summary>
        /// The race client returns a ghost id and a signed URL, the recorded JSON is PUT to that
        /// URL, and GhostUploaded confirms the upload.
        /// </summary>
        private IEnumerator UploadGhost()
        {
            bool uploaded = false;
            bool uploadFailed = false;
            var timeout = 30;
            float timeRolled = 0f;
            // For example, 83.456 s becomes 83456 ms.
            int timeMilliseconds = (int) (Time * 1000f);
            var ghostingWaypointSpawner = player.gameObject.GetComponent<GhostingWaypointSpawner>();
            var save = ghostingWaypointSpawner.WaypointsJson;

            if (string.IsNullOrEmpty(save))
            {
                yield break;
            }

            raceClient.UploadGhostData(TrackId, MaxLaps, player.InitialKartCC, timeMilliseconds,
                (ghostId, signedUrl) =>
                {
                    UnityWebRequest webRequest = UnityWebRequest.Put(signedUrl, save);
                    webRequest.SetRequestHeader("Content-Type", "application/json");
                    webRequest.SetRequestHeader("x-amz-acl", "public-read");

                    webRequest.SendWebRequest().completed += operation =>
                    {
                        // Confirmation is sent only when the PUT succeeded.
                        if (!string.IsNullOrEmpty(webRequest.error))
                        {
                            uploadFailed = true;
                            return;
                        }

                        raceClient.GhostUploaded(ghostId, () => uploaded = true, () => uploadFailed = true);
                    };
                },
                () => { uploadFailed = true; });

            // Polls every 0.1 s until confirmation, a failure from any step, or 300 polls (about
            // 30 s).
            while (!uploaded && !uploadFailed && timeRolled < timeout)
            {
                timeRolled += 0.1f;
                yield return new WaitForSeconds(0.1f);
            }
        }

        private void KartFinishedRace()
        {
        }

        private void ActivateEndGameCamera()
        {
            if (CameraManager)
            {
                // One above the gameplay camera's priority puts the end camera ahead of it.
                CameraManager.EndGameLookCamera.Priority = CameraManager.GameplayLookCamera.Priority + 1;
            }
        }

        public void LockCountdown()
        {
            countdownLocked = true;
        }

        public void UnlockCountdown()
        {
            countdownLocked = false;
        }

        /// <summary>
        /// With time 3, Countdown shows 3, 2, 1 and 0 over 3 s, then a 0.1 s pause comes before
        /// start turbo turns off and controls come on.
        /// </summary>
        protected virtual IEnumerator StartCountdown(int time)
        {
            while (countdownLocked)
            {
                yield return new WaitForEndOfFrame();
            }

            RaceCountdownStarted?.Invoke();
            State = RaceState.Countdown;
            Countdown = time;
            EnableStartTurbo();

            while (Countdown > 0)
            {
                yield return new WaitForSeconds(1.0f);
                Countdown--;
            }

            yield return new WaitForSeconds(0.1f);

            DisableStartTurbo();
            EnableControls();

            // Started lets Update count Time and lets KartCompletedLap count laps.
            State = RaceState.Started;
            StartCoroutine(UpdateRankingTask());

            RaceStarted?.Invoke();
        }

        /// <summary>
        /// Returns false when already in that state, so callers act only on the first change.
        /// </summary>
        private bool SetState(RaceState state)
        {
            if (State == state)
            {
                return false;
            }

            State = state;
            return true;
        }

        /// <summary>
        /// Position is the 1-based list order, Name is the kart's GameObject name, and Time is the
        /// recorded or estimated finish time.
        /// </summary>
        protected IReadOnlyCollection<RaceResult> GetEndResults()
        {
            CompleteRankingWithOtherKarts();
            var result = new List<RaceResult>();
            for (int i = 0; i < KartsFinalRanking.Count; i++)
            {
                int position = i + 1;
                var rankingEntry = KartsFinalRanking[i];
                GameplayKart kart = rankingEntry.Key;
                float time = rankingEntry.Value;

                var raceResult = new RaceResult()
                {
                    PlayerId = kart.PlayerId,
                    Name = kart.name,
                    Position = position,
                    Time = time,
                    Endurance = kart.PhysicsAttributes.Endurance
                };

                result.Add(raceResult);
            }

            return result;
        }
    }
}
