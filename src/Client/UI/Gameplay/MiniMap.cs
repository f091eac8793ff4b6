/*
 * Assigns the track map sprite and the karts render texture to the minimap and makes both images
 * visible.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.Gameplay
{
    public class MiniMap : MonoBehaviour
    {
        [SerializeField] private Image mapImage;
        [SerializeField] private RawImage kartsImage;

        public void SetMiniMapTextures(Sprite mapTexture, RenderTexture kartsTexture)
        {
            mapImage.sprite = mapTexture;
            kartsImage.texture = kartsTexture;
            mapImage.gameObject.SetActive(true);
            kartsImage.gameObject.SetActive(true);
        }
    }
}
