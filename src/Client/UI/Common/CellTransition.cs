namespace BRIBEVEL.Kart.Client.UI.Common
{
    /// <summary>
    /// How a cell view enters (see CellCollectionController.PerformAnimationToCell).
    /// </summary>
    public enum CellTransition
    {
        Scale,
        Translate,
        FadeIn,
        None
    }
}
