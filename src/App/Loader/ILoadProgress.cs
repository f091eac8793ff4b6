namespace BRIBEVEL.Kart.App.Loader
{
    /// <summary>
    /// One named load; LoadProgress runs from 0 to 1.
    /// </summary>
    public interface ILoadProgress
    {
        string LoadName { get; }
        float LoadProgress { get; }
    }
}
