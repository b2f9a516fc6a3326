/*
 * Stores a Cinemachine free-look camera's pose in player save data and restores it. CollectData
 * passes the camera entry to the base CollectData. Initialize forces a saved position and rotation
 * back onto the free-look camera.
 */
using Cinemachine;
using UnityEngine;

public class CameraLocalizer : Localizer, ISaveable<ServerPlayerSaveData>
{
    public ServerPlayerSaveData CollectData(ServerPlayerSaveData data)
    {
        CollectData(data.PlayerCameraLocalization);
        return data;
    }

    public void Initialize(ServerPlayerSaveData save)
    {
        // A null save skips restoring, so the camera keeps its current pose.
        if (save == null)
        {
            return;
        }
        
        SetPositionAndRotationOfObject(save.PlayerCameraLocalization);
    }

    protected override void SetPositionAndRotationOfObject(LocalizationSaveInfo save)
    {
        GetComponent<CinemachineFreeLook>().ForceCameraPosition(save.StartPostion.Vector3, save.StartRotation.Quaternion);

    }

    protected override void GetPositionAndRotationOfObject(LocalizationSaveInfo data)
    {
        data.StartPostion = new SaveVector3(transform.position);
        data.StartRotation = new SaveQuaternion(transform.rotation);
    }
}
