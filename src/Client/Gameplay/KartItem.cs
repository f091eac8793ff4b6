/*
 * Runs the kart's item lifecycle. Summoned effects are spawned around the visual pivot and queued,
 * used oldest first under a shared cooldown, and removed when used or expired, keeping
 * GameplayKart's item count in step. It also applies item results (turbo, coins, timed star power
 * with boosted attributes) and handles damage, which drops up to three coins. InjectDependencies
 * must run before summoning, chaining or using items, since those read assetsConfig. Components
 * are fetched in Awake and the fall event is hooked in Start.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using BRIBEVEL.Kart.Client.Metagame;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    public class KartItem : MonoBehaviour
    {
        [SerializeField]
        private AudioSource audioSource;

        [SerializeField]
        private AudioClip genericItemUse;

        [SerializeField]
        private AudioClip coinSound;

        [SerializeField]
        private AudioClip turboSound;

        public GameplayKart GameplayKart { get; private set; }
        private KartVisuals Visuals { get; set; }
        private KartAudio KartAudio { get; set; }
        public KartPhysics Physics { get; private set; }
        public KartAnimations Animations { get; set; }
        /// <summary>
        /// MinValue means nothing has happened yet, so the first cooldown check passes.
        /// </summary>
        private DateTime lastTimeUsedItem = DateTime.MinValue;
        private DateTime lastTimeTookDamage = DateTime.MinValue;
        /// <summary>
        /// Summoned effects in spawn order; UseItem always takes index 0.
        /// </summary>
        private readonly List<BaseItem> summonedItems = new List<BaseItem>();

        private GameplayAssetsFactory gameplayAssetsFactory;
        private AssetsConfig assetsConfig;
        public void InjectDependencies(GameplayAssetsFactory gameplayAssetsFactoryDep, AssetsConfig assetsConfigDep)
        {
            gameplayAssetsFactory = gameplayAssetsFactoryDep;
            assetsConfig = assetsConfigDep;
        }

        private void Awake()
        {
            GameplayKart = GetComponent<GameplayKart>();
            Visuals = GetComponent<KartVisuals>();
            Physics = GetComponent<KartPhysics>();
            KartAudio = GetComponentInChildren<KartAudio>();
            Animations = GetComponent<KartAnimations>();
        }

        private void Start()
        {
            Physics.KartFell += ResetStarPower;
        }

        private void OnDestroy()
        {
            Physics.KartFell -= ResetStarPower;
        }

        public void SummonItem(ItemId itemId, DateTime lastAdded)
        {
            StartCoroutine(SummonItemTask(itemId, lastAdded));
        }

        private IEnumerator SummonItemTask(ItemId itemId, DateTime lastAdded)
        {
            var item = assetsConfig.Items.GetById(itemId);

            // Prevent spamming the use of items so quickly
            while ((AppDateTime.UtcNow - lastTimeUsedItem).TotalSeconds < assetsConfig.Constants.IntervalToUseItems
                || AppDateTime.UtcNow < lastAdded + TimeSpan.FromSeconds(GameplayKart.Constants.DelayBeforeSetItem))
            {
                // Rechecks every frame, so the item appears on the first frame where both the use
                // cooldown and DelayBeforeSetItem after lastAdded have passed.
                yield return new WaitForEndOfFrame();
            }

            // A missing factory or a null result ends the task without summoning anything.
            var summonedEffects = gameplayAssetsFactory?.CreateItem(item);

            if (summonedEffects == null)
            {
                yield break;
            }

            var index = 0;

            foreach (var summonedEffect in summonedEffects)
            {
                var effect = summonedEffect.GetComponent<BaseItem>();
                summonedItems.Add(effect);
                effect.transform.SetParent(Visuals.Pivot, false);
                // Starts 2 units behind the pivot in its local space.
                effect.transform.localPosition = -2f * Vector3.forward;
                effect.Owner = this;
                effect.ItemData = item;
                effect.OrbitSpeed = 0f;
                effect.RotateSpeed = 133f;
                var actualLayerMask = Visuals?.GetLayerMask() ?? LayerMask.NameToLayer("Default");
                ((IMultiverseLayerChangeable)effect).SetLayerMask(actualLayerMask);

                // Multi-summon items that aren't consumables orbit the kart, evenly spaced: three
                // effects start at 0, 120 and 240 degrees around the pivot.
                if (item.SummonCount > 1 && item.Category != ItemCategory.Consumable)
                {
                    effect.OrbitSpeed = 233f;
                    effect.transform.RotateAround(Visuals.Pivot.position, effect.transform.up, index++ * (360f / summonedEffects.Count));
                }

                effect.Summon();
            }
        }

        public void ChainItems(ItemId itemId, ref Queue<ItemId> itemChain)
        {
            var item = assetsConfig.Items.GetById(itemId);
            // Rebuilds the queue from scratch with itemId, then each NextId until Nothing, so
            // A→B→Nothing gives [A, B]. The 100-step cap stops a chain that loops back on itself.
            itemChain.Clear();
            itemChain.Enqueue(itemId);
            for (var i = 100; item.NextId != ItemId.Nothing && i > 0; i--)
            {
                itemChain.Enqueue(item.NextId);
                item = assetsConfig.Items.GetById(item.NextId);
            }
        }

        public void UseItem(ItemId itemId)
        {
            if (summonedItems.Count == 0)
            {
                return;
            }

            // Same cooldown the summon task waits on, but here a use inside it is dropped rather
            // than delayed.
            if ((AppDateTime.UtcNow - lastTimeUsedItem).TotalSeconds < assetsConfig.Constants.IntervalToUseItems)
            {
                return;
            }

            lastTimeUsedItem = AppDateTime.UtcNow;

            var summonedEffect = summonedItems[0];
            var summonedItemData = assetsConfig.Items.GetById(summonedEffect.Id);

            // Items that expire with time stay in the list after use. ExpireItem removes them
            // later and makes the ConsumeItem call for them.
            if (!summonedItemData.ExpireWithTime)
            {
                summonedItems.RemoveAt(0);
                GameplayKart.ConsumeItem();
            }

            summonedEffect.Use(Visuals.Pivot);
        }

        public void ExpireItem(BaseItem item)
        {
            // Remove returns false for an item that is already gone, so a repeated expire changes
            // nothing.
            if (summonedItems.Remove(item))
            {
                if (item.ExpireWithTime)
                {
                    GameplayKart.ReduceQueue();
                }

                GameplayKart.ConsumeItem();
            }
        }

        public void UpdateLastTimeUsedItem()
        {
            lastTimeUsedItem = AppDateTime.UtcNow;
        }

        public void UsedTurbo()
        {
            Physics.AddSpecialTurbo();
            StartCoroutine(PlayClipInTime(0.01f, turboSound, 0.8f));
        }

        public void UsedCoin()
        {
            // Adds 2 coins at once, then plays three coin sounds and applies three coin turbos at
            // 0.01, 0.2 and 0.4 seconds.
            GameplayKart.Coins += 2;
            StartCoroutine(PlayClipInTime(0.01f, coinSound, 0.8f));
            StartCoroutine(PlayClipInTime(0.2f, coinSound, 0.8f));
            StartCoroutine(PlayClipInTime(0.4f, coinSound, 0.8f));
            StartCoroutine(AddCoinTurbo(0.01f));
            StartCoroutine(AddCoinTurbo(0.2f));
            StartCoroutine(AddCoinTurbo(0.4f));
        }

        public void UsedStarPower(float powerTimeInSeconds)
        {
            StartCoroutine(ExecuteStarPower(powerTimeInSeconds));
        }

        private IEnumerator ExecuteStarPower(float powerTimeInSeconds)
        {
            GameplayKart.ActivateStarPower();
            Visuals.PlayStarParticles();
            KartAudio.PlayStar();
            ApplyStarAttributesBonuses();

            // The bonuses last until this wait ends or the kart falls; both paths go through
            // ResetStarPower.
            yield return new WaitForSeconds(powerTimeInSeconds);

            ResetStarPower();

            yield return null;
        }

        private void ResetStarPower()
        {
            // This guard makes the reset run only once when both the fall event and the timer call
            // it.
            if (!GameplayKart.StarPowerActive)
            {
                return;
            }

            GameplayKart.DeactivateStarPower();
            Visuals.StopStarParticles();
            KartAudio.StopStar();
            GameplayKart.PhysicsAttributes.ResetOriginalAttributes();
        }

        private void ApplyStarAttributesBonuses()
        {
            // Bonuses scale the original attributes and are saved back as the original. For
            // example, top speed 20 becomes 23.4, mass is multiplied by 1.5 and off-road by 2.
            var currentAttributes = GameplayKart.PhysicsAttributes.GetOriginal();

            currentAttributes.Mass *= 1.5f;
            currentAttributes.TopSpeed *= 1.17f;
            currentAttributes.OffRoad *= 2f;

            GameplayKart.PhysicsAttributes.SaveOriginalAttributes(currentAttributes);
        }

        public void HitKart()
        {
            Animations.DoHitEnemyAnimation();
        }

        public void TookDamage(float damage, float attack)
        {
            // Star power and the invulnerability window after the last hit both ignore damage
            // entirely, including coin loss.
            if (GameplayKart.StarPowerActive)
            {
                return;
            }

            if ((AppDateTime.UtcNow - lastTimeTookDamage).TotalSeconds < GameplayKart.Constants.InvulnerabilityTime)
            {
                return;
            }

            lastTimeTookDamage = AppDateTime.UtcNow;

            // Trigger animations/FX
            Animations.DoDamagedByItemAnimation();
            Physics.TookDamage(damage, attack);
            Visuals.TookDamage(damage, attack);


            // Drop coins
            int coinsToDrop = Math.Min(GameplayKart.Coins, 3);
            // At most three coins drop: with 5 coins, 3 drop and 2 remain; with 1, that one drops.
            GameplayKart.Coins -= coinsToDrop;
            DropCoins(coinsToDrop);
        }

        private void DropCoins(int coinsToDrop)
        {
            var createdCoins = gameplayAssetsFactory?.CreateCoin(coinsToDrop);

            if (createdCoins == null)
            {
                return;
            }

            // With zero coins the loop never runs, so the angle division is never reached with
            // zero.
            for (int i = 0; i < coinsToDrop; ++i)
            {
                GameObject coinObj = createdCoins[i];
                var coin = coinObj.GetComponent<Coin>();
                coin.Reset();
                var actualLayerMask = Visuals?.GetLayerMask() ?? LayerMask.NameToLayer("Default");
                ((IMultiverseLayerChangeable)coin).SetLayerMask(actualLayerMask);
                coinObj.transform.SetParent(Visuals.Pivot, false);
                // Each coin is placed 2 up and 5 behind the pivot, swung evenly around it (three
                // coins at 0, 120 and 240 degrees), then unparented so it stays fixed in the
                // world.
                coinObj.transform.localPosition = new Vector3(0f, 2f, -5f);
                coinObj.transform.RotateAround(Visuals.Pivot.position, coinObj.transform.up, i * (360f / coinsToDrop));
                coinObj.transform.SetParent(null);
                coin.RespawnTime = 20f;
                coin.Disappear(15f);
            }
        }


        private IEnumerator PlayClipInTime(float time, AudioClip clip, float volume)
        {
            // Race finish is checked only before the delay, so a sound queued just before
            // finishing still plays.
            if (GameplayKart.FinishedRace)
            {
                yield break;
            }

            yield return new WaitForSeconds(time);
            audioSource.volume = volume;
            audioSource.enabled = true;
            if (audioSource != clip)
            {
                audioSource.clip = clip;
            }

            audioSource.Play();
        }

        private IEnumerator AddCoinTurbo(float time)
        {
            yield return new WaitForSeconds(time);
            // The delays match the coin sound timings in UsedCoin.
            Physics.AddCoinTurbo();
        }
    }
}
