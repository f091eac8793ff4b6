/*
 * Drives the settings popup: on present it fills the view with the current global volume and app
 * version, subscribes to the view's events and configures one cell per sync provider. Each enabled
 * provider cell shows login and sync state plus the linked account's name and level, fetched from
 * the sync client. Connect, disconnect and load presses run login, logout and account sync, with a
 * requesting overlay during calls and a confirmation popup before recovering a found account.
 * Volume changes apply immediately and are saved on dismiss.
 */
using System;
using System.Collections.Generic;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Framework;
using BRIBEVEL.Kart.Client.UI.GenericPopup;
using BRIBEVEL.Kart.Utils;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.UI.Settings
{
    public class SettingsPopupViewController : CloseableViewController<SettingsPopupView>
    {
        private readonly SceneWireframe wireframe;
        private readonly SyncClient syncClient;
        private readonly Func<GenericPopupViewController> createGenericPopupVc;
        /// <summary>
        /// Provider cells that already have their press handlers attached; Add returning false on a
        /// later present keeps the lambdas from being attached twice.
        /// </summary>
        private readonly HashSet<SyncProviderCellView> wiredProviderViews = new HashSet<SyncProviderCellView>();
        
        public SettingsPopupViewController(GameObject viewPrefab, SceneWireframe wireframe, 
            SyncClient syncClient, Func<GenericPopupViewController> createGenericPopupVc)
            : base(viewPrefab)
        {
            this.wireframe = wireframe;
            this.syncClient = syncClient;
            this.createGenericPopupVc = createGenericPopupVc;
        }

        public override void OnPresent()
        {
            View.Setup(AudioListener.volume);
            View.SetVersion("v" + Application.version);
            // These subscriptions are matched by the removals in OnDismiss; without that pairing
            // each re-present would add another handler and fire actions several times.
            View.CloseClicked += Close;
            View.SupportClicked += OnSupportClick;
            View.AudioSliderMoved += OnAudioMove;
            
            // Runs on every OnPresent; handlers are added to each provider cell only once.
            SetupSyncProvider(SyncProviderType.Facebook);
            SetupSyncProvider(SyncProviderType.GameCenter);
            SetupSyncProvider(SyncProviderType.GooglePlay);
        }

        private void SetupSyncProvider(SyncProviderType provider)
        {
            var providerView = GetView(provider);

            if (!syncClient.IsEnabled(provider))
            {
                // A provider the sync client does not enable gets its cell hidden and no handlers
                // or state.
                providerView.gameObject.SetActive(false);
                return;
            }
            
            providerView.gameObject.SetActive(true);
            providerView.Setup();
            if (wiredProviderViews.Add(providerView))
            {
                providerView.ConnectPressed += () => HandleLogin(provider);
                providerView.DisconnectPressed += () => HandleLogout(provider);
                providerView.LoadPressed += () => HandleSync(provider);
            }
            SetupSyncProviderSettings(provider);
        }

        private void SetupSyncProviderSettings(SyncProviderType provider)
        {
            var providerView = GetView(provider);
            // Clears stale name and level before the asynchronous account lookup fills them in.
            providerView.SetPlayerInfo(string.Empty, string.Empty);

            void SetupForState()
            {
                providerView.SetState(syncClient.IsLoggedIn(provider), syncClient.IsSynced(provider));
            }

            void SetupPlayerInfo(PlayerRecoveryInfo recoveryInfo)
            {
                var recoveryName = string.IsNullOrEmpty(recoveryInfo.Name) ? "-" : recoveryInfo.Name;
                // Level 7 shows as "LVL 7"; a negative level, as used by the fallback below, shows
                // as "-", as does an empty name.
                var recoveryLevel = recoveryInfo.Level < 0 ? "-" : string.Format("LVL {0}", recoveryInfo.Level);
                providerView.SetPlayerInfo(recoveryInfo.AccessToken, recoveryInfo.PublicId);

                providerView.SetPlayerInfo(recoveryName, recoveryLevel);
                SetupForState();
            }

            // State is applied at once from the sync client, then applied again when the account
            // lookup answers.
            SetupForState();
            
            syncClient.GetAccount(provider, SetupPlayerInfo, ()=>
            {
                // When the lookup takes its failure path, placeholder info with empty strings and
                // level -1 shows dashes for both name and level.
                SetupPlayerInfo(new PlayerRecoveryInfo(string.Empty, string.Empty, string.Empty, -1));
            }, false);
        }

        private SyncProviderCellView GetView(SyncProviderType provider)
        {
            switch (provider)
            {
                case SyncProviderType.Facebook:
                    return View.FacebookProvider;
                case SyncProviderType.GameCenter:
                    return View.GameCenterProvider;
                case SyncProviderType.GooglePlay:
                    return View.GooglePlayProvider;
                default:
                    return null;
            }
        }

        public override void OnDismiss()
        {
            View.CloseClicked -= Close;
            View.SupportClicked -= OnSupportClick;
            View.AudioSliderMoved -= OnAudioMove;
            
            // Persists the volume stored by OnAudioMove; slider moves only set the value, and
            // saving happens once here.
            EnvPlayerPrefs.Save();
        }

        private void OnSupportClick()
        {
        }

        private void OnAudioMove(float value)
        {
            // Clamps out-of-range values, so 1.3 becomes 1 and -0.2 becomes 0, before applying and
            // storing the global volume.
            AudioListener.volume = Mathf.Clamp01(value);
            EnvPlayerPrefs.SetFloat("global_volume", AudioListener.volume);
        }

        private void HandleLogin(SyncProviderType provider)
        {
            wireframe.PresentRequesting();
            // Every outcome dismisses the requesting overlay first. A successful login goes
            // straight on to a sync; the second outcome refreshes the cell and reports the login
            // error, the third only refreshes the cell.
            syncClient.Login(provider, () =>
            {
                wireframe.DismissRequesting();
                HandleSync(provider);
            }, () =>
            {
                wireframe.DismissRequesting();
                SetupSyncProviderSettings(provider);
                HandleError(Localization.Get("sync_login_error"));
            }, () =>
            {
                wireframe.DismissRequesting();
                SetupSyncProviderSettings(provider);
            });
        }

        /// <summary>
        /// Logout is skipped when the client does not allow it. The cell is refreshed at once.
        /// </summary>
        private void HandleLogout(SyncProviderType provider)
        {
            if (syncClient.CanLogout(provider))
            {
                syncClient.Logout(provider);
                SetupSyncProviderSettings(provider);
            }
        }

        private void HandleSync(SyncProviderType provider)
        {
            wireframe.PresentRequesting();
            // The first outcome just refreshes the cell. The second hands over the found account's
            // recovery info and asks the player whether to load it; yes recovers by its public id
            // and access token, no closes the popup. The third reports the error and refreshes.
            syncClient.SyncAccount(provider, () =>
            {
                wireframe.DismissRequesting();
                SetupSyncProviderSettings(provider);
            }, recoveryInfo =>
            {
                wireframe.DismissRequesting();
                SetupSyncProviderSettings(provider);
                var syncPopup = createGenericPopupVc();
                syncPopup.Setup(Localization.Get("load_account_title"), Localization.Get("load_account_text"));
                syncPopup.SetupTwoButtons(Localization.Get("no"), () =>
                    {
                        syncPopup.Close();
                    }, Localization.Get("yes"), () =>
                    {
                        syncClient.RecoverAccount(provider, recoveryInfo.PublicId, recoveryInfo.AccessToken);
                    },
                    GenericPopupView.IconType.IconTypeNone,
                    GenericPopupView.IconType.IconTypeNone);
                syncPopup.PresentOver(wireframe.CurrentViewController);
            }, () =>
            {
                wireframe.DismissRequesting();
                HandleError(Localization.Get("sync_login_error"));
                SetupSyncProviderSettings(provider);
            });
        }

        private void HandleError(string message)
        {
        }
    }
}
