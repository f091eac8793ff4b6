/*
 * An item box that spins, bobs its mark and, when a kart collects it, draws a random item weighted
 * by how far that kart is behind the leader. Players and bots use separate distance bands and
 * weight tables. Each band selects one row, and the row's weights line up column by column with
 * itemsChances. Collection, hiding and respawn are handled by RenewableCollectible, which calls
 * CollectItem.
 */
using System.Collections.Generic;
using UnityEngine;
using BRIBEVEL.Kart.Client.Metagame;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    /// <summary>
    /// Open boxes for more items
    /// </summary>
    public class ItemBox : RenewableCollectible
    {

        [SerializeField]
        private Transform boxTransform = null;
        [SerializeField]
        private Transform markTransform = null;
        [SerializeField]
        private float rotationSpeed = 100f;
        [SerializeField]
        private float floatingSpeed = 0.1f;
        private Vector3 floatDirection = Vector3.up;

        /// <summary>
        /// Column i of every chance row gives the weight of itemsChances[i]. Items listed more than
        /// once, such as Star, add up the weights of all their columns.
        /// </summary>
        private static readonly ItemId[] itemsChances = new ItemId[]
        {
            ItemId.Banana,
            ItemId.GreenShell,
            ItemId.RedShell,
            ItemId.Turbo,
            ItemId.Bomb,
            ItemId.GreenShell,
            ItemId.BlueShell,
            ItemId.TripleTurbo,
            ItemId.Star,
            ItemId.Star,
            ItemId.Star,
            ItemId.GoldenTurbo,
            ItemId.TripleGreenShell,
            ItemId.RedShell,
            ItemId.Turbo,
            ItemId.TripleGreenShell,
            ItemId.Coin,
            ItemId.TripleBanana,
            ItemId.TripleGreenShell,
            ItemId.TripleRedShell,
            ItemId.GoldenTurbo,
        };

        /// <summary>
        /// Upper bounds of distance bands, compared with DistanceToLeader; band i uses row i of
        /// playerChances.
        /// </summary>
        private static readonly float[] playerDistances = new float[9]
        {
            400, 1000, 2000, 3300, 5500, 8000, 13000, 26000, 99999
        };

        private static readonly float[][] playerChances = new float[9][]
        {
            new float[21] { 65f, 50f, 5f, 5f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 5f, 0f, 70f, 0f, 0f, 0f, 0f },
            new float[21] { 20f, 25f, 50f, 20f, 10f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 10f, 10f, 5f, 5f, 15f, 15f, 10f, 5f, 0f },
            new float[21] { 10f, 20f, 30f, 25f, 15f, 0f, 0f, 15f, 0f, 0f, 0f, 0f, 10f, 15f, 5f, 10f, 5f, 10f, 10f, 15f, 5f },
            new float[21] { 0f, 15f, 20f, 50f, 5f, 5f, 0f, 60f, 0f, 0f, 0f, 0f, 5f, 5f, 0f, 10f, 0f, 0f, 10f, 10f, 5f },
            new float[21] { 0f, 0f, 10f, 30f, 0f, 5f, 5f, 85f, 25f, 10f, 0f, 25f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 5f },
            new float[21] { 0f, 0f, 0f, 10f, 0f, 0f, 5f, 65f, 40f, 30f, 5f, 40f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 5f },
            new float[21] { 0f, 0f, 0f, 0f, 0f, 0f, 5f, 35f, 35f, 60f, 10f, 55f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f },
            new float[21] { 0f, 0f, 0f, 0f, 0f, 0f, 0f, 10f, 30f, 85f, 15f, 60f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f },
            new float[21] { 0f, 0f, 0f, 0f, 0f, 0f, 0f, 30f, 40f, 70f, 0f, 60f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f }
        };

        /// <summary>
        /// Most bot bounds are lower than the player ones, for example 300 against 400, so bots
        /// reach later rows at shorter distances.
        /// </summary>
        private static readonly float[] botDistances = new float[9]
        {
            300, 700, 1300, 2600, 4500, 7000, 13000, 26000, 99999
        };

        private static readonly float[][] botChances = new float[9][]
        {
            new float[21] { 50f, 40f, 15f, 10f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 5f, 0f, 70f, 10f, 0f, 0f, 0f },
            new float[21] { 25f, 30f, 60f, 15f, 5f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 5f, 10f, 5f, 5f, 20f, 10f, 10f, 0f, 0f },
            new float[21] { 30f, 35f, 30f, 25f, 10f, 0f, 0f, 10f, 0f, 0f, 0f, 0f, 10f, 5f, 0f, 10f, 15f, 10f, 10f, 0f, 0f },
            new float[21] { 30f, 35f, 15f, 45f, 10f, 5f, 0f, 25f, 0f, 0f, 0f, 0f, 5f, 5f, 0f, 5f, 5f, 0f, 15f, 0f, 0f },
            new float[21] { 30f, 35f, 5f, 50f, 0f, 5f, 3f, 47f, 10f, 0f, 0f, 10f, 0f, 0f, 0f, 0f, 0f, 0f, 5f, 0f, 0f },
            new float[21] { 15f, 20f, 0f, 50f, 0f, 0f, 4f, 58f, 20f, 10f, 3f, 20f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f },
            new float[21] { 10f, 10f, 0f, 30f, 0f, 0f, 0f, 57f, 30f, 30f, 3f, 30f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f },
            new float[21] { 10f, 10f, 0f, 10f, 0f, 0f, 0f, 42f, 30f, 55f, 3f, 40f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f },
            new float[21] { 0f, 0f, 0f, 30f, 0f, 0f, 0f, 60f, 30f, 50f, 0f, 30f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f }
        };

        private void Update()
        {
            // Spins around the down axis at rotationSpeed degrees per second.
            boxTransform.Rotate(Vector3.down, this.rotationSpeed * Time.deltaTime);

            // The mark moves between local heights of about -0.4 and 0.4. Its direction flips only
            // when it is past a bound and still moving toward it, so it can't flip back and forth
            // at the edge.
            if (this.markTransform.localPosition.y > 0.4f && this.floatDirection == Vector3.up)
            {
                this.floatDirection = Vector3.down;
            }

            if (this.markTransform.localPosition.y < -0.4f && this.floatDirection == Vector3.down)
            {
                this.floatDirection = Vector3.up;
            }

            this.markTransform.Translate(this.floatDirection * this.floatingSpeed * Time.deltaTime);
        }

        protected override void CollectItem(Collider collector)
        {
            var kart = collector.GetComponentInParent<GameplayKart>();
            // Only non-AI karts use the player tables.
            kart.AddItem(GetRandomItem(!kart.IsAI, kart.DistanceToLeader));
            // The box counts as caught whether or not AddItem keeps the drawn item.
            collector.GetComponentInParent<KartMetricsBehaviour>().Gameplay.ItemBoxesCaught++;
        }

        private static ItemId GetRandomItem(bool isPlayer, float distanceToLeader)
        {
            float[] distances = isPlayer ? playerDistances : botDistances;
            float[][] chances = isPlayer ? playerChances : botChances;

            // The first band whose bound exceeds the distance wins; for example, a player 1500
            // behind fails 400 and 1000 and draws from row 2. Distances at or past the last bound
            // fall back to the last row.
            for (int i = 0; i < distances.Length; i++)
            {
                if (distanceToLeader < distances[i])
                {
                    return GetRandomItem(chances[i]);
                }
            }

            return GetRandomItem(chances[chances.Length - 1]);
        }

        private static ItemId GetRandomItem(IReadOnlyList<float> distribution)
        {
            // The draw is uniform between 0 and 200 and is compared with running sums of the row.
            // For example, player row 0 with a draw of 100 passes 65 and stops at 115, giving
            // GreenShell. A draw at or beyond the row's total returns ItemId.None, which AddItem
            // ignores.
            var randomValue = Random.Range(0f, 200f);
            float sum = 0;
            for (int i = 0; i < distribution.Count; i++)
            {
                sum += distribution[i];
                if (sum > randomValue)
                {
                    return itemsChances[i];
                }
            }
            return ItemId.None;
        }
    }
}
