using UnityEngine;

namespace BRIBEVEL.Kart.Client.Gameplay.Ghost
{
    /// <summary>
    /// This class is a wrapper around the save providers.
    /// </summary>
    public class GhostingSaveProvider
    {
        private BaseSaveProvider saveProvider;

        public BaseSaveProvider Provider => saveProvider;

        public GhostingSaveProvider()
        {
            // Always wraps a GhostSaveHandler.
            saveProvider = new GhostSaveHandler();
        }
    }
}
