/*
 * Shows a localized label for a kart type key and tints the image with a fixed color for each of
 * six known keys. Any other key still gets its localized text but leaves the image color as it
 * was.
 */
using UnityEngine;
using UnityEngine.UI;
using BRIBEVEL.Kart.Utils;

namespace BRIBEVEL.Kart.Client.UI.MainMenu
{
	public class TypeDescriptor : MonoBehaviour
	{
		[SerializeField] private Text text;
		[SerializeField] private Image image;

		public void Setup(string typeString)
		{
			text.text = Localization.Get(typeString);

			// The switch matches the raw key rather than the localized text, so the tints are the
			// same in every language.
			switch (typeString)
			{
				case "all_around_type":
					image.color = new Color(1f, 1f, 1f, 1f);
					break;
				case "attacker_type":
					image.color = new Color(0.98f, 0.2461326f, 0.2078432f, 1f);
					break;
				case "defender_type":
					image.color = new Color(0.2078432f, 0.9295944f, 0.9803922f, 1f);
					break;
				case "drifter_type":
					image.color = new Color(0.2208976f, 0.9803922f, 0.2208976f, 1f);
					break;
				case "offroad_type":
					image.color = new Color(0.9803922f, 0.7157164f, 0.2078432f, 1f);
					break;
				case "speedster_type":
					image.color = new Color(0.9535196f, 0.9803922f, 0.2078432f, 1f);
					break;
			}
		}
	}
}
