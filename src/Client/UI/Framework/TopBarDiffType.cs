namespace BRIBEVEL.Kart.Client.UI.Framework
{
    /// <summary>
    /// The top bar value a TopBarDiff animates: soft or hard currency, level or experience.
    /// </summary>
    public enum TopBarDiffType
    {
        Soft,
        Hard,
        Level,
        XP
    }
}
