namespace BRIBEVEL.Kart.Client.Metagame
{
    /// <summary>
    /// A cup's "type" in the cup config. A missing or unknown type reads as Story.
    /// </summary>
    public enum CupType
    {
        Story = 0,
        Event = 1,
        Ranked = 2
    }
}
