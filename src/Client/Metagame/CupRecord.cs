/*
 * Holds a cup's id with the number of stars recorded for it.
 */
namespace BRIBEVEL.Kart.Client.Metagame
{
    public class CupRecord
    {
        public string Id;
        public int Stars;
    }
}
