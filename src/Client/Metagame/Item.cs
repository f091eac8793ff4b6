/*
 * Base inventory entry with an id and a count that changes only through Add and Subtract. Sprite,
 * sale reward and capacity are set afterwards by ItemFactory.
 */
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Metagame {
  public class Item {
    public string Id { get; }
    public int Amount { get; private set; }
    public Sprite Sprite { get; set; }
    public RewardMap SaleReward { get; set; }
    public int Capacity { get; set; }

    public Item(string itemId, int amount) {
      Id = itemId;
      Amount = amount;
    }

    public void Add(int amount) {
      Amount += amount;
    }

    public void Subtract(int amount) {
      Amount -= amount;
    }
  }
}
