/*
 * Fills a rank-upgrade cell with a sprite, a title and a count of amount over maximum, so 4 and 10
 * give "4 / 10".
 */
using BRIBEVEL.Kart.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.Common
{
    public class RankUpgradeCellView : CellView
    {
        [SerializeField]
        private Image item;
        [SerializeField]
        private Text title;
        [SerializeField]
        private Text amount;

        public  void Setup(Sprite sprite, string title, int amount, int maxAmount)
        {
            item.sprite = sprite;
            this.title.text = title;
            this.amount.text = $"{amount} / {maxAmount}";
        }
    }
}
