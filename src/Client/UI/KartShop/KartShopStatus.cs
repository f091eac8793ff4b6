namespace BRIBEVEL.Kart.Client.UI.KartShop
{
    /// <summary>
    /// A shop kart as the player holds it.
    /// </summary>
    public enum KartShopStatus
    {
        CanBuy,
        Owned,
        Equipped
    }
}
