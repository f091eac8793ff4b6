namespace BRIBEVEL.Kart.Client.Metagame
{
    /// <summary>
    /// None is no item held; Nothing ends an item's NextId chain, so an unset NextId ends it too.
    /// </summary>
    public enum ItemId
    {
        None,
        Nothing = None,
        Banana,
        TripleBanana,
        GreenShell,
        TripleGreenShell,
        RedShell,
        TripleRedShell,
        BlueShell,
        Bomb,
        Coin,
        Turbo,
        TripleTurbo,
        GoldenTurbo,
        Star
    }
}
