/*
 * Draws the two held-item slots, hiding a slot when its sprite is null; the inside frame follows
 * slot 1.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.Gameplay
{
    public class ItemDisplay : MonoBehaviour
    {
        [SerializeField] private Image insideFrameBox1;
        [SerializeField] private Image itemBox1;
        [SerializeField] private Image itemBox2;

        /// <summary>
        /// Built in Start, so UpdateSpriteSlot needs Start to have run.
        /// </summary>
        private Image[] slots;
        
        private void Start()
        {
            slots = new[] {itemBox1, itemBox2};
        }

        public void UpdateSprites(Sprite item1, Sprite item2)
        {
            itemBox1.sprite = item1;
            itemBox2.sprite = item2;
            itemBox1.gameObject.SetActive(item1 != null);
            itemBox2.gameObject.SetActive(item2 != null);
            insideFrameBox1.gameObject.SetActive(item1 != null);
        }

        /// <summary>
        /// Slot 0 is the first box and 1 the second; any other index throws. Unlike UpdateSprites,
        /// it leaves insideFrameBox1 unchanged.
        /// </summary>
        public void UpdateSpriteSlot(int slot, Sprite item)
        {
            slots[slot].sprite = item;
            slots[slot].gameObject.SetActive(item != null);
        }
    }
}
