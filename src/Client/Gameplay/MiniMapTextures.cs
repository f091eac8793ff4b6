using UnityEngine;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    /// <summary>
    /// The track scene's minimap: the map picture and the texture its kart markers are drawn to.
    /// </summary>
    public class MiniMapTextures : MonoBehaviour
    {
        public Sprite MapTexture;
        public RenderTexture KartsTexture;
    }
}
