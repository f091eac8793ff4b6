namespace BRIBEVEL.Modules.Iap
{
    /// <summary>
    /// The store started or its product list changed; listeners read the store again.
    /// </summary>
    public class IapEvent
    {
    }

    /// <summary>
    /// A subscription's state changed.
    /// </summary>
    public class SubscriptionEvent
    {
    }
}
