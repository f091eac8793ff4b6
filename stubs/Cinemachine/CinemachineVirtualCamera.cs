// Stand-in for Cinemachine 2.x (CinemachineVirtualCameraBase, CinemachineVirtualCamera, LensSettings): the camera settings the game sets, held as state.
using UnityEngine;

namespace Cinemachine
{
    public abstract class CinemachineVirtualCameraBase : MonoBehaviour
    {
        public int m_Priority = 10;

        public int Priority { get { return m_Priority; } set { m_Priority = value; } }
        public abstract Transform LookAt { get; set; }
        public abstract Transform Follow { get; set; }
    }

    public class CinemachineVirtualCamera : CinemachineVirtualCameraBase
    {
        public Transform m_LookAt;
        public Transform m_Follow;
        public LensSettings m_Lens = new LensSettings { FieldOfView = 40f };

        public override Transform LookAt { get { return m_LookAt; } set { m_LookAt = value; } }
        public override Transform Follow { get { return m_Follow; } set { m_Follow = value; } }

        // The pipeline components live on the camera's own hierarchy.
        public T GetCinemachineComponent<T>() where T : CinemachineComponentBase
        {
            return GetComponentInChildren<T>();
        }
    }

    public struct LensSettings
    {
        public float FieldOfView;
    }
}
