/*
 * One sync provider row in settings: Setup localizes its labels, SetState and SetPlayerInfo update
 * what is shown, and the button handlers raise events that the settings controller subscribes to
 * once per cell.
 */
using System;
using BRIBEVEL.Kart.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.Settings
{
    public class SyncProviderCellView : MonoBehaviour
    {
        [SerializeField] private RectTransform panelConnect;
        [SerializeField] private Text labelConnect;
        [SerializeField] private RectTransform panelDisconnect;
        [SerializeField] private Text labelDisconnect;

        [SerializeField] private Text labelPlayerName;
        [SerializeField] private Text labelPlayerLevel;
        [SerializeField] private Button btnLoad;
        [SerializeField] private Text labelLoad;
        [SerializeField] private Text labelInUse;
        
        public event Action ConnectPressed;
        public event Action DisconnectPressed;
        public event Action LoadPressed;

        private void OnDestroy()
        {
            // Clearing the events on destroy releases the handlers attached by the controller.
            ConnectPressed = null;
            DisconnectPressed = null;
            LoadPressed = null;
        }

        public void Setup()
        {
            labelConnect.text = Localization.Get("connect");
            labelDisconnect.text = Localization.Get("disconnect");
            labelLoad.text = Localization.Get("load");
            labelInUse.text = Localization.Get("in_use");
        }

        public void SetState(bool logged, bool synced)
        {
            // Exactly one of the connect and disconnect panels is visible: logged in shows
            // disconnect, logged out shows connect.
            panelConnect.gameObject.SetActive(!logged);
            panelDisconnect.gameObject.SetActive(logged);
            // A synced account shows the "in use" label in place of the load button, and an
            // unsynced one shows the button.
            btnLoad.gameObject.SetActive(!synced);
            labelInUse.gameObject.SetActive(synced);
        }

        public void SetPlayerInfo(string playerName, string playerLevel)
        {
            // Both values are shown as given; callers format the level and choose dashes for
            // missing values.
            labelPlayerName.text = playerName;
            labelPlayerLevel.text = playerLevel;
        }

        public void OnConnectPress()
        {
            ConnectPressed?.Invoke();
        }

        public void OnDisconnectPress()
        {
            DisconnectPressed?.Invoke();
        }

        public void OnLoadPress()
        {
            LoadPressed?.Invoke();
        }
    }
}
