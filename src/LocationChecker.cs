/*
 * Finds which LocationSettings this object is in. It overlaps a cube of side _checkerSize against
 * the location layers and picks the highest-priority location reached through LocationCollider
 * components. Refreshing begins only after CustomStart has run while the component is enabled, and
 * starts again on each later enable. Ordinary checkers can poll about once a second, while a
 * checker marked _isLocation looks once for the location that encloses its own. SetLocation fires
 * OnLocationChange only when the result differs, and InvokeOnLocationChanged re-sends the current
 * value on demand.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LocationChecker : MonoBehaviour, IServiceLocatorComponent, IStartable
{
    [SerializeField, Range(0f, 2f)] private float _checkerSize = 1f;
    [SerializeField] private LayerMask _locationsLayerMask;
    [SerializeField] private bool _isLocation;
    [SerializeField] private bool _keepRefreshing = true;
    [SerializeField] private LocationNamePopUp _locationNamePopUpPrefab;
    [SerializeField] private Transform _locationNamePopUpParent;
    
    public ServiceLocator MyServiceLocator { get; set; }
    public LocationSettings CurrentLocation { get; private set; }

    private LocationNamePopUp _createdLocationNamePopUp;
    
    /// <summary>
    /// One cached wait is reused by every iteration of the polling loop.
    /// </summary>
    private WaitForSeconds _refreshInterval = new(1f);
    private Coroutine _disablePopupCoroutine;

    private bool _initialized;
    
    public event Action<LocationSettings> OnLocationChange;

    private void OnEnable()
    {
        // OnEnable can run before CustomStart, so the flag holds off refreshing until then and
        // CustomStart makes the first call.
        if(!_initialized) return;
            
        StartRefreshing();
    }
    public void CustomStart()
    {
        _initialized = true;
        
        if(!isActiveAndEnabled) return; 
        
        StartRefreshing();
    }
    private void StartRefreshing()
    {
        if (_isLocation)
        {
            RefreshLocationLocation();
            return;
        }

        RefreshLocation();
        
        if (!_keepRefreshing) return;
        
        // Each enable starts a new loop, and OnDisable stops all coroutines so loops do not pile
        // up.
        StartCoroutine(KeepRefreshingLocation());
    }
    private void OnDisable()
    {
        StopAllCoroutines();
    }
    
    public void RefreshLocationLocation()
    {
        if (!_isLocation)
        {
            Debug.Log("Trying to call refresh location's location in not location component", this);
            
            return;
        }

        // OverlapBox takes half-extents, so halving the size makes the query match the gizmo cube
        // of side _checkerSize.
        var colliders = Physics.OverlapBox(gameObject.transform.position, new Vector3(_checkerSize, _checkerSize, _checkerSize) / 2, Quaternion.identity, _locationsLayerMask);
        
        var i = 0;

        // The location being refreshed is this object's own LocationSettings from its service
        // locator; without it nothing is set.
        if (!MyServiceLocator.TryGetServiceLocatorComponent(out LocationSettings location, false, true))
        {
            Debug.Log("This location has no locationsettings or variable _isLocation is not set properly", this);
            
            return;
        }
        
        if (colliders.Length == 0)
        {
            SetLocation(null);
            
            return;
        }   

        var locationsFromColliders = new List<LocationSettings>();

        while (i < colliders.Length)
        {
            var locationCollider = colliders[i].gameObject.GetComponent<LocationCollider>();

            i++;

            if (locationCollider == null) continue;
            
            if (locationCollider.Location == null) continue;
            
            if(locationCollider.Location == location) continue; // Ignore if it's location we are trying to refresh itself
            
            // Only strictly lower priorities count as enclosing this location. Example: for a
            // location of priority 5, colliders at 2 and 4 qualify, while 5 and 7 are skipped; 4
            // is then chosen.
            if(locationCollider.Location.LocationPriority >= location.LocationPriority) continue;
            
            locationsFromColliders.Add(locationCollider.Location);
        }

        if (locationsFromColliders.Count == 0)
        {
            SetLocation(null);
            
            return;
        }
        
        // Index 0 holds the highest qualifying priority, and OrderByDescending is stable, so ties
        // keep the order the colliders were found in.
        var highestPriorityLocation = locationsFromColliders.OrderByDescending(loc => loc.LocationPriority).ToList();

        SetLocation(highestPriorityLocation[0]);
    }
    public void RefreshLocation()
    {
        var colliders = Physics.OverlapBox(gameObject.transform.position, new Vector3(_checkerSize, _checkerSize, _checkerSize) / 2, Quaternion.identity, _locationsLayerMask);
        
        var i = 0;

        if (colliders.Length == 0)
        {
            SetLocation(null);
            
            return;
        }   
        
        var locationsFromColliders = new List<LocationSettings>();

        for (; i < colliders.Length; i++)
        {
            var locationCollider = colliders[i].gameObject.GetComponent<LocationCollider>();

            if (locationCollider != null && locationCollider.Location != null)
                locationsFromColliders.Add(locationCollider.Location);
        }
        
        var highestPriorityLoc = (LocationSettings)null;
        
        foreach (var location in locationsFromColliders)
        {
            // The comparison is strict less-than, so on equal priority the first location in
            // overlap order wins.
            if (highestPriorityLoc == null || highestPriorityLoc != null && highestPriorityLoc.LocationPriority < location.LocationPriority)
            {
                highestPriorityLoc = location;
            }
        }
        
        if(highestPriorityLoc == CurrentLocation) return;

        SetLocation(highestPriorityLoc);
    }
    
    private IEnumerator KeepRefreshingLocation()
    {
        while (true)
        {
            yield return _refreshInterval;
            // After each one-second wait the loop also waits for the next physics step before
            // querying.
            yield return new WaitForFixedUpdate();
            RefreshLocation();
        }
    }
    private void SetLocation(LocationSettings location)
    {
        if (location == CurrentLocation) return;
        
        CurrentLocation = location;
        
        // Listeners receive null when the object leaves every location.
        OnLocationChange?.Invoke(location);
    }
    
    public void InvokeOnLocationChanged()
    {
        OnLocationChange?.Invoke(CurrentLocation);
    }

    private IEnumerator DisablePopup(float time)
    {
        // Ends at once when no popup exists; otherwise hides it after time seconds.
        if (_createdLocationNamePopUp == null) yield break;

        yield return new WaitForSeconds(time);

        _createdLocationNamePopUp.gameObject.SetActive(false);
    }
    private void ClearLocationPopups()
    {
        // GetComponentsInChildren without includeInactive skips inactive objects, so only active
        // popups are destroyed.
        var popups = _locationNamePopUpParent.GetComponentsInChildren<LocationNamePopUp>();

        foreach (var popup in popups)
        {
            Destroy(popup.gameObject);
        }
    }
    
    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        
        Gizmos.DrawWireCube(transform.position, new Vector3(_checkerSize, _checkerSize, _checkerSize));
    }
}
