namespace BRIBEVEL.Kart.Client.UI.Common
{
    /// <summary>
    /// What a cell view factory gets to build the view of one cell.
    /// </summary>
    public class CellContext
    {
        public int Index { get; set; }

        public string ItemId { get; set; }
    }
}
