namespace BRIBEVEL.Kart.Client.Metagame
{
    /// <summary>
    /// Stars earned in a cup, cast from the record's star count.
    /// </summary>
    public enum CupStars
    {
        Zero = 0,
        One = 1,
        Two = 2,
        Three = 3
    }
}
