using System;
using UnityEngine;

/// <summary>
/// Casts the main camera's centre ray, the player's line of sight, and reports what it hits
/// within reach.
/// </summary>
public class InteractableDetector : MonoBehaviour, IServiceLocatorComponent
{
    [ServiceLocatorComponent] private CameraManager _cameraManager;

    [SerializeField] private float _maxDistance = 3f;
    /// <summary>
    /// Held items ("Hand") and "Ignore Raycast" are not seen.
    /// </summary>
    [SerializeField] private LayerMask _layerMask = ~LayerMask.GetMask("Hand", "Ignore Raycast");

    public ServiceLocator MyServiceLocator { get; set; }

    /// <summary>
    /// The hits along the line of sight, nearest first; none without a camera.
    /// </summary>
    public RaycastHit[] GetDetectedItemsSorted()
    {
        Camera camera = _cameraManager != null ? _cameraManager.MainCamera : Camera.main;
        if (camera == null)
            return Array.Empty<RaycastHit>();

        Ray ray = camera.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0f));
        RaycastHit[] hits = Physics.RaycastAll(ray, _maxDistance, _layerMask);
        Array.Sort(hits, (first, second) => first.distance.CompareTo(second.distance));
        return hits;
    }
}
