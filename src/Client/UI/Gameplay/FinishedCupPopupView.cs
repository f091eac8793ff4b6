/*
 * End-of-cup popup showing the cup name, final position and stars won, animated with DOTween on a
 * fixed timeline. Setup subscribes the close handler and starts a coroutine that reveals the tap
 * prompt after 1 s and calls afterPresent 0.25 s later. It then schedules the fades and scale-ins.
 * The close button only raises ClosePressed, so whether a close is allowed is up to the
 * subscriber.
 */
using System;
using System.Collections;
using DG.Tweening;
using BRIBEVEL.Kart.Client.UI.Framework;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.Gameplay
{
    public class FinishedCupPopupView : AnimatedViewUi
    {
        [SerializeField] private GameObject tapToContinue;
        [SerializeField] private Text cupName;
        [SerializeField] private Text positionText;
        [SerializeField] private GameObject titleComplete;
        [SerializeField] private GameObject[] stars;
        [SerializeField] private GameObject[] starShades;
        
        [SerializeField] private CanvasGroup cupNameCanvas;
        [SerializeField] private CanvasGroup positionTextCanvas;

        /// <summary>
        /// Cleared on destroy so subscribers are not kept referenced by a dead view.
        /// </summary>
        public event Action ClosePressed;

        private void OnDestroy()
        {
            ClosePressed = null;
        }

        public void Setup(Action closePressed, Action afterPresent, 
            string cName, int starsWon, int position)
        {
            // Subscribed with +=, so calling Setup twice adds the handler twice.
            ClosePressed += closePressed;

            // Started by its name string, so renaming DelayCloseable without updating this string
            // breaks it.
            StartCoroutine("DelayCloseable",afterPresent);

            cupName.text = cName;
            positionText.text = $"Final position: {position}!";

            Animate();
            AnimateStars(starsWon);
        }
        
        public void OnCloseButton()
        {
            ClosePressed?.Invoke();
        }

        private IEnumerator DelayCloseable(Action afterPresent)
        {
            yield return new WaitForSeconds(1f);
            tapToContinue.SetActive(true);
            yield return new WaitForSeconds(0.25f);
            afterPresent();
        }

        /// <summary>
        /// Start values are zeroed first so each element stays hidden until its delay passes. Cup
        /// name fades in from 0.2 to 0.9 s, the title pops in from 0.5 to 1.2 s, and the position
        /// text fades in from 1.2 to 1.9 s.
        /// </summary>
        private void Animate()
        {
            cupNameCanvas.alpha = 0;
            positionTextCanvas.alpha = 0;
            titleComplete.transform.localScale = Vector3.zero;
            
            cupNameCanvas.DOFade(1f,  0.7f).SetDelay(0.2f).SetEase(Ease.InOutSine);
            titleComplete.transform.DOScale(1f, 0.7f).SetDelay(0.5f).SetEase(Ease.InOutElastic);
            positionTextCanvas.DOFade(1f,  0.7f).SetDelay(1.2f).SetEase(Ease.InOutSine);
        }
        
        /// <summary>
        /// Expects at least three entries in stars and starShades. Each slot starts at 2 s plus 0.7
        /// s per index: 2.0, 2.7 and 3.4 s. With starsWon 2, slots 0 and 1 scale in as stars and
        /// slot 2 shows its shade.
        /// </summary>
        private void AnimateStars(int starsWon)
        {
            for (int i = 0; i < 3; ++i)
            {
                // A per-iteration copy of the index, so each OnPlay lambda refers to its own slot.
                var starIndex = i;
                var isWon = i < starsWon;
                stars[i].transform.localScale = Vector3.zero;
                stars[i].SetActive(isWon);
                starShades[i].SetActive(false);

                if (isWon)
                {
                    stars[i].transform.DOScale(1f, 0.7f).SetDelay(2f + i * 0.7f).SetEase(Ease.InOutElastic);
                } else {
                    // The shade stays inactive until its delayed tween begins playing, then
                    // appears at 1.1 scale and shrinks linearly to 0.8.
                    starShades[i].transform.DOScale(.8f, 0.7f)
                        .SetDelay(2f + i * 0.7f).SetEase(Ease.Linear).OnPlay(() =>
                        {
                            starShades[starIndex].SetActive(true);
                            starShades[starIndex].transform.localScale = Vector3.one * 1.1f;
                        });
                }

            }
        }
    }
}
