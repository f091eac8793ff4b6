/*
 * Keeps badge counters on screen in step with player state. Views register through the static
 * Register and Deregister calls, which do nothing while IsValid is false. Initialize has to run
 * before any registration because it supplies the caches and utilities and creates the badge list.
 * A registered badge gets its count at once, again when a cache tied to its group raises
 * CacheUpdated, and on every tick of a poll coroutine that runs while any badge is registered.
 * Every count comes from GetBadgeNumber.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BRIBEVEL.Kart.Client.UI.Common;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Metagame {
  public class BadgeSystem : AutoCreateManager<BadgeSystem> {

    /// <summary>
    /// Matches every registered badge, so the poll also refreshes types outside the three groups
    /// below, such as Upgrade.
    /// </summary>
    private static readonly Func<BadgeView, bool> isAnyBadge =
        (BadgeView badge) => badge.Type != BadgeType.None;

    private static readonly Func<BadgeView, bool> isStoreBadge =
        (BadgeView badge) => badge.Type == BadgeType.Store
        || badge.Type == BadgeType.Store_Gacha || badge.Type == BadgeType.Store_Offers;

    private static readonly Func<BadgeView, bool> isInventoryBadge =
        (BadgeView badge) => badge.Type == BadgeType.Inventory
        || badge.Type == BadgeType.Inventory_Stash || badge.Type == BadgeType.Inventory_Reward_Stash;

    private static readonly Func<BadgeView, bool> isGameModeBadge =
        (BadgeView badge) => badge.Type == BadgeType.GameMode
        || badge.Type == BadgeType.GameMode_Event || badge.Type == BadgeType.GameMode_Ranked
        || badge.Type == BadgeType.GameMode_Story;

    /// <summary>
    /// Badges to refresh. The same view is stored twice if it registers twice, and each Remove call
    /// takes out only one entry.
    /// </summary>
    private List<BadgeView> registeredBadges;

    private CacheCollection caches;
    private ConfigCollection configs;
    private MetagameUtils metagameUtils;

    /// <summary>
    /// Set once the handlers are attached, so later registrations don't subscribe again. Stopping
    /// the poll leaves it set.
    /// </summary>
    private bool listeningToCaches;
    private bool polling;
    private long pollIndex;

    public static void Initialize(CacheCollection cacheCollection, ConfigCollection configCollection,
    MetagameUtils metagameUtils) {
      Instance._Initialize(cacheCollection, configCollection, metagameUtils);
    }

    public static void Register(BadgeView badge) {
      if (!IsValid) { return; }
      Instance._Register(badge);
    }

    public static void Deregister(BadgeView badge) {
      if (!IsValid) { return; }
      Instance._Deregister(badge);
    }

    private void _Initialize(CacheCollection cacheCollection, ConfigCollection configCollection,
    MetagameUtils metaUtils) {
      caches = cacheCollection;
      configs = configCollection;
      metagameUtils = metaUtils;

      registeredBadges = new List<BadgeView>();

      // Resetting the flags and stopping the coroutine ends any earlier poll. The new empty list
      // also forgets badges registered before this call.
      listeningToCaches = false;
      polling = false;
      pollIndex = 0;
      StopCoroutine("Poll");
    }

    private void _Register(BadgeView badge) {
      // None badges are zeroed and never tracked, which is why Deregister skips them as well.
      if (badge.Type == BadgeType.None) {
        badge.SetAmount(0);
        return;
      }

      registeredBadges.Add(badge);
      // The count is set now so the badge doesn't wait for the first tick or cache event.
      badge.SetAmount(GetBadgeNumber(badge.Type));

      if (!polling) {
        polling = true;
        StartCoroutine("Poll");
      }

      if (!listeningToCaches) {
        ListenToCaches();
      }
    }

    private void _Deregister(BadgeView badge) {
      if (badge.Type == BadgeType.None) {
        return;
      }

      badge.SetAmount(0);
      registeredBadges.Remove(badge);

      if (registeredBadges.Count <= 0) {
        // Stops the loop and clears the flag.
        StopPoll();
      }
    }

    private int GetBadgeNumber(BadgeType badgeType) {
      // Until the tutorial is finished, every badge type reads zero.
      if (!caches.TutorialCache.IsTutorialDone()) { return 0; }

      switch (badgeType) {
        case BadgeType.Store: {
          return 0;
        }

        case BadgeType.Store_Gacha: {
          // Counts the gachas the player's soft and hard currency can open, leaving out
          // CurrencyGacha entries.
          return caches.GachaCache
              .OpenableGachaIds(caches.PlayerCache.Soft, caches.PlayerCache.Hard)
              .Where(gId => !(caches.GachaCache.GetGacha(gId) is CurrencyGacha)).ToArray().Length;
        }

        case BadgeType.Store_Offers: {
          return caches.StoreCache.AmountAvailableOffers;
        }

        case BadgeType.Inventory: {
          return GetBadgeNumber(BadgeType.Inventory_Stash);
        }

        case BadgeType.Inventory_Stash: {
          return 0;
        }

        case BadgeType.Inventory_Reward_Stash: {
          // Sums, over every started task, how many rewards the inventory cache holds for that
          // task's sources.
          return caches.TaskCache.GetStartedTasks()
                .Sum(task => caches.InventoryCache.GetRewardFromSources(task.GetAllSources()).Length);
        }

        case BadgeType.GameMode: {
          // The game-mode badge stays hidden while a kart upgrade is suggested. Otherwise it shows
          // at most 1: for example, event 1 plus ranked 1 plus story 0 gives Min(1, 2) = 1.
          if (GetBadgeNumber(BadgeType.Upgrade) > 0) { return 0; }
          return Mathf.Min(1, GetBadgeNumber(BadgeType.GameMode_Event)
              + GetBadgeNumber(BadgeType.GameMode_Ranked) + GetBadgeNumber(BadgeType.GameMode_Story));
        }

        case BadgeType.Upgrade: {
          if (!metagameUtils.ShouldUpgradeKart()) { return 0; }
          return 1;
        }

        case BadgeType.GameMode_Event: {
          if (!metagameUtils.ShouldPlayEvent()) { return 0; }
          return 1;
        }

        case BadgeType.GameMode_Ranked: {
          if (!metagameUtils.ShouldPlayRanked()) { return 0; }
          return 1;
        }

        case BadgeType.GameMode_Story: {
          if (!metagameUtils.ShouldPlayStory()) { return 0; }
          return 1;
        }

        case BadgeType.None: {
          return 0;
        }

        default: {
          return 0;
        }
      }
    }

    private void ListenToCaches() {
      caches.CupCache.CacheUpdated += GameModeCacheUpdated;
      caches.InventoryCache.CacheUpdated += InventoryCacheUpdated;
      caches.GachaCache.CacheUpdated += GachaCacheUpdated;
      caches.StoreCache.CacheUpdated += StoreCacheUpdated;

      listeningToCaches = true;
    }

    private void GameModeCacheUpdated() {
      UpdateBadgeGroup(isGameModeBadge);
    }

    private void InventoryCacheUpdated() {
      UpdateBadgeGroup(isInventoryBadge);
    }

    private void GachaCacheUpdated() {
      UpdateBadgeGroup(isStoreBadge);
    }

    private void StoreCacheUpdated() {
      UpdateBadgeGroup(isStoreBadge);
    }

    private void UpdateBadgeGroup(Func<BadgeView, bool> predicate) {
      // Returns early when nothing is registered, so cache events that arrive after the last badge
      // leaves do nothing.
      if (registeredBadges.Count <= 0) { return; }

      foreach (var badge in registeredBadges.Where(predicate)) {
        badge.SetAmount(GetBadgeNumber(badge.Type));
      }
    }

    private IEnumerator Poll() {
      // Polling is rechecked after each wait. StopPoll also stops the coroutine by the same name
      // it was started with.
      while (polling) {
        yield return new WaitForSeconds(PollSeconds());
        UpdateBadgeGroup(isAnyBadge);
      }
    }

    private float PollSeconds() {
      // Ticks 0 to 10 wait 1 s, ticks 11 to 20 wait 2 s and later ticks wait 3.5 s, so the first
      // 21 refreshes span 31 s.
      float seconds = 1;
      if (pollIndex > 20) {
        seconds = 3.5f;
      } else if (pollIndex > 10) {
        seconds = 2f;
      }
      ++pollIndex;
      return seconds;
    }

    private void StopPoll() {
      StopCoroutine("Poll");
      polling = false;
      pollIndex = 0;
    }
  }
}
