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

    public class CinemachineFreeLook : CinemachineVirtualCameraBase { }
}
