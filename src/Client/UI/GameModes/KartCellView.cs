/*
 * Grid cell for one kart showing its sprite, CC text, tier stars and cooldown marker. The whole
 * cell fades through a canvas group.
 */
using BRIBEVEL.Kart.Client.UI.Common;
using BRIBEVEL.Kart.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.GameModes
{
    public class KartCellView : CellView
    {
        [SerializeField] private CanvasGroup canvasGroup;
        [SerializeField] private Image item;
        [SerializeField] private Text ccLabel;
        [SerializeField] private GameObject[] tierStars;
        [SerializeField] private RectTransform cooldown;

        public void Setup(Sprite itemSprite, int cc, int stars)
        {
            item.sprite = itemSprite;
            // For example, cc 120 is shown as "120cc".
            ccLabel.text = string.Format("{0}cc", cc);
            for (var index = 0; index < tierStars.Length; index++)
            {
                var tierStar = tierStars[index];
                // The first stars entries are shown. With five star objects, stars 3 shows the
                // first three, and any value above five shows all of them.
                tierStar.SetActive(index < stars);
            }
        }

        public void SetUsed(bool isUsed)
        {
            canvasGroup.alpha = isUsed ? 0.4f : 1;
        }

        public void SetIsOnCooldown(bool isOnCoolDown, bool fadeCell = true)
        {
            cooldown.gameObject.SetActive(isOnCoolDown);
            // Cooldown can only lower alpha, never raise it, so a cell already faded as used stays
            // faded. With fadeCell false, alpha is left unchanged.
            canvasGroup.alpha = isOnCoolDown && fadeCell ? 0.4f : canvasGroup.alpha;
        }
    }
}
