namespace BRIBEVEL.Kart.Client.UI.Common
{
    /// <summary>
    /// The owner of a CellCollectionController; tag tells which of its collections calls.
    /// </summary>
    public interface ICellCollectionDelegate
    {
        bool CanSelectCell(int tag);

        void OnCellsUpdated(int tag);
    }
}
