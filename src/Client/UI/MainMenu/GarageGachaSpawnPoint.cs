/*
 * Replaces the spawn point's children with the given gacha object, matching the spawn point's
 * world position and rotation.
 */
namespace BRIBEVEL.Kart.Client.UI.MainMenu
{
    using UnityEngine;

    public class GarageGachaSpawnPoint : GarageSpawnPoint
    {
        public override void SetObject(GameObject gacha)
        {
            this.Clear();
            gacha.transform.SetParent(this.transform);
            gacha.transform.SetPositionAndRotation(this.transform.position, this.transform.rotation);
        }
    }
}
