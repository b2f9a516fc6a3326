/*
 * Previews where a held item would go. StartDisplaying clones the model and keeps the settings.
 * Each frame, Update moves the clone to where the camera-centre ray hits, or to the point at reach
 * when nothing is hit, snapped to the settings' grid and turned to the camera's snapped yaw.
 * Update does nothing until a clone exists.
 */
using UnityEngine;

/// <summary>
/// Shows a copy of a held item's model where the player looks, snapped to the settings' grid,
/// as a preview of where the item would be placed.
/// </summary>
public class HologramController : MonoBehaviour, IServiceLocatorComponent
{
    [SerializeField] private float _maxDistance = 3f;

    private GameObject _hologram;
    private ItemHologramSettings _settings;

    public ServiceLocator MyServiceLocator { get; set; }

    public void StartDisplaying(GameObject model, ItemHologramSettings settings)
    {
        // A running preview is destroyed first, so only one clone exists at a time.
        StopDisplayingHologram();
        _settings = settings;
        _hologram = Instantiate(model);
        _hologram.name = model.name + " Hologram";
        // Colliders are switched off so the clone does not block its own placement ray in Update.
        foreach (Collider hologramCollider in _hologram.GetComponentsInChildren<Collider>())
            hologramCollider.enabled = false;
    }

    public void StopDisplayingHologram()
    {
        if (_hologram != null)
            Destroy(_hologram);
        _hologram = null;
    }

    private void Update()
    {
        if (_hologram == null || Camera.main == null)
            return;
        Ray ray = Camera.main.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0f));
        Vector3 point = Physics.Raycast(ray, out RaycastHit hit, _maxDistance) ? hit.point : ray.GetPoint(_maxDistance);
        _hologram.transform.position = Snap(point, _settings.SnappingGridSize);
        float angle = Snap(Camera.main.transform.eulerAngles.y, _settings.SnappingRotationAngle);
        _hologram.transform.rotation = _settings.IsVertical ? Quaternion.Euler(90f, angle, 0f) : Quaternion.Euler(0f, angle, 0f);
    }

    private static Vector3 Snap(Vector3 value, float step) => new Vector3(Snap(value.x, step), Snap(value.y, step), Snap(value.z, step));

    /// <summary>
    /// A step of 0 or less turns snapping off; for example, 1.3 with step 0.5 gives 2.6, which
    /// rounds to 3 and becomes 1.5.
    /// </summary>
    private static float Snap(float value, float step) => step > 0f ? Mathf.Round(value / step) * step : value;
}
