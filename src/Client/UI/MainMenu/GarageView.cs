/*
 * Garage screen view that ties the UI to 3D scene objects. Setup finds the garage camera and the
 * gacha and featured-kart spawn points, then starts the camera with the touch-drag input. Later
 * calls place or clear objects at those points and toggle camera rotation, each skipping its work
 * when its target wasn't found. Currency and XP rewards animate from fixed origin objects to a
 * destination the caller gives, all through one shared animator.
 */
namespace BRIBEVEL.Kart.Client.UI.MainMenu
{
    using DG.Tweening;
    using BRIBEVEL.Kart.Client.Metagame;
    using BRIBEVEL.Kart.Client.UI.Common;
    using UnityEngine;
    using UnityEngine.UI;

    public class GarageView : TopBarHolderView
    {
        [SerializeField]
        private CurrencyAnimator currencyAnimator;
        [SerializeField]
        private GameObject softCurrencyAnimationOrigin;
        [SerializeField]
        private GameObject hardCurrencyAnimationOrigin;
        [SerializeField]
        private GameObject xpAnimationOrigin;
        [SerializeField]
        private TouchDrag touchDrag;
        public FeedbackMessageView Feedback;

        private GarageCamera garageCamera;
        private GarageGachaSpawnPoint gachaSpawnPoint;
        private GarageFeaturedKartSpawnPoint featuredSpawnPoint;

        public GarageCamera GarageCamera => this.garageCamera;

        public void Setup()
        {
            // FindObjectOfType returns the first active match or null. Setup must run before the
            // other scene methods can do anything.
            this.garageCamera = FindObjectOfType<GarageCamera>();
            this.gachaSpawnPoint = FindObjectOfType<GarageGachaSpawnPoint>();
            this.featuredSpawnPoint = FindObjectOfType<GarageFeaturedKartSpawnPoint>();
            // This call has no null check, so the scene needs a GarageCamera.
            this.garageCamera.InitCamera(this.touchDrag);
        }

        public void StopCamera()
        {
            if (this.garageCamera != null)
            {
                this.garageCamera.StopCamera();
            }
        }

        public void SetFeaturedKart(GameObject featuredKartObject)
        {
            if (this.featuredSpawnPoint != null)
            {
                this.featuredSpawnPoint.SetObject(featuredKartObject);
            }
        }

        public void SetGacha(GameObject gachaObject)
        {
            if (this.gachaSpawnPoint != null)
            {
                this.gachaSpawnPoint.SetObject(gachaObject);
            }
        }

        public void ClearGacha()
        {
            if (this.gachaSpawnPoint != null)
            {
                this.gachaSpawnPoint.Clear();
            }
        }

        public void SetCameraRotationEnabled(bool camRotation)
        {
            if (this.garageCamera != null)
            {
                this.garageCamera.SetRotationEnabled(camRotation);
            }
        }

        public void DoSoftCurrencyAnimation(int amount, Vector3 destination)
        {
            // The shared animator is reconfigured on each call with the amount, origin and
            // destination before the matching Run starts it.
            this.currencyAnimator.Setup(
                amount,
                this.softCurrencyAnimationOrigin.transform.position,
                destination);

            this.currencyAnimator.RunSoft();
        }

        public void DoHardCurrencyAnimation(int amount, Vector3 destination)
        {
            this.currencyAnimator.Setup(
                amount,
                this.hardCurrencyAnimationOrigin.transform.position,
                destination);

            this.currencyAnimator.RunHard();
        }

        public void DoXPAnimation(int amount, Vector3 destination)
        {
            this.currencyAnimator.Setup(
                amount,
                this.xpAnimationOrigin.transform.position,
                destination);

            this.currencyAnimator.RunXP();
        }
    }
}
