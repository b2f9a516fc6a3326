/*
 * Describes one location: its priority, info asset, unlock state and drop-point manager.
 * CustomAwake gathers every LocationCollider beneath it, inactive ones included, and passes itself
 * to each one. That is how colliders found by overlap queries resolve back to this location.
 * Containment checks test each collider's bounds, and drop-point requests go to the
 * ItemDropPointsManager.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(ItemDropPointsManager))]
public class LocationSettings : MonoBehaviour, IServiceLocatorComponent, IAwake, IUnlockable
{
    [field: SerializeField] public int LocationPriority { get; private set; } = 0;
    [field: SerializeField] public LocationInfo LocationInfo { get; private set; }
    
    [SerializeField] private ItemDropPointsManager _itemDropPointsManager;
    public ServiceLocator MyServiceLocator { get; set; }
    private List<LocationCollider> _colliders = new ();
    public bool IsUnlocked { get; set; }
    /// <summary>
    /// The AI may use the location only when it is unlocked and has a drop point or a default one.
    /// </summary>
    public bool IsAvailableForAI => IsUnlocked && _itemDropPointsManager != null && _itemDropPointsManager.IsDropPointAvailable;
    public bool HasDropPoints => _itemDropPointsManager != null && _itemDropPointsManager.IsDropPointAvailable;
    public Transform DefaultDropPointTransform => _itemDropPointsManager != null ? _itemDropPointsManager.DefaultDropPoint : null;
    public void CustomAwake()
    {
        GetColliders();
        
        InjectSettingsToColliders();
    }
    
    public bool IsObjectInsideLocation(Vector3 position)
    {
        return _colliders.Any(locationCollider => locationCollider.IsObjectInsideCollider(position));
    }
    private void GetColliders()
    {
        _colliders = GetComponentsInChildren<LocationCollider>(true).ToList();
    }
    private void InjectSettingsToColliders()
    {
        foreach (var locationCollider in _colliders)
        {
            if (locationCollider == null) continue;
            
            locationCollider.SetLocation(this);   
        }
    }
    public bool TryGetAvailableDropPoint(GameObject item, out Vector3? dropPoint)
    {
        dropPoint = null;

        // When the serialized reference is empty, the manager is looked up on this same object.
        if (_itemDropPointsManager == null)
            TryGetComponent(out _itemDropPointsManager);
        
        if (_itemDropPointsManager == null) return false;

        dropPoint = _itemDropPointsManager.DefaultDropPointPosition;
        
        // Both the result and the position come from the manager, which itself starts from the
        // default position.
        return _itemDropPointsManager.GetAvailableDropPoint(item, out dropPoint);
    }
}
