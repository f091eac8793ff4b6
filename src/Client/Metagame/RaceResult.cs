/*
 * Holds one racer's result: player id, name, position, time and endurance.
 */
namespace BRIBEVEL.Kart.Client.Metagame
{
    public class RaceResult
    {
        public string PlayerId;
        public string Name;
        public int Position;
        public float Time;
        public int Endurance;
    }
}
