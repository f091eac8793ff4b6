/*
 * Tests how rewards become RewardMaps and reach the caches. A Protos.Reward parsed from JSON is
 * converted with ToRewardMap(), and an ItemAmountMap is sorted into items, currencies and karts
 * with the item config.
 */
using BRIBEVEL.Kart.Client.Metagame;
using Xunit;

namespace Kart.Tests.Metagame
{
    public class RewardMapTests
    {
        readonly MetagameItemConfig itemConfig = MetagameData.ItemConfig();
        readonly PlayerCache playerCache = MetagameData.PlayerCache();

        [Fact]
        public void ResponseRewardGoesToPlayerAndInventory()
        {
            // The inventory shares this test's playerCache, so currencies and items land in caches
            // tied to one player.
            var inventory = MetagameData.InventoryCache(itemConfig, playerCache);
            var reward = Protos.Reward.Parser.ParseJson("""
                { "currencies": { "soft": 100, "hard": -5 }, "items": { "lvl_small": 2, "refill": 1 } }
                """).ToRewardMap();

            reward.GiveCurrenciesTo(playerCache);
            reward.GiveItemsTo(inventory);

            // Soft goes from 0 to 100. Hard was 0 and the reward holds −5, yet the test expects 0,
            // not −5.
            Assert.Equal(100, playerCache.Soft);
            Assert.Equal(0, playerCache.Hard);
            Assert.Equal(2, inventory.GetItemAmount("lvl_small"));
            Assert.Equal(1, inventory.GetItemAmount("refill"));
        }

        [Fact]
        public void ItemAmountsAreSortedIntoItemsCurrenciesAndKarts()
        {
            // rank_a_frag is a fragment id in the config and "hard" is a currency name. kart_blue
            // is nowhere in the config, yet it is expected under Karts.
            var reward = new ItemAmountMap { { "rank_a_frag", 3 }, { "hard", 5 }, { "kart_blue", 1 } }.ToRewardMap(itemConfig);

            Assert.Equal(3, reward.Items.GetAmount("rank_a_frag"));
            Assert.Equal(5, reward.Currencies.GetAmount("hard"));
            Assert.Equal(1, reward.Karts.GetAmount("kart_blue"));
            // One entry in each of the three kinds counts as 3.
            Assert.Equal(3, reward.RewardsCount());
        }
    }
}
