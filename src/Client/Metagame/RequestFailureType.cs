namespace BRIBEVEL.Kart.Client.Metagame
{
    /// <summary>
    /// What a failed request does beyond its own failure callback (see MetagameClientQueue).
    /// </summary>
    public enum RequestFailureType
    {
        /// <summary>Runs the global failure handling: the queue is aborted and the after-error callback runs.</summary>
        Handle,
        /// <summary>Only finishes the request, so the queue moves on.</summary>
        Ignore
    }
}
