namespace BRIBEVEL.Kart.Client.UI.Framework
{
    /// <summary>
    /// A view asks its controller, through this, to push fresh data into it.
    /// </summary>
    public interface IDataProvider
    {
        void RequestUpdate();
    }
}
