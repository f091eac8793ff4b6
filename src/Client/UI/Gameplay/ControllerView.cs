/*
 * Base for on-screen controllers. It holds the input and item handlers that subclasses write to
 * and an InputTouched callback, and it forwards item sprites to a shared display. Handler
 * references are dropped on destroy.
 */
using System;
using BRIBEVEL.Kart.Client.Gameplay;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.Gameplay
{
    public class ControllerView : MonoBehaviour
    {
        /// <summary>
        /// Outside code can inject the handler, but only subclasses can read it back.
        /// </summary>
        public PlayerInputHandler InputHandler { protected get; set; }
        public PlayerItemHandler ItemHandler { get; set; }

        [SerializeField] private ItemDisplay itemDisplay;
        public Action InputTouched;

        /// <summary>
        /// The item display appears from FinishLapTutorial onward; overrides call this first and
        /// then add their own gating.
        /// </summary>
        public virtual void SetTutorialMode(TutorialStep tutorialStep)
        {
            itemDisplay.gameObject.SetActive(tutorialStep >= TutorialStep.FinishLapTutorial);
        }

        public void SetItemSprites(Sprite first, Sprite second)
        {
            itemDisplay.UpdateSprites(first,second);
        }

        public void SetFirstSlotItemSprite(Sprite sprite)
        {
            // Slots 0 and 1 match the first and second sprites of SetItemSprites.
            itemDisplay.UpdateSpriteSlot(0,sprite);
        }

        public void SetSecondSlotItemSprite(Sprite sprite)
        {
            itemDisplay.UpdateSpriteSlot(1,sprite);
        }

        private void OnDestroy()
        {
            InputHandler = null;
            ItemHandler = null;
        }
    }
}
