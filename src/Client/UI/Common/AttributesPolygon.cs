using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.Common
{
    /// <summary>
    /// Radar chart polygon. Vertex i sits at angle i * 360 / sides from the top, at distance
    /// verticesDistances[i] (0..1) of the rect's half size; the last distance closes the polygon
    /// and so matches the first. Unfilled, it draws an outline of the given thickness.
    /// </summary>
    public class AttributesPolygon : MaskableGraphic
    {
        [SerializeField] private int sides = 5;
        [SerializeField] private float[] verticesDistances = { 1f, 1f, 1f, 1f, 1f, 1f };
        [SerializeField] private bool fill = true;
        [SerializeField] private float thickness = 4f;

        public void DrawPolygon(int sides, float[] verticesDistances)
        {
            this.sides = sides;
            this.verticesDistances = verticesDistances;
            SetVerticesDirty();
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            var rect = rectTransform.rect;
            var radius = Mathf.Min(rect.width, rect.height) / 2;

            // An outer and an inner vertex per corner; the inner one is the centre when filled.
            for (var i = 0; i <= sides; i++)
            {
                var angle = i * 2 * Mathf.PI / sides;
                var direction = new Vector2(Mathf.Sin(angle), Mathf.Cos(angle));
                var distance = radius * verticesDistances[i];
                vh.AddVert(rect.center + direction * distance, color, Vector2.zero);
                vh.AddVert(rect.center + direction * (fill ? 0 : Mathf.Max(0, distance - thickness)), color, Vector2.zero);
            }

            for (var i = 0; i < sides; i++)
            {
                vh.AddTriangle(2 * i, 2 * i + 2, 2 * i + 1);
                vh.AddTriangle(2 * i + 1, 2 * i + 2, 2 * i + 3);
            }
        }
    }
}
