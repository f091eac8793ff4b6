namespace BRIBEVEL.Kart.Client.UI.Common
{
    /// <summary>
    /// What a menu badge counts (see BadgeSystem). An underscore names a part of the group before it.
    /// </summary>
    public enum BadgeType
    {
        None,
        Store,
        Store_Gacha,
        Store_Offers,
        Inventory,
        Inventory_Stash,
        Inventory_Reward_Stash,
        GameMode,
        GameMode_Event,
        GameMode_Ranked,
        GameMode_Story,
        Upgrade
    }
}
