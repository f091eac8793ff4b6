/*
 * Inventory item carrying a level-bit value and a 1.5x class-bonus value, both set by ItemFactory.
 */
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Metagame {
  public class LevelItem : Item {
    public int BitValue { get; set; }
    public int BitValueClassBonus { get; set; }

    public LevelItem(string itemId, int amount) : base(itemId, amount) { }
  }
}
