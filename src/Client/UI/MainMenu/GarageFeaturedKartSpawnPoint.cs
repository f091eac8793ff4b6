/*
 * Clears the spawn point and parents the featured kart to it, at its local origin and turned 180
 * degrees about Y.
 */
namespace BRIBEVEL.Kart.Client.UI.MainMenu
{
    using UnityEngine;

    public class GarageFeaturedKartSpawnPoint : GarageSpawnPoint
    {
        public override void SetObject(GameObject kart)
        {
            this.Clear();
            var kartTransform = kart.transform;
            kartTransform.SetParent(this.transform);
            // The rotation is set in world space; the world position set here is then replaced by
            // the local origin.
            kartTransform.SetPositionAndRotation(Vector3.zero, Quaternion.Euler(0, 180f, 0));
            kartTransform.localPosition = Vector3.zero;
        }
    }
}
