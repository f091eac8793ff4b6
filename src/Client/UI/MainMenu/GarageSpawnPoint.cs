/*
 * Base for garage anchors that hold one displayed object; Clear removes every child so SetObject
 * can parent a new one.
 */
namespace BRIBEVEL.Kart.Client.UI.MainMenu
{
    using UnityEngine;

    public abstract class GarageSpawnPoint : MonoBehaviour
    {
        public abstract void SetObject(GameObject gacha);

        public void Clear()
        {
            foreach (Transform child in this.transform)
            {
                // Destroy takes effect at the end of the frame. Subclasses call Clear before
                // parenting so the new object is not among the children destroyed.
                Destroy(child.gameObject);
            }
        }
    }
}
