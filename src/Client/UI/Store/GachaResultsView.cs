/*
 * Holds the panels of the gacha results screen and passes the OK button on to a close callback.
 * The controller hides the panels while the opening plays, shows them, fills RewardsContent with
 * reward cells and only then calls Setup.
 */
using System;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.UI.Store
{
    public class GachaResultsView : MonoBehaviour
    {
        private Action closeAction;

        [SerializeField]
        private GameObject mainPanel;
        [SerializeField]
        private GameObject rewardsPanel;
        [SerializeField]
        private GameObject okButton;

        public Transform RewardsContent
        {
            get { return rewardsPanel.transform; }
        }

        public void SetRewardViewsVisible(bool visible)
        {
            mainPanel.SetActive(visible);
            rewardsPanel.SetActive(visible);
            okButton.SetActive(visible);
        }

        public void Setup(Action onCloseAction)
        {
            closeAction = onCloseAction;
        }

        public void OnOkButtonClick()
        {
            // Before Setup has been called there is no callback, so an OK click does nothing.
            closeAction?.Invoke();
        }
    }
}
