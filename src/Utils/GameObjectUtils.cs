/*
 * Extension method that sets the layer of a GameObject and then, depth first, of every descendant;
 * a null object or child is skipped.
 */
using UnityEngine;

namespace BRIBEVEL.Kart.Utils
{
    public static class GameObjectUtils
    {
        public static void SetLayerRecursively(this GameObject obj, int newLayer)
        {
            if (null == obj)
            {
                return;
            }

            obj.layer = newLayer;

            foreach (Transform child in obj.transform)
            {
                if (null == child)
                {
                    continue;
                }

                SetLayerRecursively(child.gameObject, newLayer);
            }
        }

    }
}
