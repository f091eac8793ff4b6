namespace BRIBEVEL.Kart.Client.UI.Inventory
{
    /// <summary>
    /// The stash tabs, in the order of the inventory's stashes. The tab buttons pass these values
    /// as ints (InventoryStashView.OnTabSelect).
    /// </summary>
    public enum StashType
    {
        Level,
        Rank,
        Consumable,
        Reward
    }
}
