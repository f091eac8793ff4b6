/*
 * Describes an in-app purchase item by its id and rewards, along with a display name, sprite id,
 * price and end time.
 */
using System;
using System.Linq;
using BRIBEVEL.Modules.Iap;

namespace BRIBEVEL.Kart.Client.Metagame
{
    public class IapItem
    {
        public string Id;
        public string Name;
        public string SpriteId;
        public int Price;
        public RewardMap Rewards;
        private string price;
        public DateTime EndDateTime;

        public IapItem(string id, RewardMap rewards)
        {
            Id = id;
            Rewards = rewards;
        }

        public string GetPrice()
        {
            // The store price string is fetched from Iap on the first call and then cached. A null
            // result is fetched again on the next call.
            return price ?? (price = Iap.GetItemPrice(Id));
        }

        public bool IsOffer()
        {
            // The item counts as an offer when it has more than one reward.
            return Rewards.RewardsCount() > 1;
        }

        public string FirstRewardId()
        {
            // First() throws if the rewards map is empty.
            return Rewards.ToItemAmountMap().First().Key;
        }
    }
}
