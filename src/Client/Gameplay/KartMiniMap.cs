/*
 * Shows the minimap marker and picks its background: red for an AI kart, blue otherwise, with
 * exactly one of the two active.
 */
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    public class KartMiniMap : MonoBehaviour
    {
        [SerializeField]
        private GameObject sphereHolder;
        [SerializeField]
        private GameObject redBackground;
        [SerializeField]
        private GameObject blueBackground;

        public void SetBackground(bool isAI)
        {
            sphereHolder.SetActive(true);
            redBackground.SetActive(isAI);
            blueBackground.SetActive(!isAI);
        }
    }
}
