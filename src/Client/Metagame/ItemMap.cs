using System.Collections.Generic;

namespace BRIBEVEL.Kart.Client.Metagame {
  /// <summary>
  /// Map containing all items. Id is the key, Item the value.
  /// </summary>
  public class ItemMap : Dictionary<string, Item> {
    /// <summary>
    /// Keeps the parameterless constructor so an empty map can be created and filled later.
    /// </summary>
    public ItemMap() { }
    public ItemMap(IDictionary<string, Item> dict) : base(dict) { }
  }

  public static class ItemMapEx {
    /// <summary>
    /// Copies the entries into a new map, so later changes to the source dictionary are not seen.
    /// </summary>
    public static ItemMap ToItemMap(this Dictionary<string, Item> dict) {
      return new ItemMap(dict);
    }
  }
}
