/*
 * Provides two IRaceClient implementations. RaceClientCup sends race start, race finish and ghost
 * requests through the metagame client queue, and applies each response to the shared player, cup,
 * inventory, kart, gacha and store caches before calling success. RaceClientLocal answers
 * immediately with empty results and makes no requests. UploadGhostData returns a ghost id and a
 * signed URL, and GhostUploaded reports a ghost id back to the server. Failure callbacks receive
 * neither the error code nor the message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Protos;
using BRIBEVEL.Kart.Utils.Analytics;

namespace BRIBEVEL.Kart.Client.Metagame
{
    public class RaceClientCup : IRaceClient
    {
        private readonly MetagameClientQueue queue;
        private readonly CupCache cupCache;
        private readonly PlayerCache playerCache;
        private readonly InventoryCache inventoryCache;
        private readonly KartCache kartCache;
        private readonly GachaCache gachaCache;
        private readonly StoreCache storeCache;
        private readonly TutorialCache tutorialCache;
        
        public RaceClientCup(MetagameClientQueue queue, CupCache cupCache, PlayerCache playerCache, InventoryCache inventoryCache,
            KartCache kartCache, GachaCache gachaCache, StoreCache storeCache, TutorialCache tutorialCache)
        {
            this.queue = queue;
            this.cupCache = cupCache;
            this.playerCache = playerCache;
            this.inventoryCache = inventoryCache;
            this.kartCache = kartCache;
            this.gachaCache = gachaCache;
            this.storeCache = storeCache;
            this.tutorialCache = tutorialCache;
        }

        void IRaceClient.StartQuickRace(int kartCC, Action<BotRacer[]> success, Action failure)
        {
            var args = new StartQuickRaceArgs()
            {
                KartCC = kartCC
            };

            // Passes RequestFailureType.Ignore, while the finish and cup start calls use the
            // queue's default failure type.
            queue.Request<StartQuickRaceResponse>("metagame.cupHandler.startQuickRace", args, res =>
            {
                // The player cache is refreshed before success runs, so the callback already sees
                // the updated player.
                playerCache.UpdateCache(res.Player);
                
                success?.Invoke(res.BotRacers.ToArray());
            }, (code, message) =>
            {
                failure?.Invoke();
            }, RequestFailureType.Ignore);
        }
        
        void IRaceClient.FinishQuickRace(IReadOnlyCollection<RaceResult> results, float playerHandicap, Action<RewardMap> success, Action failure)
        {
            // The handicap is stored locally before the request is sent, so it stays set even if
            // the request fails.
            playerCache.SetHandicap(playerHandicap);
            
            var protoResults = results.Select(r => new Protos.RaceResult
            {
                PlayerId = r.PlayerId,
                Position = r.Position,
                Time = r.Time,
                Endurance = r.Endurance
            }).ToArray();

            // The kart reported here is the cache's best kart, not the equipped one.
            var kart = kartCache.GetBestKart();
            
            var args = new FinishQuickRaceArgs()
            {
                RaceResults = new RaceResults
                {
                    Results = { protoResults }
                },
                KartId = kart.Id,
                KartCC = kart.CC
            };

            queue.Request<FinishQuickRaceResultResponse>("metagame.cupHandler.finishQuickRace", args, res =>
            {
                ProcessFinishQuickRaceResult(res, results);
                // Caches are updated first. Success then receives the converted reward, or an
                // empty RewardMap when the response has no reward.
                success?.Invoke(res.Reward?.ToRewardMap() ?? new RewardMap());
            }, (code, message) =>
            {
                failure?.Invoke();
            });
        }

        void IRaceClient.StartRace(Action<bool> success, Action failure)
        {
            var args = new StartRaceArgs
            {
                CupId = cupCache.CurrentCup.CupId,
                KartId = kartCache.EquippedKartId
            };
            
            queue.Request<StartRaceResponse>("metagame.cupHandler.startRace", args, res =>
            {
                playerCache.UpdateCache(res.Player);

                // Ghost upload is requested only when the server asks for it and the tutorial is
                // done.
                var shouldUploadGhost = res.UploadGhost && tutorialCache.IsTutorialDone();
                success?.Invoke(shouldUploadGhost);
            }, (code, message) =>
            {
                failure?.Invoke();
            });
        }

        void IRaceClient.FinishRace(IReadOnlyCollection<RaceResult> results, float playerHandicap, Action<RewardMap> success, Action failure)
        {
            // The local player's entry supplies the endurance sent back in KartStatus.
            var playerResult = results.FirstOrDefault(x => x.PlayerId == playerCache.Id);
            
            playerCache.SetHandicap(playerHandicap);
            
            var protoResults = results.Select(r => new Protos.RaceResult
            {
                PlayerId = r.PlayerId,
                Position = r.Position,
                Time = r.Time,
                Endurance = r.Endurance
            }).ToArray();

            var args = new FinishCupRaceArgs
            {
                CupId = cupCache.CurrentCup.CupId,
                RaceResults = new RaceResults
                {
                    Results = { protoResults }
                },
                KartStatus = new KartStatus
                {
                    Endurance = playerResult.Endurance,
                    KartId = cupCache.CurrentCup.CurrentRaceKartId,
                }
            };

            queue.Request<FinishRaceResultResponse>("metagame.cupHandler.finishRace", args, res =>
            {
                ProcessFinishRaceResult(res, results);
                success?.Invoke(res.Reward?.ToRewardMap() ?? new RewardMap());
            }, (code, message) =>
            {
                failure?.Invoke();
            });
        }

        void IRaceClient.UploadGhostData(string trackName, int laps, int kartCC, int millis, Action<string, string> success, Action failure)
        {
            var args = new UploadGhostArgs
            {
                TrackName = trackName,
                Laps = laps,
                KartCC = kartCC,
                TimeMillis = millis,
            };
            
            // Both ghost calls go through RequestOffQueue rather than Request, with the Ignore
            // failure type.
            queue.RequestOffQueue<UploadGhostResponse>("metagame.cupHandler.uploadGhost", args, res =>
            {
                success?.Invoke(res.GhostID, res.SignedUrl);
            }, (code, message) =>
            {
                failure?.Invoke();
            }, RequestFailureType.Ignore);
        }
        
        void IRaceClient.GhostUploaded(string ghostId, Action success, Action failure)
        {
            var args = new GhostUploadedArgs
            {
                GhostId = ghostId
            };

            queue.RequestOffQueue<SimpleResponse>("metagame.cupHandler.ghostUploaded", args, res =>
            {
                success?.Invoke();
            }, (code, message) =>
            {
                failure?.Invoke();
            }, RequestFailureType.Ignore);
        }
        
        /// <summary>
        /// Applies a cup race result to the caches. The cup is updated, and a cup no longer Active
        /// is added to the records. Inventory is updated by type, kart and gacha caches change only
        /// when the inventory carries them, reward currencies go to the player, and offers are
        /// replaced only when the list is non-empty.
        /// </summary>
        private void ProcessFinishRaceResult(FinishRaceResultResponse res, IReadOnlyCollection<RaceResult> results)
        {
            cupCache.UpdateCup(res.Cup);
            
            if (res.Cup != null && !res.Cup.Active)
            {
                cupCache.Record.AddCupToRecords(res.Cup);
            }
            
            inventoryCache.UpdateCacheByType(res.Inventory);

            if (res.Inventory?.Kart != null)
            {
                kartCache.UpdateCache(res.Inventory.Kart);
            }

            if (res.Inventory?.Gacha != null)
            {
                gachaCache.UpdateCache(res.Inventory.Gacha);
            }
            
            // Credits the reward's currencies to the player cache; a null reward or map skips this
            // step.
            res.Reward?.ToRewardMap()?.GiveCurrenciesTo(playerCache);
            
            if (res.Offers != null && res.Offers.Count > 0)
            {
                storeCache.UpdateCache(res.Offers.ToList());
            }
        }
        
        /// <summary>
        /// Repeats the inventory, kart, gacha and currency steps of ProcessFinishRaceResult,
        /// without the cup and store updates.
        /// </summary>
        private void ProcessFinishQuickRaceResult(FinishQuickRaceResultResponse res, IReadOnlyCollection<RaceResult> results)
        {
            inventoryCache.UpdateCacheByType(res.Inventory);

            if (res.Inventory?.Kart != null)
            {
                kartCache.UpdateCache(res.Inventory.Kart);
            }

            if (res.Inventory?.Gacha != null)
            {
                gachaCache.UpdateCache(res.Inventory.Gacha);
            }
            
            res.Reward?.ToRewardMap()?.GiveCurrenciesTo(playerCache);
        }
    }

    /// <summary>
    /// Calls success synchronously with empty data. The two ghost methods call neither callback, so
    /// a caller waiting on them gets no reply.
    /// </summary>
    public class RaceClientLocal : IRaceClient
    {
        void IRaceClient.StartQuickRace(int kartCC, Action<BotRacer[]> success, Action failure)
        {
            success?.Invoke(new BotRacer[]{});
        }
        
        void IRaceClient.FinishQuickRace(IReadOnlyCollection<RaceResult> results, float playerHandicap, Action<RewardMap> success, Action failure)
        {
            success?.Invoke(new RewardMap());
        }
        
        void IRaceClient.StartRace(Action<bool> success, Action failure)
        {
            success?.Invoke(false);
        }

        void IRaceClient.FinishRace(IReadOnlyCollection<RaceResult> results, float playerHandicap, Action<RewardMap> success, Action failure)
        {
            success?.Invoke(new RewardMap());
        }
        
        void IRaceClient.UploadGhostData(string trackName, int laps, int kartCC, int millis, Action<string, string> success, Action failure) { }

        void IRaceClient.GhostUploaded(string ghostId, Action success, Action failure) { }
    }
}
