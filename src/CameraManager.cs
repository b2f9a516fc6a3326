using UnityEngine;

/// <summary>
/// Holds the scene's main camera, which MainCamera registers in its CustomAwake.
/// </summary>
public class CameraManager : MonoBehaviour, IServiceLocatorComponent
{
    public ServiceLocator MyServiceLocator { get; set; }

    /// <summary>
    /// The registered camera, or Unity's tagged main camera while none is registered.
    /// </summary>
    public Camera MainCamera => _mainCamera != null ? _mainCamera : Camera.main;

    private Camera _mainCamera;

    public void SetupCamera(Camera mainCamera)
    {
        _mainCamera = mainCamera;
    }
}
