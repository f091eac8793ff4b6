/*
 * Plain data for one task entry. Points is held as a string.
 */
using SimpleJson;
namespace BRIBEVEL.Kart.Client.Metagame {
  public class TaskItem {
    public string Id;
    public string Description;
    public string Points;
  }
}
