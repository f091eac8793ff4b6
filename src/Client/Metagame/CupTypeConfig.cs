namespace BRIBEVEL.Kart.Client.Metagame
{
    /// <summary>
    /// Cup kinds by their race format. A grand prix is a story cup: a series of tracks raced in a row.
    /// </summary>
    public static class CupTypeConfig
    {
        public const CupType GRAND_PRIX = CupType.Story;
    }
}
