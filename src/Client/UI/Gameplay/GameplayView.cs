/*
 * In-race HUD. It receives values through setter callbacks such as countdown, timer, position,
 * laps, coins, speed, endurance and incoming alerts, toggles HUD groups, and runs finish-text,
 * introduction and screen-fade animations. Each frame it calls RequestUpdate on the assigned data
 * provider. The controller and start-turbo views are handed in through SetController and
 * SetStartTurbo, and the controller must be set before Start runs. Retry, menu and intro-tap
 * actions are exposed as events that are cleared on destroy.
 */
using System;
using System.Collections;
using DG.Tweening;
using BRIBEVEL.Kart.Client.Gameplay;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Framework;
using BRIBEVEL.Kart.Utils;
using UnityEngine;
using UnityEngine.UI;


namespace BRIBEVEL.Kart.Client.UI.Gameplay
{
    public class GameplayView : MonoBehaviour
    {
        [SerializeField] private PositionDisplay rank;
        [SerializeField] private RectTransform lapsParent;
        [SerializeField] private Text laps;
        [SerializeField] private Text timer;
        [SerializeField] private Text countdown;
        [SerializeField] private RectTransform coinsParent;
        [SerializeField] private Text coins;
        [SerializeField] private RectTransform speedParent;
        [SerializeField] private Text speed;
        [SerializeField] private Button menuButton;
        [SerializeField] private HealthBar healthBar;
        [SerializeField] private DebugAttributesView debugAttributesView;
        [SerializeField] private IncomingAlert incomingAlert;
        [SerializeField] private Image blackFadePanel;
        [SerializeField] private IntroductionView introductionView;
        [SerializeField] private MiniMap miniMapPanel;
        [SerializeField] private CanvasGroup finishTextGroup;
        [SerializeField] private Text finishPositionText;
        
        /// <summary>
        /// Injected from outside but readable only here; while it is null, Update does nothing.
        /// </summary>
        public IDataProvider DataProvider { private get; set; }

        public event Action RetryAction;
        public event Action MenuAction;

        public event Action IntroTapAction;

        public ControllerView Controller { get; private set; }

        public StartTurboView StartTurbo { get; private set; }

        /// <summary>
        /// Defaults to Done, so no tutorial gating applies unless SetTutorialMode is called.
        /// </summary>
        private TutorialStep tutorialStep = TutorialStep.Done;
        
        private void Start()
        {
            // DisplayHudElements dereferences Controller, so SetController must already have been
            // called when Start runs.
            DisplayHudElements(false);
            countdown.gameObject.SetActive(false);
            
            // Forwards through a lambda, so handlers added to IntroTapAction later still receive
            // taps.
            introductionView.TapAction += () => IntroTapAction?.Invoke();
        }

        private void Update()
        {
            DataProvider?.RequestUpdate();
        }

//---------------------------------------------------------
// API For Callbacks
//---------------------------------------------------------
        public void OnRetryButton()
        {
            RetryAction?.Invoke();
        }

        public void OnMenuButton()
        {
            MenuAction?.Invoke();
        }

//---------------------------------------------------------
// Views
//---------------------------------------------------------
        public void SetController(ControllerView cv)
        {
            // The controller is reparented under this view so it is shown, hidden and destroyed
            // with the HUD.
            cv.transform.SetParent(transform);
            Controller = cv;
        }

        public void SetStartTurbo(StartTurboView stv)
        {
            stv.transform.SetParent(transform);
            StartTurbo = stv;
            // Starts hidden; DisplayStartTurbo is the way to reveal it.
            StartTurbo.gameObject.SetActive(false);
        }
        
        /// <summary>
        /// The step is stored so DisplayHudElements can reapply gating later; this call needs a
        /// controller to be set already.
        /// </summary>
        public void SetTutorialMode(TutorialStep step)
        {
            tutorialStep = step;
            Controller.SetTutorialMode(step);
            
            DisplayStartTurbo(false);
        }

        private void OnDestroy()
        {
            DataProvider = null;
            RetryAction = null;
            MenuAction = null;
            IntroTapAction = null;
        }

        public void SetMiniMapTextures(Sprite mapTexture, RenderTexture kartsTexture)
        {
            miniMapPanel.SetMiniMapTextures(mapTexture,kartsTexture);
        }

        public void SetControllerTouchedCallback(Action cb)
        {
            // Added with +=, so repeated calls stack callbacks instead of replacing them.
            Controller.InputTouched += cb;
        }

//---------------------------------------------------------
// Callbacks
//---------------------------------------------------------
        public void SetCountdown(int value)
        {
            // A value of zero or less hides the label, but a changed value still updates the text
            // and starts the tween below.
            countdown.gameObject.SetActive(value > 0);
            // Repeated calls with the same number return early, so calling SetCountdown(3) every
            // frame animates only once per tick.
            if(value.ToString().Equals(countdown.text)) return;

            countdown.text = value.ToString();
            
            // The scale resets to 1 and then tweens to 1.3 over 0.7 s with overshoot, giving one
            // pulse per new number.
            countdown.transform.localScale = Vector3.one;
            countdown.gameObject.transform.DOScale(1.3f, 0.7f).SetEase(Ease.OutBack);
        }

        public void SetTimer(float value)
        {
            timer.text = TimeFormatter.FormatTime(value);
        }

        public void SetPosition(int value, int maxPositions)
        {
            rank.SetPosition(value);
        }

        public void SetLaps(int value, int maxLaps)
        {
            // For example, value 2 and maxLaps 3 display as 2/3.
            laps.text = $"{value}/{maxLaps}";
        }

        public void SetCoins(int value, int maxCoins)
        {
            coins.text = $"{value}";
        }

