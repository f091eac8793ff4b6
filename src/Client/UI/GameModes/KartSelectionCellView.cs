/*
 * Kart cell used in selection lists, adding a name, a border colored by tier, a lock panel and two
 * badges to the base kart cell.
 */
using BRIBEVEL.Kart.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.GameModes
{
    public class KartSelectionCellView : KartCellView
    {
        [SerializeField] private Text nameText;
        [SerializeField] private GameObject lockPanel;
        [SerializeField] private Image borderImage;
        [SerializeField] private GameObject kartSelectionBadge;
        [SerializeField] private GameObject upgradableBadge;

        /// <summary>
        /// Runs the base Setup first, then hides the lock panel so a reused cell starts unlocked.
        /// Cooldown shows its marker here without fading the cell.
        /// </summary>
        public void Setup(Sprite itemSprite, int cc, int stars, string name, bool bestKart, bool upgradable, bool onCooldown)
        {
            Setup(itemSprite, cc, stars);
            nameText.text = name;
            borderImage.color = GetTierColor(stars);
            lockPanel.SetActive(false);
            kartSelectionBadge.SetActive(bestKart);
            upgradableBadge.SetActive(upgradable);
            SetIsOnCooldown(onCooldown, false);
        }

        /// <summary>
        /// Only shows the lock panel; Setup is what hides it again.
        /// </summary>
        public void Lock()
        {
            lockPanel.SetActive(true);
        }

        /// <summary>
        /// The star count passed to Setup doubles as the tier here. Values 2 to 6 each have a fixed
        /// color, and any other value, including 0 or 1, gets the default color.
        /// </summary>
        private Color GetTierColor(int tier)
        {
            switch (tier)
            {
                case 2:
                    //Common +
                    return new Color(0f, 221f / 255, 204f / 255);
                case 3:
                    //Uncommon
                    return new Color(89 / 255f, 217 / 255f, 109 / 255f);
                case 4:
                    //Rare
                    return new Color(1f, 1f, 0f);
                case 5:
                    //Epic
                    return new Color(231 / 255f, 111 / 255f, 116 / 255f);
                case 6:
                    //Leggendary
                    return new Color(187 / 255f, 22 / 255f, 204 / 255f);
                default:
                    //Common
                    return new Color(191 / 255f, 233 / 255f, 1f);
            }
        }
    }
}
