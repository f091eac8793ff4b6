/*
 * On Awake, deactivates its GameObject and removes this component, which leaves the object
 * inactive.
 */
using UnityEngine;

namespace BRIBEVEL.Kart.Client.UI.Common
{
    public class SelfDestruct : MonoBehaviour
    {
        private void Awake()
        {
            gameObject.SetActive(false);
            Destroy(this);
        }
    }
}