        public void SetSpeed(int value)
        {
            speed.text = $"{value}";
        }

        public void SetEndurancePercentage(float percentage, float fullPercentage)
        {
            healthBar.SetPercentage(percentage);
            healthBar.SetFullPercentage(fullPercentage);
        }

        public void ShowIncomingAlert(Sprite sprite)
        {
            incomingAlert.ShowIncomingAlert(sprite);
        }
        
        public void HideIncomingAlert()
        {
            incomingAlert.HideIncomingAlert();
        }
        
        public void SetAlertPositionRelative(float position)
        {
            incomingAlert.AdaptPositionOfAlert(position);
        }

//---------------------------------------------------------
// API
//---------------------------------------------------------
        public void DisplayHudElements(bool visible)
        {
            timer.gameObject.SetActive(visible);
            rank.gameObject.SetActive(visible);
            lapsParent.gameObject.SetActive(visible);
            coinsParent.gameObject.SetActive(visible);
            speedParent.gameObject.SetActive(visible);
            healthBar.gameObject.SetActive(visible);
            incomingAlert.gameObject.SetActive(visible);
            menuButton.gameObject.SetActive(visible);
            miniMapPanel.gameObject.SetActive(visible);
            debugAttributesView.gameObject.SetActive(visible);
            
            // The controller follows the visibility flag, the debug panel is then forced off
            // either way, and the item slots are cleared to empty sprites.
            Controller.gameObject.SetActive(visible);
            debugAttributesView.gameObject.SetActive(false);
            Controller.SetItemSprites(null,null);
            if (tutorialStep < TutorialStep.Done)
            {
                // While a tutorial is active, the controller's gating is reapplied for the
                // current step.
                Controller.SetTutorialMode(tutorialStep);
                
                DisplayStartTurbo(false);
                menuButton.gameObject.SetActive(false);
            }

            menuButton.gameObject.SetActive(false);
        }

        public void DisplayStartTurbo(bool visible)
        {
            // Null-checked because SetStartTurbo may not have been called; Unity's != also treats
            // a destroyed view as null.
            if (StartTurbo != null) StartTurbo.gameObject.SetActive(visible);
        }

        public void DisplayFinishRaceText(int position)
        {
            // Optional element: with no finish group assigned, both finish-text methods do
            // nothing.
            if (finishTextGroup == null) return;

            finishPositionText.text = $"{StringUtils.PositionString(position)}";
            finishTextGroup.alpha = 0;
            finishTextGroup.transform.localScale = Vector3.one * 0.5f;
            
            finishTextGroup.gameObject.SetActive(true);
            // Fades in over 0.7 s while scaling from 0.5 to 1 over 2 s elastically. The second
            // scale tween on the same transform is delayed 2 s, so it takes over as the first ends
            // and grows the text to 1.5 over 5 s.
            finishTextGroup.DOFade(1, 0.7f).SetEase(Ease.InOutSine);
            finishTextGroup.transform.DOScale(1f, 2f).SetEase(Ease.OutElastic);
            finishTextGroup.transform.DOScale(1.5f, 5f).SetEase(Ease.InOutQuad).SetDelay(2f);
        }

        public void FadeOutFinishRaceText()
        {
            if (finishTextGroup == null) return;
            
            // The group is deactivated only after the fade completes; DisplayFinishRaceText resets
            // alpha and scale before showing it again.
            finishTextGroup.DOFade(0, 0.7f).SetEase(Ease.InSine).OnComplete(
                () => finishTextGroup.gameObject.SetActive(false));
        }

        public void SetDebugAttributes(KartPhysicsAttributes physicsAttributes)
        {
            debugAttributesView.UpdateAttributes(physicsAttributes);
        }

        public void ShowIntroductionView(TrackData trackData)
        {
            introductionView.gameObject.SetActive(true);
            introductionView.Show(trackData);
        }
        
        public void HideIntroductionView()
        {
            // Runs as a coroutine so the introduction's Hide animation gets 1 s before the object
            // is deactivated; this requires the HUD object to be active.
            StartCoroutine(HideIntroductionViewTask());
        }

        private IEnumerator HideIntroductionViewTask()
        {
            introductionView.Hide();

            yield return new WaitForSeconds(1f);
            introductionView.gameObject.SetActive(false);
        }

        public void DoCameraFade(float interval, Color color)
        {
            StartCoroutine(DoCameraFadeAnimation(0f, 1f, Color.white));
        }
        
        public void DoCameraFallAnimation()
        {
            StartCoroutine(DoCameraFadeAnimation(0.5f, 1.2f, Color.black));
        }

        /// <summary>
        /// The panel fades to opaque over delay seconds and is deactivated once time seconds have
        /// passed. For the fall, it is fully black at 0.5 s and hidden at 1.2 s; with a delay of 0
        /// the alpha jumps straight to full.
        /// </summary>
        private IEnumerator DoCameraFadeAnimation(float delay, float time, Color color)
        {
            blackFadePanel.gameObject.SetActive(true);
            blackFadePanel.color = color;
            // The canvas renderer alpha is separate from the color alpha, and CrossFadeAlpha
            // tweens only the renderer alpha, so the color is set first and the renderer alpha is
            // then reset to 0.
            blackFadePanel.canvasRenderer.SetAlpha(0f);
            blackFadePanel.CrossFadeAlpha(1, delay, false);
            yield return new WaitForSeconds(time);   
            blackFadePanel.color = color;
            blackFadePanel.canvasRenderer.SetAlpha(1.0f);
            blackFadePanel.CrossFadeAlpha(0, delay, false);
            blackFadePanel.gameObject.SetActive(false);
            yield return null;
        }
    }
}
