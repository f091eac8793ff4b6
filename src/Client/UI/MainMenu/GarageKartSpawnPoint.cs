/*
 * Replaces the spawn point's children with the given kart, placed at its local origin with no
 * rotation relative to it.
 */
namespace BRIBEVEL.Kart.Client.UI.MainMenu
{
    using UnityEngine;

    public class GarageKartSpawnPoint : GarageSpawnPoint
    {
        public override void SetObject(GameObject kart)
        {
            this.Clear();
            var kartTransform = kart.transform;
            kartTransform.SetParent(this.transform);
            kartTransform.localPosition = Vector3.zero;
            kartTransform.localRotation = Quaternion.Euler(0, 0, 0);
        }
    }
}
