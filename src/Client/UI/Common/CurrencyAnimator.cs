/*
 * Animates a burst of currency icons from an origin to a destination. Setup stores the amount,
 * endpoints and per-icon callback. A Run method then spawns at most maxAmount copies of one
 * prefab, scatters them around the origin and flies each to the destination. As each icon lands it
 * reports its share of the amount, the shares summing to the whole, and the completion callback
 * fires after the last one. Every tween built in Spawn carries this object as its id, so Cleanup
 * can complete and kill them together.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace BRIBEVEL.Kart.Client.UI.Common
{
    public class CurrencyAnimator : MonoBehaviour
    {
        [SerializeField] private AnimatedCurrency hardPrefab;
        [SerializeField] private AnimatedCurrency softPrefab;
        [SerializeField] private AnimatedCurrency xpPrefab;
        [SerializeField] private Image overlay;
        
        
        private int amount;
        /// <summary>
        /// Caps how many icons are spawned; larger amounts are split so each icon carries more than
        /// one unit.
        /// </summary>
        private int maxAmount = 20;
        private float accumulator;

        private float speedFactor = 1f;
        private float firstAnimationDelay;
        private float secondAnimationDelay;
        private float step;

        private Color labelColor = Color.white;
        private Vector3 origin;
        private Vector3 destination;
        private Action<int, Vector2> callback;
        private Action completionCallback;

        private IList<AnimatedCurrency> sprites;
        private HashSet<AnimatedCurrency> runningSprites;

        /// <summary>
        /// Spawn radius is drawn uniformly between 30 and 200 units from the origin.
        /// </summary>
        private Distribution spawnDistribution = new Distribution(30f, 200f);
        


        private void Awake()
        {
            sprites = new List<AnimatedCurrency>();
            runningSprites = new HashSet<AnimatedCurrency>();
        }

        public void Setup(int amount, Vector2 origin, Vector2 destination, Action<int, Vector2> callback = null)
        {
            this.amount = amount;
            this.origin = new Vector3(origin.x, origin.y, 0f);
            this.destination = new Vector3(destination.x, destination.y, 0f);
            this.callback = callback;
        }

        public void SetCompletionCallback(Action completionCallback)
        {
            this.completionCallback = completionCallback;
        }

        public void SetCallback(Action<int, Vector2> callback)
        {
            this.callback = callback;
        }

        public void SetMaxAmount(int amount)
        {
            maxAmount = amount;
        }

        public void Cleanup()
        {
            DOTween.Kill(this, true);
        }

        public void RunHard()
        {
            Run(hardPrefab);
        }
        public void RunSoft()
        {
            Run(softPrefab);
        }

        public void RunXP()
        {
            Run(xpPrefab);
        }

        private void Run(AnimatedCurrency prefab)
        {
            // The overlay dims to half alpha over 0.15 s, then after a 1.7 s delay fades out over
            // 0.3 s and deactivates.
            overlay.DOFade(0.5f, 0.15f);
            overlay.gameObject.SetActive(true);
            
            accumulator = 0f;
            // Clamps the icon count to [0, maxAmount]; step is the value each icon carries, e.g.
            // amount 50 with maxAmount 20 gives 20 icons worth 2.5 each.
            var realCount = Mathf.Max(0, Mathf.Min(amount, maxAmount));
            step = amount / (float) realCount;
            for (var i = 0; i < realCount; i++)
            {
                var sprite = Instantiate(prefab, transform);
                sprite.transform.position = origin;
                sprites.Add(sprite);
            }

            Spawn();
            overlay.DOFade(0f, 0.3f).SetDelay(1.7f).OnComplete(() => overlay.gameObject.SetActive(false));
        }

        private void Spawn()
        {
            var it = 0;
            foreach (var sprite in sprites)
            {
                var angleDistribution = new Distribution(0f, Mathf.PI * 2f);
                // Start times spread evenly over speedFactor seconds; with 20 icons and
                // speedFactor 1, icon i waits i × 0.05 s.
                var delayFactor = 1f * speedFactor * it / sprites.Count;
                var angle = angleDistribution.Next();
                // A random angle and radius place the icon on a ring around the origin.
                var offset = spawnDistribution.Next() * new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0f);
                var spawnPosition = origin + offset;

                var sequence = DOTween.Sequence();
                // Order per icon: show sound at once, wait out its stagger, then play the movement
                // sound while moving to the spawn point for 0.7 s, pause, fly to the destination
                // over 0.7 s and finish.
                sequence.AppendCallback(sprite.PlayShowAudio);
                sequence.AppendInterval(delayFactor + firstAnimationDelay);
                sequence.AppendCallback(sprite.PlayMovementClip);
                sequence.Join(sprite.gameObject.transform.DOMove(spawnPosition, 0.7f * speedFactor).SetEase(Ease.OutQuad));
                sequence.AppendInterval(secondAnimationDelay);
                sequence.Append(CreateDestinationAction(sprite, 0.7f, false));
                sequence.SetId(this);

                it++;
                runningSprites.Add(sprite);
            }

            // Cleared so the next Run spawns only its own icons; icons already in flight are
            // tracked in runningSprites.
            sprites.Clear();
        }

        private Sequence CreateDestinationAction(AnimatedCurrency sprite, float time, bool withVariance)
        {
            var sequence = DOTween.Sequence();
            sequence.Append(sprite.gameObject.transform.DOMove(destination, time).SetEase(Ease.InQuad));
            sequence.AppendCallback(() => FinishSprite(sprite));
            return sequence;
        }

        private void FinishSprite(AnimatedCurrency sprite)
        {
            runningSprites.Remove(sprite);
            var oldValue = accumulator;
            accumulator += step;
            // Reports the change in the rounded running total, so fractional steps still add up to
            // whole amounts. With step 2.5, Unity's round-half-to-even gives 2, 3, 3, 2, totaling
            // 10.
            var value = Mathf.RoundToInt(accumulator) - Mathf.RoundToInt(oldValue);

            if (callback != null && step > 0f)
            {
                callback(value, sprite.transform.position);
            }

            Destroy(sprite.gameObject);

            // step is at least 1 whenever icons spawn, so the total comes within 1 of amount only
            // after the last icon lands.
            if (Mathf.Abs(amount - accumulator) < 1f && completionCallback != null)
            {
                completionCallback();
            }
        }
        
        /// <summary>
        /// Returns uniform random floats between min and max through Unity's Random.Range.
        /// </summary>
        private class Distribution
        {
            private float min;
            private float max;
            
            public Distribution(float min, float max)
            {
                this.min = min;
                this.max = max;
            }

            public float Next()
            {
                return Random.Range(min, max);
            }
        }
        
    }


}
