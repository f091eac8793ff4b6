// Stand-in for Cinemachine 2.x (CinemachineBrain, CinemachineComponentBase, CinemachineTransposer, CinemachineBasicMultiChannelPerlin): state holders.
using UnityEngine;

namespace Cinemachine
{
    /// <summary>
    /// Empty here; the real brain drives the Unity camera from the virtual cameras.
    /// </summary>
    public class CinemachineBrain : MonoBehaviour
    {
    }

    public abstract class CinemachineComponentBase : MonoBehaviour
    {
    }

    public class CinemachineTransposer : CinemachineComponentBase
    {
        public enum BindingMode { LockToTargetWithWorldUp, LockToTarget }

        public BindingMode m_BindingMode = BindingMode.LockToTargetWithWorldUp;
    }

    public class CinemachineBasicMultiChannelPerlin : CinemachineComponentBase
    {
        public float m_AmplitudeGain = 1f;
        public float m_FrequencyGain = 1f;
    }
}
