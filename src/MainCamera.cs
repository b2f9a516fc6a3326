/*
 * In CustomAwake, hands this object's required Camera to the CameraManager held in the field
 * marked for the service locator.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class MainCamera : MonoBehaviour, IServiceLocatorComponent, IAwake
{
    public ServiceLocator MyServiceLocator { get; set; }

    [ServiceLocatorComponent(true, false)]
    private CameraManager _cameraManager;

    public void CustomAwake()
    {
        _cameraManager.SetupCamera(GetComponent<Camera>());
    }
}
