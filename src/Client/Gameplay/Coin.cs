/*
 * Collectible coin whose model spins every frame. On pickup it raises the collecting kart's coin
 * count and metrics counter and adds a coin turbo. The layer interface reads and sets the layer of
 * the spinning model rather than this object.
 */
using BRIBEVEL.Kart.Utils;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    public class Coin : RenewableCollectible, IMultiverseLayerChangeable
    {
        [SerializeField] private float rotationSpeed = 100f;
        [SerializeField] private Transform coinTransform;

        private void Update()
        {
            coinTransform.Rotate(Vector3.up, rotationSpeed * Time.deltaTime);
        }

        protected override void CollectItem(Collider collector)
        {
            // The collector's parents must hold GameplayKart, KartPhysics and
            // KartMetricsBehaviour, because each lookup result is used without a check.
            collector.GetComponentInParent<GameplayKart>().Coins++;
            collector.GetComponentInParent<KartPhysics>().AddCoinTurbo();
            collector.GetComponentInParent<KartMetricsBehaviour>().Gameplay.CoinsCaught++;
        }


        /// <summary>
        /// Returns the model's layer index, not a bit mask.
        /// </summary>
        int IMultiverseLayerChangeable.GetLayerMask()
        {
            return coinTransform.gameObject.layer;
        }

        void IMultiverseLayerChangeable.SetLayerMask(LayerMask layer)
        {
            coinTransform.gameObject.SetLayerRecursively(layer);
        }
    }
}
