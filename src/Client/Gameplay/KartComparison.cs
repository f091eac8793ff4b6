namespace BRIBEVEL.Kart.Client.Gameplay
{
    /// <summary>
    /// A kart's CC against the player's, shown on its name tag.
    /// </summary>
    public enum KartComparison
    {
        Weaker,
        Similar,
        Stronger
    }
}
