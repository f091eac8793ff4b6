/*
 * Fills the featured-kart panel. Setup stores a gacha and shows its cost and localized labels.
 * SetupWithKart shows the kart's name, tier stars, cc and type descriptors. OnOpenClick raises
 * OpenButtonTapped with the stored gacha, and ShowBetterPanel shows a multiplier such as 3x.
 */
using System;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.MainMenu {
    public class KartFeaturedView : MonoBehaviour {
        [Header("Gacha")]
        [SerializeField]
        private Text descriptionText;

        [SerializeField]
        private Text gachaOpenForText;

        [SerializeField]
        private Text gachaCostText;

        [Header("Others")]
        [SerializeField]
        private Text character;

        [SerializeField]
        private Text cc;

        [SerializeField]
        private Text currentTier;

        [SerializeField]
        private GameObject betterPanel;

        [SerializeField]
        private TextMeshProUGUI timesText;

        [Header("Type Descriptors")]
        [SerializeField]
        private GameObject typePanel;

        /// <summary>
        /// Set by Setup. OnOpenClick passes it on, so it is null if Setup has not run.
        /// </summary>
        private Gacha featuredGacha;

        public event Action<Gacha> OpenButtonTapped;

        public void Setup(Gacha gacha) {
            featuredGacha = gacha;
            gachaCostText.text = gacha.GachaCost.Cost.ToString();
            gachaOpenForText.text = Localization.Get("open_for");
            descriptionText.text = Localization.Get("featured_kart_explanation");
        }

        public void SetupWithKart(Metagame.Kart kart) {
            character.text = kart.AssetData.Name;
            // One star per tier, so tier 3 shows three stars. A negative tier makes the string
            // constructor throw.
            currentTier.text = new string('★', kart.Quality.Tier);
            cc.text = $"{kart.CC}cc";
            // Every descriptor slot is hidden first, so slots left over from a kart with more
            // types disappear. Then one child is filled and shown per kart type, which means
            // typePanel needs at least as many children as the kart has types.
            for (int i = 0; i < typePanel.transform.childCount; i++) {
                typePanel.transform.GetChild(i).gameObject.SetActive(false);
            }

            var count = kart.AssetData.KartTypes.Length;
            for (int i = 0; i < count; i++) {
                typePanel.transform.GetChild(i).GetComponent<TypeDescriptor>().Setup(kart.AssetData.KartTypes[i]);
                typePanel.transform.GetChild(i).gameObject.SetActive(true);
            }

            // Recomputes the layout now, so the panel fits the newly activated descriptors within
            // this frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(typePanel.GetComponent<RectTransform>());
        }

        public void ShowBetterPanel(int times) {
            betterPanel.SetActive(true);
            timesText.text = times + "x";
        }

        public void HideBetterPanel() {
            betterPanel.SetActive(false);
        }

        public void OnOpenClick() {
            OpenButtonTapped?.Invoke(featuredGacha);
        }
    }
}
