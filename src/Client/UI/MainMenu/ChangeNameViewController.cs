/*
 * Drives a closeable dialog that renames the player. When presented, it passes ChangeName and
 * Close to the view and prefills the input from the cached name. A valid new name goes to the
 * player client while the wireframe shows a requesting state. Success closes the dialog and
 * failure opens an error popup over it; both dismiss the requesting state first.
 */
namespace BRIBEVEL.Kart.Client.UI.MainMenu
{
    using BRIBEVEL.Kart.Client.Metagame;
    using BRIBEVEL.Kart.Client.UI.Framework;
    using BRIBEVEL.Kart.Client.UI.GenericPopup;
    using System;
    using UnityEngine;

    public class ChangeNameViewController : CloseableViewController<ChangeNameView>
    {
        private readonly PlayerClient playerClient;
        private readonly PlayerCache playerCache;
        private readonly Func<GenericPopupViewController> createGenericPopup;
        private readonly SceneWireframe wireframe;

        public ChangeNameViewController(
            GameObject viewPrefab,
            PlayerClient playerClient,
            PlayerCache playerCache,
            Func<GenericPopupViewController> createGenericPopup,
            SceneWireframe wireframe) : base(viewPrefab)
        {
            this.playerClient = playerClient;
            this.playerCache = playerCache;
            this.createGenericPopup = createGenericPopup;
            this.wireframe = wireframe;
        }

        public override void OnDismiss() { }

        public override void OnPresent()
        {
            View.Setup(this.ChangeName, this.Close);
            if (!string.IsNullOrEmpty(this.playerCache.Name))
            {
                // A null or empty cached name leaves the input field as the view has it.
                View.SetupInputField(this.playerCache.Name);
            }
        }

        public void Setup(bool isCloseable)
        {
            this.View.SetClosable(isCloseable);
        }

        private void ChangeName(string name)
        {
            // Submitting the unchanged name closes the dialog without sending a request.
            if (name.Equals(this.playerCache.Name))
            {
                this.Close();
                return;
            }

            if (this.ValidateName(name))
            {
                this.wireframe.PresentRequesting();
                // The error argument is ignored, so every failure leads to the same generic popup.
                this.playerClient.ChangePlayerName(name, this.OnSuccessfulChangeName, _ => this.ShowErrorPopup());
            }
            else
            {
                this.View.ReinforceNamingRules();
            }
        }

        private bool ValidateName(string newName)
        {
            if (string.IsNullOrEmpty(newName))
            {
                return false;
            }

            // Both bounds are inclusive: "abc" (3) and a 12-character name pass, while "ab" and a
            // 13-character name fail.
            return 3 <= newName.Length && newName.Length <= 12;
        }

        private void ShowErrorPopup()
        {
            // The requesting state is dismissed before the visibility check, so it is cleared even
            // when no popup is shown.
            this.wireframe.DismissRequesting();

            // If the dialog was deactivated while the request was pending, no popup is opened.
            if (!this.View.gameObject.activeInHierarchy)
            {
                return;
            }

            const string title = "Error";
            const string message = "An error occurred while changing your name.";

            var popup = this.createGenericPopup.Invoke();
            popup.Setup(title, message);
            // The button closes the popup through the captured local.
            popup.SetupSingleButton("OK", () => popup.Close());
            popup.PresentOver(this);
        }

        private void OnSuccessfulChangeName()
        {
            this.wireframe.DismissRequesting();
            this.Close();
        }
    }
}
