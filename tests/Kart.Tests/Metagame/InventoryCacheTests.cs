/*
 * Tests InventoryCache against the small item config from MetagameData, with a level-1 player and
 * no currencies. xUnit builds a new instance for each test, so every test starts from an empty
 * cache. Each test feeds the cache either parsed Inventory protos or ItemAmountMaps, then checks
 * amounts, capacity answers and how many times CacheUpdated fires.
 */
using System.Linq;
using BRIBEVEL.Kart.Client.Metagame;
using Protos;
using Xunit;

namespace Kart.Tests.Metagame
{
    public class InventoryCacheTests
    {
        readonly MetagameItemConfig itemConfig = MetagameData.ItemConfig();
        readonly PlayerCache playerCache = MetagameData.PlayerCache();
        readonly InventoryCache inventory;

        /// <summary>
        /// The cache is built here and not in a field initializer because it needs itemConfig and
        /// playerCache, and a C# field initializer cannot read other instance fields.
        /// </summary>
        public InventoryCacheTests()
        {
            inventory = MetagameData.InventoryCache(itemConfig, playerCache);
        }

        /// <summary>
        /// Uses protobuf's JSON mapping, so fields are written in camelCase, such as levelUp and
        /// rankUp.
        /// </summary>
        static Inventory Response(string json) => Inventory.Parser.ParseJson(json);

        [Fact]
        public void UpdateByTypeReplacesOnlyTheKindsTheResponseHolds()
        {
            inventory.UpdateCache(Response("""
                { "levelUp": { "items": [{ "itemId": "lvl_small", "amount": 3 }] },
                  "rankUp": { "items": [{ "itemId": "rank_a", "amount": 1, "fragments": 2 }] } }
                """));
            var updates = 0;
            // The handler is subscribed only after the full update, so the count holds just the
            // by-type call.
            inventory.CacheUpdated += () => updates++;

            inventory.UpdateCacheByType(Response("""{ "levelUp": { "items": [{ "itemId": "lvl_big", "amount": 1 }] } }"""));

            // The levelUp kind is replaced as a whole, so lvl_small is dropped. rankUp is absent
            // from the response, so rank_a and its 2 fragments stay as they were.
            Assert.Equal(new[] { "lvl_big" }, inventory.LevelItems.Keys.ToArray());
            Assert.Equal(1, inventory.GetItemAmount("lvl_big"));
            Assert.Equal(0, inventory.GetItemAmount("lvl_small"));
            Assert.Equal(1, inventory.GetItemAmount("rank_a"));
            Assert.Equal(2, inventory.GetRankItem("rank_a").CurrentBits);
            Assert.Equal(1, updates);
        }

        [Fact]
        public void FullUpdateReplacesTheRewardStash()
        {
            var withReward = Response("""
                { "rewardStash": { "rewards": [{ "id": "r1", "source": "milestone-t1-100", "reward": { "currencies": { "soft": 50 } } }] } }
                """);

            inventory.UpdateCache(withReward);
            // Applying the same response twice still leaves one reward, so a full update replaces
            // the stash and does not append to it.
            inventory.UpdateCache(withReward);

            Assert.Single(inventory.Rewards);
            // The source string "milestone-t1-100" is expected to match task t1, kind milestone,
            // 100 points, while the same task at 250 points finds nothing.
            Assert.Equal("r1", inventory.GetRewardFromSource(new TaskSource("t1", "milestone", 100)).Id);
            Assert.Null(inventory.GetRewardFromSource(new TaskSource("t1", "milestone", 250)));
        }

        [Fact]
        public void FragmentsAddBitsToTheirRankItem()
        {
            inventory.AddItems(new ItemAmountMap { { "rank_a_frag", 4 } });
            // 4 + 3 = 7 fragments stay as bits below the config's fragmentsToConvert of 10, so
            // rank_a's Amount stays 0.
            inventory.AddItems(new ItemAmountMap { { "rank_a_frag", 3 } });

            var rankItem = inventory.GetRankItem("rank_a");
            Assert.Equal(0, rankItem.Amount);
            Assert.Equal(7, rankItem.CurrentBits);
            Assert.Equal("rank_a_frag", rankItem.BitType);
        }

        [Fact]
        public void LevelItemsShareOneCapacityOtherItemsHaveTheirOwn()
        {
            // The config's maxInventoryCapacity starts at 5, which is the limit shown for this
            // level-1 player. Level items held: 3 + 1 = 4, so one more lvl_small gives 5 and fits,
            // but two lvl_big give 6 and do not. rank_a has its own maxCapacity of 2: holding 1
            // and adding 1 makes 2. The map fails because its two lvl_small would bring the level
            // items to 6.
            inventory.AddItems(new ItemAmountMap { { "lvl_small", 3 }, { "lvl_big", 1 }, { "rank_a", 1 } });

            Assert.True(inventory.CanAdd("lvl_small"));
            Assert.False(inventory.CanAdd("lvl_big", 2));
            Assert.True(inventory.CanAdd("rank_a"));
            Assert.False(inventory.CanAdd(new ItemAmountMap { { "rank_a", 1 }, { "lvl_small", 2 } }));
        }

        [Fact]
        public void UsingAMapTakesEachAmountAndNotifiesOnce()
        {
            inventory.AddItems(new ItemAmountMap { { "lvl_small", 3 }, { "refill", 2 } });
            var updates = 0;
            inventory.CacheUpdated += () => updates++;

            // 3 − 2 = 1 lvl_small and 2 − 1 = 1 refill. The whole map raises CacheUpdated once,
            // not once per entry.
            inventory.UseItems(new ItemAmountMap { { "lvl_small", 2 }, { "refill", 1 } });

            Assert.Equal(1, inventory.GetItemAmount("lvl_small"));
            Assert.Equal(1, inventory.GetItemAmount("refill"));
            Assert.Equal(1, updates);
            Assert.False(inventory.HasItems(new ItemAmountMap { { "lvl_small", 2 } }));
        }
    }
}
