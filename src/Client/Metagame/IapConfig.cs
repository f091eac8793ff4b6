/*
 * Turns each entry of the "products" JSON object into an IapItem carrying its prize rewards,
 * localized name, sprite, price and optional end date. GetIaps builds a new list of new items on
 * every call.
 */
using System.Collections.Generic;
using System.Linq;
using BRIBEVEL.Kart.Utils;

namespace BRIBEVEL.Kart.Client.Metagame
{
    public class IapConfig
    {
        private readonly SimpleJson.JsonObject iapsData;
        private readonly string id;

        public IapConfig(SimpleJson.JsonObject data)
        {
            this.iapsData = data.Get<SimpleJson.JsonObject>("products");
        }

        private IapItem InstantiateIap(SimpleJson.JsonObject iapData)
        {
            // A missing "name" passes null to Localization.Get, and a missing "price" gives 0.
            IapItem iap = new IapItem(iapData.Get<string>("id"), iapData.Get<SimpleJson.JsonObject>("prize").ToRewardMap())
            {
                Name = Localization.Get(iapData.GetWithDefault<string>("name", null)),
                SpriteId = iapData.GetWithDefault<string>("sprite", null),
                Price = iapData.GetWithDefault<int>("price", 0)
            };

            string endDate = iapData.GetWithDefault<string>("endDate", null);

            // Without "endDate", EndDateTime keeps whatever value IapItem starts with.
            if(endDate != null)
            {
                iap.EndDateTime = TimeFormatter.ParseStringDate(endDate);
            }

            return iap;
        }

        public IEnumerable<IapItem> GetIaps()
        {
            return this.iapsData.Keys.Select(key => this.iapsData.Get<SimpleJson.JsonObject>(key)).Select(this.InstantiateIap).ToList();
        }
    }
}
