/*
 * Shows a kart's stats panel: name, tier stars, rank, level, progress, cc and type descriptors,
 * plus an attribute polygon. SetKart writes the plain values. SetPartyKart and SetKartPreview call
 * it first, then overwrite some texts with rich-text color tags: for a party kart below its full
 * cc, or for an upgrade preview compared with the current kart. EvaluateAttributePercentages
 * builds min, max and value triples on a global tier range for the polygon.
 */
using System;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Common;
using BRIBEVEL.Kart.Client.UI.GameModes;
using BRIBEVEL.Kart.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.MainMenu {
    public class KartInformationView : MonoBehaviour {
        [Header("Attributes")]
        [SerializeField]
        private AttributesPolygonManager polygon;

        [Header("Static Text")]
        [SerializeField]
        private Text rank;

        [SerializeField]
        private Text level;

        [Header("Others")]
        [SerializeField]
        private Text character;

        [SerializeField]
        private Text cc;

        [SerializeField]
        private Text currentTier;

        [SerializeField]
        private Text currentRank;

        [SerializeField]
        private Text currentLevel;

        [SerializeField]
        private Text progress;

        [Header("Type Descriptors")]
        [SerializeField]
        private GameObject typePanel;

        private bool showAttributesPolygon;

        /// <summary>
        /// Runs SetupSimple, which activates the object and sets the static labels, then records
        /// the attributes flag, which is off by default.
        /// </summary>
        public void Setup(bool withAttributes = false) {
            SetupSimple();
            showAttributesPolygon = withAttributes;
        }

        public void SetupSimple() {
            gameObject.SetActive(true);
            rank.text = Localization.Get("rank") + ":";
            level.text = Localization.Get("level") + ":";
        }

        public void SetKart(Metagame.Kart kart) {
            character.text = kart.AssetData.Name;
            currentTier.text = new string('★', kart.Quality.Tier);
            // Rank text is cleared here and only SetKartPreview fills it. Progress is not written
            // here, so it keeps whatever the last preview set.
            currentRank.text = "";
            currentLevel.text = $"{kart.Quality.Level} / {kart.MaxLevel}";
            cc.text = $"{kart.CC}cc";
            // Same descriptor pattern as the featured view: hide every slot, then fill one child
            // per kart type. The panel needs at least that many children.
            for (int i = 0; i < typePanel.transform.childCount; i++) {
                typePanel.transform.GetChild(i).gameObject.SetActive(false);
            }

            var count = kart.AssetData.KartTypes.Length;
            for (int i = 0; i < count; i++) {
                typePanel.transform.GetChild(i).GetComponent<TypeDescriptor>().Setup(kart.AssetData.KartTypes[i]);
                typePanel.transform.GetChild(i).gameObject.SetActive(true);
            }

            LayoutRebuilder.ForceRebuildLayoutImmediate(typePanel.GetComponent<RectTransform>());
        }

        public void SetPartyKart(Metagame.Kart kart, PartyKart partyKart) {
            SetKart(kart);
            // Only a kart running below its full cc gets a colored current value; for example, 80
            // out of 100 shows 80cc tinted. Otherwise the plain cc from SetKart stays.
            if (partyKart.CurrentCC < partyKart.CC) {
                cc.text = $"<color=#E74E4E>{partyKart.CurrentCC}cc</color>";
            }
        }

        public void SetKartPreview(Metagame.Kart previewKart, Metagame.Kart currentKart) {
            // Local helpers wrap a value in a color tag with an up-arrow, to mark what the preview
            // improves.
            string PreviewText(string t) => "<color=#00BF0E>" + t + "▲</color>";
            string PreviewTextI(int t) => PreviewText(t.ToString());

            SetKart(previewKart);

            // Only the biggest change is marked. A higher rank marks cc, rank, level and progress;
            // a higher level alone marks cc, level and progress; otherwise only the progress value
            // is marked. For example, preview rank 2 over current rank 1 takes the first branch
            // whatever the levels are.
            if (previewKart.Quality.Rank > currentKart.Quality.Rank) {
                cc.text = PreviewText($"{previewKart.CC}cc");
                currentRank.text = $"{PreviewTextI(previewKart.Quality.Rank)} / {previewKart.MaxRank}";
                currentLevel.text = PreviewText($"{previewKart.Quality.Level} / {previewKart.MaxLevel}");
                progress.text = PreviewText($"{previewKart.Quality.LevelBits} / {previewKart.TargetLevelBits}");
            } else if (previewKart.Quality.Level > currentKart.Quality.Level) {
                cc.text = PreviewText($"{previewKart.CC}cc");
                currentRank.text = $"{previewKart.Quality.Rank} / {previewKart.MaxRank}";
                currentLevel.text = $"{PreviewTextI(previewKart.Quality.Level)} / {previewKart.MaxLevel}";
                progress.text = PreviewText($"{previewKart.Quality.LevelBits} / {previewKart.TargetLevelBits}");
            } else {
                cc.text = $"{previewKart.CC}cc";
                currentRank.text = $"{previewKart.Quality.Rank} / {previewKart.MaxRank}";
                currentLevel.text = $"{previewKart.Quality.Level} / {previewKart.MaxLevel}";
                progress.text = $"{PreviewTextI(previewKart.Quality.LevelBits)} / {previewKart.TargetLevelBits}";
            }
        }

        public void ToggleAttributes() {
            showAttributesPolygon = !showAttributesPolygon;
        }

        public void SetupAttributes(int tier, AttributesData[] current, AttributesData[] upgraded) {
            // Passes the tier and both attribute arrays to the polygon unchanged.
            polygon.SetupAttributes(tier, current, upgraded);
        }

        public AttributesData[] EvaluateAttributePercentages(int tier, KartPhysicsAttributes kpa,
            UpgradeConfig upgradeConfig, AssetsConfig assetsConfig) {
            // The range runs from the minimum at tier 1 to the maximum at the highest tier. Every
            // kart is therefore placed on one shared scale, not a scale relative to its own tier.
            var maxAttributesGlobal =
                KartPhysicsAttributes.MaxAttributesByTier(upgradeConfig.MaxTier(), upgradeConfig,
                    assetsConfig.BaseConfig);
            var minAttributesGlobal = KartPhysicsAttributes.MinAttributesByTier(1, upgradeConfig, assetsConfig.BaseConfig);

            return new[] {
                new AttributesData(minAttributesGlobal.Drift, maxAttributesGlobal.Drift, kpa.Drift),
                new AttributesData(minAttributesGlobal.Handling, maxAttributesGlobal.Handling, kpa.Handling),
                new AttributesData(minAttributesGlobal.TopSpeed, maxAttributesGlobal.TopSpeed, kpa.TopSpeed),
                new AttributesData(minAttributesGlobal.Turbo, maxAttributesGlobal.Turbo, kpa.Turbo),
                new AttributesData(minAttributesGlobal.Acceleration, maxAttributesGlobal.Acceleration,
                    kpa.Acceleration),
                new AttributesData(minAttributesGlobal.Drift, maxAttributesGlobal.Drift, kpa.Drift),
            };
        }
    }
}
