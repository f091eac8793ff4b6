/*
 * Holds a racer's race state and routes its items, coins, star power and waypoint events. Items
 * live in two slots: a queue for the current chain, filled by KartItem.ChainItems and emptied one
 * use at a time by ConsumeItem, and a single NextItem waiting behind it. InitializeWaypointHandler
 * must run before SetWaypoints, Laps or any waypoint event, since all of them go through the
 * handler it looks up. Ranking fields such as DistanceToLeader are filled in from outside; of
 * these, this class reads only Position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BRIBEVEL.Kart.Client.Metagame;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    /// <summary>
    /// Represents a racer
    /// </summary>
    public class GameplayKart : MonoBehaviour
    {
        /// <summary>
        /// The head is what CurrentItem reports and UseItem fires; the queue holds whatever
        /// ChainItems enqueues for one pickup.
        /// </summary>
        private Queue<ItemId> currentItemChain = new Queue<ItemId>();

        public event Action<int> CoinUpdated;

        public event Action<bool> ItemUpdated;

        public event Action<Sprite> BecameTarget;

        public event Action LostTarget;

        public event Action InvertFollowMode;
        
        public event Action<float> EnteredDriftArea;

        public event Action ExitedDriftArea;

        public event Action<Waypoint> ChangedWaypoint;

        public bool IsAI { get; set; }

        public bool IsTargeted { get; set; }

        public KartPhysicsAttributesWrapper PhysicsAttributes;

        public KartConstants Constants;

        public string PlayerId { get; set; }

        public int InitialKartCC { get; set; }

        public int Position { get; set; }

        public float DistanceToLeader { get; set; }

        public int DistanceToPlayerInWaypoints { get; set; }

        public GameplayKart KartInFirst { get; set; }

        public GameplayKart KartAhead { get; set; }

        public int Speed { get; set; }

        public bool CheckedAllWaypoints { get; set; }

        public bool StarPowerActive
        {
            get { return starPowerActive; }
            set
            {
                starPowerActive = value;
                // Pushes the flag into the physics wrapper, so SetAttributes must have created
                // PhysicsAttributes first.
                PhysicsAttributes.SetStarPower(value);
            }
        }

        public float DriftTime { get; set; }
        
        public float Handicap { get; set; }

        public int Coins
        {
            get { return coins; }
            set
            {
                // The delta is taken against the unclamped value, and the stored value is capped
                // at 10. For example, 9 coins set to 12 stores 10 and reports +3.
                var delta = value - coins;
                coins = Math.Min(value, 10);
                CoinUpdated?.Invoke(delta);
            }
        }

        public IWaypointHandler WayPointHandler
        {
            get
            {
                return kartWaypointHandler;
            }
        }

        public ItemId CurrentItem
        {
            get 
            {
                // An empty queue reads as ItemId.None, which AddItem, UseItem and ConsumeItem
                // treat as holding no item.
                if (currentItemChain.Count <= 0)
                {
                    return ItemId.None;
                }

                return currentItemChain.Peek();
            }
        }

        public ItemId NextItem { get; private set; }

        public bool FinishedRace { get; set; }

        public int Laps 
        {
            get { return WayPointHandler.Laps; }
            set { WayPointHandler.Laps = value; }
        }

        public bool IsFirst
        {
            get { return Position == 1; }
        }

        private bool inDriftArea;

        private bool starPowerActive;

        private int coins;

        private KartPhysics kartPhysics;

        private KartItem kartItem;

        private KartVisuals kartVisuals;

        private KartMetricsBehaviour metrics;

        private TrackAudio trackAudio;

        private DateTime lastTimeAddedItem;

        private IWaypointHandler kartWaypointHandler;

        
        public void SetAttributes(KartPhysicsAttributes attributes, KartConstants constants)
        {
            PhysicsAttributes = new KartPhysicsAttributesWrapper();
            PhysicsAttributes.Setup(attributes);

            Constants = constants;
        }

        public void SetWaypoints(WaypointsContainer wpContainer)
        {
            kartWaypointHandler.Setup(wpContainer);
        }

        
        private void Awake()
        {
            trackAudio = FindObjectOfType<TrackAudio>();
            kartItem = GetComponent<KartItem>();
            kartPhysics = GetComponent<KartPhysics>();
            kartVisuals = GetComponent<KartVisuals>();
            metrics = GetComponent<KartMetricsBehaviour>();

            CheckedAllWaypoints = false;
            FinishedRace = false;
        }

        public void InitializeWaypointHandler()
        {
            // Takes the first component implementing IWaypointHandler and forwards its waypoint
            // changes to InvokeCallbacks.
            kartWaypointHandler = (IWaypointHandler)GetComponent(typeof(IWaypointHandler));
            kartWaypointHandler.ChangedWaypoint += InvokeCallbacks;
        }

        public void SetNameInfo(int waypointsToPlayer)
        {
            // Fades the name label by waypoint distance from the player: 0 gives 0.25, 1 gives
            // 0.75, 2 gives 1/3, 3 gives 0.25, and anything beyond 3 gives 0, which hides it.
            var alpha = Mathf.Abs(waypointsToPlayer) > 3 ? 0f : 1f / (Mathf.Clamp(Mathf.Abs(waypointsToPlayer), 0, 3) + 1);
            if (Mathf.Abs(waypointsToPlayer) < 1)
            {
                alpha = 0.25f;
            }
            else if (Mathf.Abs(waypointsToPlayer) == 1)
            {
                alpha = 0.75f;
            }
            kartVisuals.SetPlayerNameAlpha(alpha);
        }

        private void InvokeCallbacks(Waypoint wp)
        {
            ChangedWaypoint?.Invoke(wp);

            if (wp.InvertFollowMode)
            {
                InvertFollowMode?.Invoke();
            }

            // Drift events fire only when the kart moves into or out of a drift area, not at every
            // waypoint inside one. The value passed is -1 for a left area and 1 for a right one.
            if (wp.DriftLeftArea || wp.DriftRightArea)
            {
                if (!inDriftArea)
                {
                    inDriftArea = true;
                    EnteredDriftArea?.Invoke(wp.DriftLeftArea ? -1 : 1);
                }
            }
            else if (inDriftArea)
            {
                inDriftArea = false;
                ExitedDriftArea?.Invoke();
            }

            // Set once the kart reaches the last waypoint index, for example sequence 19 of 20;
            // after Awake it is not cleared here.
            if (kartWaypointHandler.CurrentWaypoint.Sequence == kartWaypointHandler.Container.WaypointsCount-1)
            {
                CheckedAllWaypoints = true;
            }
        }
        
        public void AddItem(ItemId itemId)
        {
            if (itemId == ItemId.None)
            {
                return;
            }
            
            // With both slots full, the pickup is dropped.
            if (CurrentItem != ItemId.None && NextItem != ItemId.None)
            {
                return;
            }

            StartCoroutine(SummonItem(itemId));
        }

        IEnumerator SummonItem(ItemId itemId)
        {
            if (!IsAI)
            {
                trackAudio.PlayItemRoll();
            }

            bool shouldSummon = false;
            // The coroutine runs up to its first yield inside StartCoroutine. The queue or
            // NextItem is therefore filled before AddItem returns, and a second pickup in the same
            // frame sees it.
            if (CurrentItem == ItemId.None)
            {
                shouldSummon = true;
                kartItem.ChainItems(itemId, ref currentItemChain);
            }
            else if (NextItem == ItemId.None)
            {
                NextItem = itemId;
            }

            var timeAdded = AppDateTime.UtcNow;
            lastTimeAddedItem = timeAdded;

            ItemUpdated?.Invoke(true);

            // Only a pickup that filled an empty queue is summoned after the delay; one parked in
            // NextItem waits for ConsumeItem.
            yield return new WaitForSeconds(Constants.DelayBeforeSetItem);
            if (shouldSummon)
            {
                kartItem.SummonItem(itemId, timeAdded);
            }
            yield return null;
        }

        public void UseItem()
        {
            if (CurrentItem == ItemId.None)
            {
                return;
            }
            kartItem.UseItem(currentItemChain.Peek());
        }

        public void ConsumeItem()
        {
            metrics.Gameplay.ItemsUsed++;

            // Dequeue throws on an empty queue, so this must only follow the use of a held item.
            // When the chain empties, NextItem moves up and is summoned at once, stamped with the
            // time of the most recent pickup.
            currentItemChain.Dequeue();
            if (CurrentItem == ItemId.None && NextItem != ItemId.None)
            {
                kartItem.ChainItems(NextItem, ref currentItemChain);
                kartItem.SummonItem(NextItem, lastTimeAddedItem);
                NextItem = ItemId.None;
            }

            ItemUpdated?.Invoke(false);
        }

        public void ReduceQueue()
        {
            // Keeps only the head of the chain and discards the rest; an empty or single-item
            // queue is left as is.
            while (currentItemChain.Count > 1)
            {
                currentItemChain.Dequeue();
            }
        }
        
        public void SetTargeted(bool isTargeted, ItemData item)
        {
            // AI karts get no target alerts, and their IsTargeted flag is not changed here.
            if (IsAI)
            {
                return;
            }

            if (isTargeted)
            {
                IsTargeted = true;
                BecameTarget?.Invoke(item.AlertThumbnail);
            }
            else{
                IsTargeted = false;
                LostTarget?.Invoke();
            } 
        }

        public void ActivateStarPower()
        {
            StarPowerActive = true;
            if (!IsAI) 
            {
                trackAudio.PauseTrack();
            }
        }

        public void DeactivateStarPower()
        {
            StarPowerActive = false;
            if (!IsAI) 
            {
                trackAudio.UnPauseTrack();
            }
        }

        private void OnCollisionEnter(Collision other)
        {
            if (!other.gameObject.CompareTag("Kart"))
            {
                return;
            }

            if (!StarPowerActive)
            {
                return;
            }

            // With star power on, a kart collision passes this kart's Attack to the other kart's
            // KartItem, as both arguments.
            var kartItem = other.collider.GetComponentInParent<KartItem>();
            kartItem.TookDamage(PhysicsAttributes.Get().Attack, PhysicsAttributes.Get().Attack);
        }
    }
}
