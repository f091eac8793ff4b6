/*
 * Pairs a currency id with a cost. The parameterless constructor gives an empty currency and a
 * zero cost.
 */
namespace BRIBEVEL.Kart.Client.Metagame
{
    public class GachaCost
    {
        public readonly string Currency;
        public readonly int Cost;

        public GachaCost()
        {
            Currency = "";
            Cost = 0;
        }
        public GachaCost(string currency, int cost)
        {
            Currency = currency;
            Cost = cost;
        }
    }
}
