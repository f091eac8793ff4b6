/*
 * Computes and previews a staggered 12-place starting grid relative to this object's transform.
 */
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    public class SpawnPositioning : MonoBehaviour
    {
        public GameObject SpawnPointPrefab;
        public Track TrackInfo;
        public float Width;
        public float Height;
        public float HeightOffset;
        public Vector3 KartPositionOffset;

        private void OnDrawGizmos()
        {
            Gizmos.color = new Color(0.93f, 0, 1f);

            for (int i = 0; i < 12; i++)
            {
                Gizmos.DrawSphere(GetSpawnPosition(i), 1f);
            }
        }
        
        /// <summary>
        /// Places 0–5 use even offsets from 0 to 10 of Width/11, places 6–11 use odd offsets from 1
        /// to 11, and each place sits a further Height/11 back. Place 0 is Width/2 to the right;
        /// place 11 is Width/2 to the left and Height behind.
        /// </summary>
        public Vector3 GetSpawnPosition(int place)
        {
            var distanceX = (Width / 11) * (2 * (place % 6) + place / 6) - Width / 2;
            var distanceZ = (Height / 11) * place;

            return transform.position - distanceX * transform.right - distanceZ * transform.forward;
        }
    }
}
