namespace BRIBEVEL.Kart.Client.Gameplay
{
    using UnityEngine;

    /// <summary>
    /// Only holds references for light probe setup; it has no behaviour of its own.
    /// </summary>
    public class ConfigureLightProbeGroup : MonoBehaviour
    {
        /// <summary>
        /// Definition of the Light Probe component
        /// </summary>
        public LightProbeGroup lightProbeGroup;

        /// <summary>
        /// Definition of the parent of the waypoints
        /// </summary>
        public GameObject theWaypoints;
    }
}
