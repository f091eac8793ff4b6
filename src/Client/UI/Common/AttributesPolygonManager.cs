/*
 * Draws an attribute chart. SetupAttributes stores the current and upgraded value sets and
 * converts each to fill fractions. It then localizes the labels, recolors the background polygons
 * by tier, draws the current and upgraded polygons, and finally shows the whole object. With no
 * upgraded set, the upgraded polygon is drawn from the current values, so the two polygons
 * coincide.
 */
using UnityEngine;
using UnityEngine.UI;
using static BRIBEVEL.Kart.Utils.Localization;

namespace BRIBEVEL.Kart.Client.UI.Common
{
    public class AttributesPolygonManager : MonoBehaviour
    {
        [SerializeField]
        private Text[] attributesData;
        [SerializeField]
        private string[] localizationKeys;
        [SerializeField]
        private Color[] backgroundColors;
        [SerializeField]
        private AttributesPolygon[] coloredBackgrounds;
        [SerializeField]
        private AttributesPolygon[] lineBackgrounds;
        [SerializeField]
        private AttributesPolygon currentAttributes;
        [SerializeField]
        private AttributesPolygon upgradedAttributes;

        [SerializeField, Range(0f, 1f)]
        private float minFill;
        [SerializeField, Range(0f, 1f)]
        private float maxFill;

        private AttributesData[] currentAttrs;
        private AttributesData[] upgradedAttrs;

        public void SetupAttributes(int tier, AttributesData[] current, AttributesData[] upgraded)
        {
            currentAttrs = current;
            upgradedAttrs = upgraded;

            var currentPct = ConvertToPercents(currentAttrs);
            var upgradedPct = ConvertToPercents(upgradedAttrs ?? currentAttrs);

            SetupLabels();
            SetupBackgrounds(tier);
            SetupAttributesPolygon(currentPct, currentAttributes);
            SetupAttributesPolygon(upgradedPct, upgradedAttributes);

            gameObject.SetActive(true);
        }

        private float[] ConvertToPercents(AttributesData[] data)
        {
            if (data == null)
            {
                return new float[0];
            }

            var ret = new float[data.Length];
            for (var i = 0; i < data.Length; i++)
            {
                // Maps Value linearly from [MinValue, MaxValue] onto [minFill, 1], so even a
                // minimum value keeps some visible fill; e.g. minFill 0.2, range 0..10, value 5
                // gives 0.2 + 0.5 × 0.8 = 0.6.
                ret[i] = minFill + ((data[i].Value - data[i].MinValue) / (data[i].MaxValue - data[i].MinValue) * (1f - minFill));
            }
            return ret;
        }

        private void SetupBackgrounds(int tier)
        {
            foreach (var background in lineBackgrounds)
            {
                background.SetVerticesDirty();
            }

            for (var i = 0; i < coloredBackgrounds.Length; i++)
            {
                // The color index falls as i rises and shifts up by tier - 1. With 3 colored
                // backgrounds, tier 1 gives colors 2,1,0 and tier 2 gives 3,2,1, so
                // backgroundColors needs tier + Length - 1 entries.
                coloredBackgrounds[i].color = backgroundColors[tier -1 + coloredBackgrounds.Length - 1 - i];
                coloredBackgrounds[i].SetVerticesDirty();
            }
        }

        private void SetupLabels()
        {
            for (var i = 0; i < attributesData.Length; i++)
            {
                // localizationKeys is read in step with the label array, so it needs at least as
                // many entries as there are labels.
                attributesData[i].text = Get(localizationKeys[i]);
            }
        }

        private void SetupAttributesPolygon(float[] attr, AttributesPolygon polygon)
        {
            // Hidden first so a null or empty set leaves the polygon hidden instead of showing
            // geometry from an earlier call.
            polygon.gameObject.SetActive(false);
            if (attr == null || attr.Length == 0)
            {
                return;
            }
            polygon.DrawPolygon(attr.Length - 1, attr);
            polygon.gameObject.SetActive(attr.Length != 0);

        }
    }
}
