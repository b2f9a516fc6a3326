// Stand-in for Cinemachine's virtual cameras (Cinemachine): hold their priority; ForceCameraPosition places the camera's transform.
using UnityEngine;

namespace Cinemachine
{
    public abstract class CinemachineVirtualCameraBase : MonoBehaviour
    {
        public int m_Priority = 10;

        public int Priority { get => m_Priority; set => m_Priority = value; }

        public virtual void ForceCameraPosition(Vector3 pos, Quaternion rot) => transform.SetPositionAndRotation(pos, rot);
    }

    [System.Serializable]
    public struct LensSettings
    {
        public float FieldOfView;
    }

    public class CinemachineFreeLook : CinemachineVirtualCameraBase
    {
        public LensSettings m_Lens = new LensSettings { FieldOfView = 40f };
    }
}
