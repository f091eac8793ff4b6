using UnityEngine;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    /// <summary>
    /// Something a portal moves between the track's parallel layers.
    /// </summary>
    public interface IMultiverseLayerChangeable
    {
        int GetLayerMask();

        void SetLayerMask(LayerMask layer);
    }
}
