namespace BRIBEVEL.Kart.Client.UI.MainMenu
{
    using UnityEngine;

    /// <summary>
    /// Holds one kart at the spawn point with no local offset or rotation.
    /// </summary>
    public class GarageKartSpawnPoint : GarageSpawnPoint
    {
        public override void SetObject(GameObject kart)
        {
            this.Clear();
            var kartParentTransform = kart.transform;
            kartParentTransform.SetParent(this.transform);
            kartParentTransform.localPosition = Vector3.zero;
            kartParentTransform.localRotation = Quaternion.Euler(0, 0, 0);
        }
    }
}
