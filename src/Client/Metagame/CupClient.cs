/*
 * Sends cup requests (start, list, leave) through the shared metagame request queue and mirrors
 * the results into the local cup and kart caches. Start and leave calls update CupCache from the
 * returned cup, while the list calls hand the server data straight to the caller without caching
 * it. Every failure callback drops the server's code and message. Because these calls use the
 * queue's default failure type, a failure that is not retried also runs the queue's global error
 * handling.
 */
using Google.Protobuf.Collections;
using Protos;
using System;
using System.Collections.Generic;
using System.Linq;
using BRIBEVEL.Kart.Client.Gameplay;
using BRIBEVEL.Kart.Utils.Analytics;

namespace BRIBEVEL.Kart.Client.Metagame {
    public class CupClient {
        private readonly MetagameClientQueue queue;
        private readonly GameModesConfig gameModesConfig;
        private readonly CupCache cupCache;
        private readonly KartCache kartCache;
        private readonly GameplayPlayerProfileFactory profileFactory;

        public CupClient(MetagameClientQueue queue, GameModesConfig gameModesConfig, CupCache cupCache, KartCache kartCache, GameplayPlayerProfileFactory profileFactory) {
            this.queue = queue;
            this.gameModesConfig = gameModesConfig;
            this.cupCache = cupCache;
            this.kartCache = kartCache;
            this.profileFactory = profileFactory;
        }

        #region Story Cups
        /// <summary>
        /// The cup from the response is cached first and then entered by id, so the cache holds the
        /// server's cup before it is marked entered. Only story starts send teamCC; ranked starts
        /// leave it unset.
        /// </summary>
        public void StartStoryCup(string cupId, IList<string> kartIds, int teamCC, Action success = null, Action failure = null) {
            var props = new StartCupArgs() { CupId = cupId };
            props.SelectedKarts.Add(kartIds);
            props.TeamCC = teamCC;

            queue.Request<StartCupResponse>("metagame.cupHandler.startCup", props, (res) => {
                cupCache.UpdateCup(res.Cup);
                // Make sure is entered
                cupCache.EnterCup(cupId);
                success?.Invoke();
            }, (code, message) => {
                failure?.Invoke();
            });
        }

        #endregion
        #region Ranked Cups
        /// <summary>
        /// Uses the same route as story starts. On success, every selected kart found in KartCache
        /// is flagged as on cooldown locally before the cup is cached and entered, so kart state
        /// changes without fetching karts again.
        /// </summary>
        public void StartRankedCup(string cupId, IList<string> kartIds, Action success = null, Action failure = null) {
            var props = new StartCupArgs() { CupId = cupId };
            props.SelectedKarts.Add(kartIds);

            queue.Request<StartCupResponse>("metagame.cupHandler.startCup", props, (res) => {
                foreach (var kart in kartCache.GetKarts(kartIds.ToArray())) {
                    kart.IsOnCooldown = true;
                }
                cupCache.UpdateCup(res.Cup);
                // Make sure is entered
                cupCache.EnterCup(cupId);
                success?.Invoke();
            }, (code, message) => {
                failure?.Invoke();
            });
        }
        #endregion
        #region Some Cups Calls
        /// <summary>
        /// Returns the response's cup list as is; nothing is written to CupCache here.
        /// </summary>
        public void GetCurrentCups(Action<RepeatedField<Protos.Cup>> success = null, Action failure = null) {
            queue.Request<CupsResponse>("metagame.cupHandler.currentCups", null, (res) => {
                // handle result
                success?.Invoke(res.Cups);
            }, (code, message) => {
                failure?.Invoke();
            });
        }
        public void GetCups(Action<RepeatedField<Protos.Cup>> success = null, Action failure = null) {
            queue.Request<CupsResponse>("metagame.cupHandler.cups", null, (res) => {
                // handle result
                success?.Invoke(res.Cups);
            }, (code, message) => {
                failure?.Invoke();
            });
        }
        /// <summary>
        /// Unlike the two calls above, this passes the whole response rather than just its cup
        /// list.
        /// </summary>
        public void GetAvailableCups(Action<CupIdsResponse> success = null, Action failure = null) {
            queue.Request<CupIdsResponse>("metagame.cupHandler.availableCups", null, (res) => {
                // handle result
                success?.Invoke(res);
            }, (code, message) => {
                failure?.Invoke();
            });
        }
        #endregion
        #region Exit Cup
        public void ExitCup(string cupId, Action<Protos.Cup> success = null, Action failure = null) {
            var props = new LeaveCupArgs() { CupId = cupId };

            queue.Request<LeaveCupResponse>("metagame.cupHandler.leaveCup", props, (res) => {
                cupCache.UpdateCup(res.Cup);
                // state has to be received back because there is no done server side
                // if a cup is still available, it will be set as cup entered = false
                success?.Invoke(res.Cup);
            }, (code, message) => {
                failure?.Invoke();
            });

            // This runs as soon as the request is handed to the queue, not from its callbacks, so
            // the local cup is exited whether the server call succeeds or fails. The success
            // callback later stores the returned cup via UpdateCup.
            cupCache.ExitCup(cupId);
        }
        #endregion
    }
}
