/*
 * The phases a race can be in: waiting, countdown, started, finished.
 */
namespace BRIBEVEL.Kart.Client.Gameplay
{
    public enum RaceState
    {
        Waiting,
        Countdown,
        Started,
        Finished
    }
}
