/*
 * Links a box collider to the LocationSettings that owns it, so overlap hits resolve to a location
 * and points can be tested against the collider's bounds.
 */
using UnityEngine;

public class LocationCollider : MonoBehaviour
{
    private BoxCollider _locationCollider;
    public BoxCollider Collider => _locationCollider;
    public LocationSettings Location { get; private set; }
    public void SetLocation(LocationSettings location)
    {
        TryGetComponent(out _locationCollider);
        
        Location = location;
    }
    public bool IsObjectInsideCollider(Vector3 position)
    {
        return _locationCollider.bounds.Contains(position);
    }
}
