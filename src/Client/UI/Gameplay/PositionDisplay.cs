/*
 * Shows the race position as a sprite picked from an ordered list, where position 1 uses the first
 * entry.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.Gameplay
{
    public class PositionDisplay : MonoBehaviour
    {
        [SerializeField] private List<Sprite> positionSprites;
        [SerializeField] private Image positionImage;
        
        public void SetPosition(int position)
        {
            // Out-of-range positions fall back to the last sprite: with 8 sprites, 0 or 9 both
            // show the eighth. An empty list makes Last throw.
            if (position < 1 || position > positionSprites.Count)
            {
                positionImage.sprite = positionSprites.Last();
                return;
            }
            
            positionImage.sprite = positionSprites[position - 1];
        }
    }
}
