/*
 * Item that also tracks rank bits. CurrentBits starts at the constructor value and changes only
 * through AddBits, while bit type and bit capacity come from ItemFactory.
 */
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Metagame {
  public class RankItem : Item {
    public int CurrentBits { get; private set; }
    public string BitType { get; set; }
    public int BitsCapacity { get; set; }

    public RankItem(string itemId, int amount, int bits) : base(itemId, amount) {
      CurrentBits = bits;
    }

    public void AddBits(int amount) {
      CurrentBits += amount;
    }
  }
}
