 /*
  * Shows a count badge for its BadgeType. The badge registers with BadgeSystem on Start,
  * deregisters when destroyed, and is updated through SetAmount.
  */
 using BRIBEVEL.Kart.Client.Metagame;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.Common
{
    public class BadgeView : MonoBehaviour
    {
        [SerializeField]
        private BadgeType type;

        [SerializeField]
        private Text label;

        [SerializeField] private GameObject smallGlow;

        public BadgeType Type
        {
            get { return type; }
        }

        private void Start()
        {
            BadgeSystem.Register(this);
        }

        private void OnDestroy()
        {
            BadgeSystem.Deregister(this);
        }

        private void SetText(string text)
        {
            label.text = text;
            gameObject.SetActive(true);
        }

        public void SetAmount(int amount)
        {
            // Zero or less hides the badge. Exactly 1 shows an empty label plus the small glow.
            // Two or more show the number without the glow.
            if (amount <= 0)
            {
                gameObject.SetActive(false);
            }
            else
            {
                SetText(amount > 1 ? string.Format("{0}", amount) : string.Empty);
            }
            smallGlow.SetActive(amount == 1);
        }
    }
}
