/*
 * Triggers the controllable's item use once for each LeftShift release or externally set press,
 * unless use is disabled.
 */
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    public class PlayerItemHandler : MonoBehaviour, IInputHandler
    {
        private bool pressedUse;
        private bool useEnabled = true;

        public bool PressedUse
        {
            private get { return pressedUse || Input.GetKeyUp(KeyCode.LeftShift); }
            set { pressedUse = value; }
        }

        public IControllable Controllable { private get; set; }

        public void SetActive(bool active)
        {
            enabled = active;
        }

        public void SetEnabled(bool isEnabled)
        {
            useEnabled = isEnabled;
        }

        private void Update()
        {
            // While use is disabled the press flag is kept, so a pending press fires once use is
            // re-enabled.
            if (!useEnabled || !PressedUse) return;

            // Clearing the flag first makes each press trigger only one use.
            PressedUse = false;
            Controllable.OnUseItem();
        }
    }
}
