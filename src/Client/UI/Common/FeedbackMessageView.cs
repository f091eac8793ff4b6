/*
 * Shows a message fully opaque for 1.5 s, then fades it out over 0.5 s.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.Common
{
    public class FeedbackMessageView : MonoBehaviour
    {
        [SerializeField]
        private Text label;

        public void ShowMessage(string message)
        {
            // Stopping the pending fade and restoring alpha instantly lets a new message restart
            // the full timer even mid-fade. Both calls use the name string, because stopping by
            // name only affects coroutines started by name.
            StopCoroutine("FadeOut");
            label.CrossFadeAlpha(1f, 0f, false);
            label.text = message;
            label.gameObject.SetActive(true);
            StartCoroutine("FadeOut");
        }

        private System.Collections.IEnumerator FadeOut()
        {
            yield return new WaitForSeconds(1.5f);
            label.CrossFadeAlpha(0, 0.5f, false);
        }
    }
}
