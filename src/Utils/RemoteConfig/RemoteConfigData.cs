using System;

namespace BRIBEVEL.Kart.Utils.RemoteConfig
{
    /// <summary>
    /// The settings the server may change without a release; the defaults hold until it does.
    /// </summary>
    [Serializable]
    public class RemoteConfigData
    {
        /// <summary>
        /// The name of the race controls' prefab in the view bundle.
        /// </summary>
        public string GameplayController = "AnalogControllerView";
        public string OfferIapId = "offer_pack_1";
        public bool ShowSettings = true;
        public bool UploadGhostToServer = true;
    }
}
