/*
 * Starts the IAP module once, with the keys of the cached IAP table and the player's id as
 * payload. It relays purchase, item, initialization and subscription events to the delegate most
 * recently set through SetIapDelegate.
 */
using System.Collections.Generic;
using BRIBEVEL.Kart.Client.Metagame;
using UnityEngine;

using BRIBEVEL.Modules.Iap;

namespace BRIBEVEL.Kart.Utils
{
    public static class IapUtils
    {
        private static IIapDelegate iapInterface;

        public static void Initialize(IapCache iapCache,
            PlayerCache playerCache)
        {
            // Once the module reports Initialized, later calls do nothing.
            if (Iap.Initialized)
            {
                return;
            }

            Modules.Iap.Iap.SubscriptionUpdateEvent += SubscriptionUpdateEvent;
            Modules.Iap.Iap.InitializedEvent += InitializedEvent;
            Modules.Iap.Iap.ItemUpdateEvent += ItemUpdateEvent;
            Modules.Iap.Iap.PurchaseEvent += PurchaseEvent;
            // Consume events get an empty handler, so they are received and ignored.
            Modules.Iap.Iap.ConsumeEvent += _ => { };

            var payload = new Dictionary<string, string>();
            payload["playerId"] = playerCache.Id;

            Modules.Iap.Iap.Initialize(iapCache.GetIaps().Keys, null, null);
            // The payload holds only playerId and is set right after Initialize.
            Modules.Iap.Iap.SetPayload(payload);
        }

        public static void SetIapDelegate(IIapDelegate iapDelegate)
        {
            iapInterface = iapDelegate;
        }

        private static void PurchaseEvent(Transaction transaction)
        {
            // Events that arrive while no delegate is set are dropped, not queued.
            iapInterface?.PurchaseEvent(transaction);
        }

        private static void ItemUpdateEvent(IapEvent iapEvent)
        {
            iapInterface?.ItemUpdateEvent(iapEvent);
        }

        private static void InitializedEvent(IapEvent iapEvent)
        {
            iapInterface?.InitializedEvent(iapEvent);
        }

        private static void SubscriptionUpdateEvent(SubscriptionEvent subsEvent)
        {
            iapInterface?.SubscriptionUpdateEvent(subsEvent);
        }

        public static void SimulateIap(string iapId)
        {
        }
    }
}
