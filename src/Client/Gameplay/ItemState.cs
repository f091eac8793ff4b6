namespace BRIBEVEL.Kart.Client.Gameplay
{
    /// <summary>
    /// An item's life cycle: Summon, then Use, then Expire. None is a pooled item not yet summoned.
    /// </summary>
    public enum ItemState
    {
        None,
        Summoned,
        Used,
        Expired
    }
}
