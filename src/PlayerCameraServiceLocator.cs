using Cinemachine;
using UnityEngine;

/// <summary>
/// The locator of the player's camera: the free-look virtual camera the main camera follows.
/// </summary>
public class PlayerCameraServiceLocator : CameraServiceLocator
{
    [SerializeField] private CinemachineFreeLook _camera;

    /// <summary>
    /// The camera set in the scene, else the first one on this object or below it.
    /// </summary>
    public CinemachineFreeLook Camera
    {
        get
        {
            if (_camera == null)
                _camera = GetComponentInChildren<CinemachineFreeLook>(true);
            return _camera;
        }
    }
}
