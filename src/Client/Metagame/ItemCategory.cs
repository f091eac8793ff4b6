namespace BRIBEVEL.Kart.Client.Metagame
{
    /// <summary>
    /// How an item is used; the AI picks its moment by it.
    /// </summary>
    public enum ItemCategory
    {
        Consumable,
        LetBehind,
        ThrowForwardStraight,
        ThrowForwardFollow,
        Turbo
    }
}
