namespace BRIBEVEL.Kart.Client.Metagame
{
    /// <summary>
    /// The menu tutorial's steps in the order they are done. TutorialCache stores the value as an
    /// int and compares steps by order.
    /// </summary>
    public enum MetagameTutorialStep
    {
        Upgrade = 0,
        Race = 1,
        Completed = 2
    }
}
