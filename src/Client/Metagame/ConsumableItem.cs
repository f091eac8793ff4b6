/*
 * Inventory item with consumable data: a type matched against the string constants below, a tier,
 * a bonus, a hard-currency cost and a store flag. ItemFactory sets all of these after
 * construction, using -1 as the cost when the store doesn't sell the item.
 */
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Metagame {
  public class ConsumableItem : Item {
    public const string ConsumableTypeRefillEnergy = "energyRefill";
    public const string ConsumableTypeEndurance = "endurance";
    public const string ConsumableTypeTeamEndurance = "teamEndurance";
    public const string ConsumableTypeRebuild = "rebuild";
    public const string ConsumableTypeTeamRebuild = "teamRebuild";

    public string Type { get; set; }
    public int Tier { get; set; }
    public int Bonus { get; set; }
    public int Cost { get; set; }
    public bool AvailableInStore { get; set; }

    public ConsumableItem(string itemId, int amount) : base(itemId, amount) { }
  }
}
