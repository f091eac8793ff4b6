/*
 * A titled container that places cup cells under its content rect and shows or hides a lock icon.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.GameModes
{
    public class StorySeasonCell : MonoBehaviour
    {
        [SerializeField] private RectTransform content;
        [SerializeField] private Text seasonName;
        [SerializeField] private RectTransform lockIcon;

        public void SetTitle(string title)
        {
            seasonName.text = title;
        }

        public void AddCupCell(StoryGenericCell cell)
        {
            // Passing false for worldPositionStays lets the cell take its layout from the content
            // rect instead of keeping its world position.
            cell.transform.SetParent(content, false);
        }

        public void SetLock(bool locked)
        {
            lockIcon.gameObject.SetActive(locked);
        }
    }
}
