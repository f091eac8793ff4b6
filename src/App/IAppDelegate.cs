namespace BRIBEVEL.Kart.App
{
    /// <summary>
    /// What the game's clients may ask of the app: a restart after the account changed.
    /// </summary>
    public interface IAppDelegate
    {
        void RestartGame();
    }
}
