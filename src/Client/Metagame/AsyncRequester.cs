/*
 * Starts a fixed batch of metagame fetches, stores each reply in the shared cache collection, and
 * lets callers wait until a given part of that data has arrived. Start clears the completion set
 * and fires every request. Each success callback updates its cache first and then adds its
 * AsyncRequest value to the set, so a value is marked only after its data is in the cache. WaitFor
 * polls that same set.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using Protos;
using Protos.Metagame;
using System.Linq;
using System;

namespace BRIBEVEL.Kart.Client.Metagame {
  public class AsyncRequester {
    /// <summary>
    /// One entry per piece of data a caller can wait for. A single inventory reply completes three
    /// of them (Inventory, Karts, Gacha), and the available-cups fetch completes none.
    /// </summary>
    public enum AsyncRequest {
      Inventory, Karts, Gacha, CupHistory, CurrentStoryCup, Offers, Tasks
    };

    private readonly ClientFactory clientFactory;
    private readonly CacheCollection cacheCollection;

    /// <summary>
    /// Values whose success callback has run since the last Start. Reset replaces the set instead
    /// of clearing it.
    /// </summary>
    private ISet<AsyncRequest> completed;

    public AsyncRequester(ClientFactory clientFactory, CacheCollection cacheCollection) {
      this.clientFactory = clientFactory;
      this.cacheCollection = cacheCollection;
      Reset();
    }

    private void Reset() {
      completed = new HashSet<AsyncRequest>();
    }

    /// <summary>
    /// Reset runs first so that marks from an earlier Start are dropped and waiters wait for the
    /// fresh replies. The calls below only issue the requests, and the method returns before any
    /// reply arrives.
    /// </summary>
    public void Start() {
      Reset();
      GetCups();
      GetCurrentStoryCup();
      GetAvailableCups();
      GetInventory();
      GetStoreOffers();
      GetAvailableTasks();
    }

    /// <summary>
    /// Returns at once if the value is already marked; otherwise it polls every 160 ms on a pool
    /// task. There is no timeout, so the task completes only after the matching callback has run.
    /// HasFinished reads the field on every pass, so a wait that spans a Start sees the new, empty
    /// set.
    /// </summary>
    public async Task WaitFor(AsyncRequest art) {
      if (HasFinished(art)) return;

      await Task.Run(async () => {
        while (!HasFinished(art)) {
          await Task.Delay(160);
        }
      });
    }

    private void GetCups() {
      clientFactory.CupClient.GetCups(
        delegate(Google.Protobuf.Collections.RepeatedField<Protos.Cup> res) {
          cacheCollection.CupCache.UpdateRecord(res);
          NotifyFinish(AsyncRequest.CupHistory);
        },
        null
      );
    }

    /// <summary>
    /// Updates the cup cache only; no AsyncRequest value is marked, so nothing can wait on this
    /// reply.
    /// </summary>
    private void GetAvailableCups() {
      clientFactory.CupClient.GetAvailableCups(
        delegate (CupIdsResponse res) {
          cacheCollection.CupCache.UpdateAvailableCups(res);
        },
        null
      );
    }

    private void GetCurrentStoryCup() {
      clientFactory.CupClient.GetCurrentCups(
        delegate(Google.Protobuf.Collections.RepeatedField<Protos.Cup> res) {
          // Each cup is stored before it is entered by id. An empty reply changes nothing but
          // still marks CurrentStoryCup.
          foreach (var cup in res) {
            cacheCollection.CupCache.UpdateCup(cup);
            cacheCollection.CupCache.EnterCup(cup.CupId);
          }

          NotifyFinish(AsyncRequest.CurrentStoryCup);
        },
        null
      );
    }

    private void GetAvailableTasks() {
      clientFactory.TaskClient.GetAvailableTasks(
        delegate(TaskScoreResponse taskResponse) {
          // A null reply leaves the task cache untouched but still marks Tasks finished.
          if (taskResponse != null) {
            cacheCollection.TaskCache.UpdateTasks(taskResponse.Tasks);
          }
          NotifyFinish(AsyncRequest.Tasks);
        },
        null
      );
    }

    private void GetInventory() {
      clientFactory.InventoryClient.GetInventory(
        delegate(InventoryResponse res) {
          // One inventory reply feeds three caches. Each value is marked right after its own cache
          // is updated, so a waiter on Inventory can resume before the kart and gacha caches are
          // filled.
          cacheCollection.InventoryCache.UpdateCache(res.Inventory);
          NotifyFinish(AsyncRequest.Inventory);

          cacheCollection.KartCache.UpdateCache(res.Inventory.Kart);
          NotifyFinish(AsyncRequest.Karts);

          cacheCollection.GachaCache.UpdateCache(res.Inventory.Gacha);
          NotifyFinish(AsyncRequest.Gacha);
        },
        null
      );
    }

    private void GetStoreOffers() {
      clientFactory.StoreClient.GetAvailableOffers(
        delegate(OffersResponse res) {
          // ToList copies the offers into a new list before they are handed to the store cache.
          cacheCollection.StoreCache.UpdateCache(res.Offers.ToList());
          NotifyFinish(AsyncRequest.Offers);
        },
        null
      );
    }

    private bool HasFinished(AsyncRequest art) {
      return completed.Contains(art);
    }

    private void NotifyFinish(AsyncRequest art) {
      completed.Add(art);
    }
  }
}
