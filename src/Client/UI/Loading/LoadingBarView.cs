/*
 * Shows a percentage as a slider fill and a whole-number label, and hides the extra progress image
 * while the slider sits at zero.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.Loading
{
	public class LoadingBarView : MonoBehaviour
	{
		[SerializeField] private Image progressImage;

		Slider slider;
		Text label;

		void Awake()
		{
			slider = gameObject.GetComponentInChildren<Slider>();
			label = gameObject.GetComponentInChildren<Text>();
		}
		void Start()
		{
			slider.value = 0f;
			label.text = "0%";
		}

		public void SetPercentage(float percentage)
		{
			// Takes a value on a 0–100 scale: 42.7 sets the slider to 0.427 and the label to
			// "42%", because the int cast truncates.
			slider.value = percentage / 100;
			progressImage.gameObject.SetActive(slider.value > 0);
			label.text = $"{(int)percentage}%";
		}
	}
}
