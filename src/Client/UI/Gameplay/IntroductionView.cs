/*
 * Plays the track-name intro animation and raises TapAction for taps, but only once the view has
 * been shown for one second.
 */
using System;
using System.Collections;
using BRIBEVEL.Kart.Client.Metagame;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.Gameplay
{
    public class IntroductionView : MonoBehaviour
    {
        [SerializeField] private Animator uiAnimator;
        [SerializeField] private Text trackName;
        /// <summary>
        /// Set one second after Show; taps before that are ignored.
        /// </summary>
        private bool readyToSkip;
        
        public event Action TapAction;
        
        public void Show(TrackData trackData)
        {
            trackName.text = trackData.Name;
            uiAnimator.SetTrigger("Show");
            StartCoroutine(EnableSkipping());
        }

        private IEnumerator EnableSkipping()
        {
            yield return new WaitForSeconds(1);
            readyToSkip = true;
        }

        public void Hide()
        {
            uiAnimator.SetTrigger("Hide");
        }

        public void OnTap()
        {
            if (readyToSkip) TapAction?.Invoke();
        }
    }
}
