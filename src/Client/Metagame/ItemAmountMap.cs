/*
 * Counts items by string id in a dictionary. Helpers add counts, read them with a default, scale
 * them and order them. Extension methods build such maps from pair lists, id arrays, protobuf map
 * fields, plain dictionaries and JSON objects. Building from lists goes through Increase, so
 * repeated ids add up instead of overwriting each other.
 */
using System.Collections.Generic;
using System.Linq;
using Google.Protobuf.Collections;

namespace BRIBEVEL.Kart.Client.Metagame
{
    public class ItemAmountMap : Dictionary<string, int>
    {
        public ItemAmountMap()
        {
        }

        public ItemAmountMap(IDictionary<string, int> dict)
            : base(dict)
        {
        }

        /// <summary>
        /// Adds every count in rhs to this map; rhs itself is not changed.
        /// </summary>
        public void Absorb(ItemAmountMap rhs)
        {
            foreach (KeyValuePair<string, int> elem in rhs)
            {
                Increase(elem.Key, elem.Value);
            }
        }

        public int GetAmount(string key, int defaultValue = 0)
        {
            if (ContainsKey(key) == false)
            {
                return defaultValue;
            }

            return this[key];
        }

        /// <summary>
        /// A missing key starts at defaultValue before amount is added, so Increase("xp", 5) on an
        /// empty map leaves 5.
        /// </summary>
        public void Increase(string key, int amount = 1, int defaultValue = 0)
        {
            if (ContainsKey(key) == false)
            {
                this[key] = defaultValue;
            }

            this[key] += amount;
        }

        public void Multiply(int amount)
        {
            // Keys are copied to a list first, so values can be set without changing the
            // dictionary while its own key collection is being enumerated.
            foreach (string key in Keys.ToList())
            {
                this[key] = this[key] * amount;
            }
        }

        /// <summary>
        /// Orders keys from highest to lowest by a weight looked up from their first four
        /// characters. Unknown prefixes weigh 5, which falls between "hard" (3) and "leve" (7).
        /// Example: "kart_a" (10) comes before "gold" (5), which comes before "xp" (1). Keys with
        /// equal weight may come out in any order, because List.Sort is not stable.
        /// </summary>
        public ItemAmountMap SortByRelevanceNew()
        {
            var sortMap = new Dictionary<string, int>() { { "kart", 10 }, { "gach", 9 }, { "rank", 8 }, { "leve", 7 }, { "hard", 3 }, { "soft", 2 }, { "xp", 1 } };

            var keys = Keys.ToList();
            keys.Sort((a, b) =>
            {
                var sa = new string(a.Take(4).ToArray());
                var sb = new string(b.Take(4).ToArray());
                var sortA = sortMap.ContainsKey(sa) ? sortMap[sa] : 5;
                var sortB = sortMap.ContainsKey(sb) ? sortMap[sb] : 5;
                return sortB - sortA; //!< Reversed, since we go from higher to lower value (10 for kart is higher than 1 for xp)
            });

            // A new map is filled in sorted order, and this map is left as it was.
            var sortedItemAmountMap = new ItemAmountMap();
            foreach (var key in keys)
            {
                sortedItemAmountMap.Add(key, this[key]);
            }

            return sortedItemAmountMap;
        }

    }

    [System.Serializable]
    public class ItemAmountPair
    {
        public string ItemId;
        public int Amount;
    }

    [System.Serializable]
    public class ItemAmountPairListWrapper
    {
        public ItemAmountPair[] ItemAmountPairs;
    }

    public static class ItemAmountMapEx
    {
        public static ItemAmountMap ToItemAmountMap(this IEnumerable<ItemAmountPair> data)
        {
            var itemMap = new ItemAmountMap();
            foreach (var itemAmountPair in data)
            {
                itemMap.Increase(itemAmountPair.ItemId, itemAmountPair.Amount);
            }

            return itemMap;
        }

        public static ItemAmountMap ToItemAmountMap(this string[] itemIds)
        {
            // Each id counts 1 per occurrence, so an id listed twice gets 2.
            return ToItemAmountMap(itemIds.Select(iid => new ItemAmountPair() { ItemId = iid, Amount = 1 }).ToArray());
        }

        public static ItemAmountMap ToItemAmountMap(this MapField<string, int> reward)
        {
            var itemAmountMap = new ItemAmountMap();
            itemAmountMap.Absorb(reward.ToDictionary(i => i.Key, i => i.Value).ToItemAmountMap());
            return itemAmountMap;
        }

        public static ItemAmountMap ToItemAmountMap(this Dictionary<string, int> dict)
        {
            return new ItemAmountMap(dict);
        }

        /// <summary>
        /// Config JSON such as { "hard": 10 }; each value is converted to an int.
        /// </summary>
        public static ItemAmountMap ToItemAmountMap(this SimpleJson.JsonObject json)
        {
            return json.ToDictionary(i => i.Key, i => System.Convert.ToInt32(i.Value)).ToItemAmountMap();
        }
    }
}
