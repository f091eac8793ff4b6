/*
 * Moves karts and items into a shared layer while they are inside this trigger, then sends them to
 * the other multiverse layer when they leave. OnTriggerEnter records each object's current layer
 * in passedObjectsLayers and sets MultiverseAll. OnTriggerExit reads that record, removes it, and
 * picks the destination layer from it. Karts are handled through KartVisuals found on a parent,
 * and items through their BaseItem cast to IMultiverseLayerChangeable.
 */
using System.Collections.Generic;
using BRIBEVEL.Kart.Client.Gameplay;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    public class PortalMultiverseChanger : MonoBehaviour
    {
        /// <summary>
        /// These hold the layer indices returned by NameToLayer, wrapped in LayerMask, so their
        /// value is a layer number and not a bit mask.
        /// </summary>
        LayerMask multi1Mask;
        LayerMask multi2Mask;
        LayerMask multiAllMask;
        /// <summary>
        /// Keyed by the collider's GameObject; an entry must be removed on exit before the same
        /// object enters again, because Dictionary.Add rejects duplicate keys.
        /// </summary>
        Dictionary<GameObject, LayerMask> passedObjectsLayers;

        void Start()
        {
            multi1Mask = LayerMask.NameToLayer("Multiverse1");
            multi2Mask = LayerMask.NameToLayer("Multiverse2");
            multiAllMask = LayerMask.NameToLayer("MultiverseAll");

            passedObjectsLayers = new Dictionary<GameObject, LayerMask>();
        }

        void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.layer == LayerMask.NameToLayer("Kart"))
            {
                var kartVisuals = other.gameObject.GetComponentInParent<KartVisuals>();

                var layer = kartVisuals.GetLayerMask();

                passedObjectsLayers.Add(other.gameObject, layer);

                kartVisuals.SetLayerMask(multiAllMask);
            }
            else if (other.gameObject.layer == LayerMask.NameToLayer("Item"))
            {
                var item = other.gameObject.GetComponent<BaseItem>();

                var layer = ((IMultiverseLayerChangeable)item).GetLayerMask();

                passedObjectsLayers.Add(other.gameObject, layer);

                ((IMultiverseLayerChangeable)item).SetLayerMask(multiAllMask);
            }
        }

        void OnTriggerExit(Collider other)
        {
            if (other.gameObject.layer == LayerMask.NameToLayer("Kart"))
            {
                var kartVisuals = other.gameObject.GetComponentInParent<KartVisuals>();

                var layer = passedObjectsLayers[other.gameObject];

                passedObjectsLayers.Remove(other.gameObject);

                // Entering from Multiverse2 leads to Multiverse1; entering from Multiverse1 or any
                // other layer leads to Multiverse2.
                kartVisuals.SetLayerMask(layer.value != multi2Mask.value ? multi2Mask : multi1Mask);
            }
            else if (other.gameObject.layer == LayerMask.NameToLayer("Item"))
            {
                var item = other.gameObject.GetComponent<BaseItem>();

                var layer = passedObjectsLayers[other.gameObject];

                passedObjectsLayers.Remove(other.gameObject);

                ((IMultiverseLayerChangeable)item).SetLayerMask(layer.value != multi2Mask.value ? multi2Mask : multi1Mask);
            }
        }
    }
}
