/*
 * Pairs a spawn index with a player id.
 */
namespace BRIBEVEL.Kart.Client.Gameplay
{
    public class RaceSpawnPositionContext
    {
        public int Index;
        public string PlayerId;
    }
}
