/*
 * Identifies a reward source by type, id and tier, either built directly or parsed from a
 * type-id-tier string.
 */
using SimpleJson;
using BRIBEVEL.Kart.Utils;
using System;

namespace BRIBEVEL.Kart.Client.Metagame {
  public class TaskSource {
    public readonly string Id;
    readonly string type;
    readonly long tier;

    public TaskSource(string source) {
      string[] parts = source.Split('-');
      // Any other number of dash-separated parts leaves every field unset, and a non-numeric tier
      // makes long.Parse throw.
      if (parts.Length != 3) {
        return;
      }
      type = parts[0];
      Id = parts[1];
      tier = long.Parse(parts[2]);
    }

    public TaskSource(string id, string type, long tier) {
      Id = id;
      this.type = type;
      this.tier = tier;
    }

    public bool Equals(TaskSource obj) {
      return Id.Equals(obj.Id) && type.Equals(obj.type) && tier == obj.tier;
    }

    public string GetDescription() {
      return string.Format("{0}: {1}", type, tier);
    }
  }
}
