namespace BRIBEVEL.Modules.AnalyticsModule
{
    /// <summary>
    /// A logger backed by the native analytics wrapper, which must be started before it logs.
    /// </summary>
    public interface ITopaz
    {
    }
}
