/*
 * Answers queries about scene locations: which are unlocked or open to AI, where items can be
 * dropped, and which location contains a world position. The LocationSettings list is gathered
 * once in CustomAwake, so queries depend on that call having run and see only the locations found
 * then. The queries by type all go through IsLocationAvailable, and the drop-point and AI checks
 * add their own conditions on top of it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LocationsManager : MonoBehaviour, IServiceLocatorComponent, IAwake
{
    private List<LocationSettings> Locations { get; set; } = new();

    #region IServiceLocatorComponent implementation

    public ServiceLocator MyServiceLocator { get; set; }

    #endregion

    public void CustomAwake()
    {
        GetLocations();
    }

    private void GetLocations()
    {
        // FindObjectsByType skips inactive objects by default, and FindObjectsSortMode.None leaves
        // the order unguaranteed; that order decides which location a FirstOrDefault lookup
        // returns.
        Locations = FindObjectsByType<LocationSettings>(FindObjectsSortMode.None).ToList();
    }

    public bool IsLocationAvailable(LocationType locationType, out LocationSettings locationSettings)
    {
        locationSettings = null;

        if (Locations is null || Locations.Count <= 0) return false;

        // Only the first location of the given type is considered, and the out value is set even
        // when that location is locked, so a false result may still carry settings.
        locationSettings = Locations.FirstOrDefault(location => location.LocationInfo.LocationType == locationType);

        return locationSettings != null && locationSettings.IsUnlocked;
    }

    public bool IsLocationAvailable(LocationSettings locationSettings) =>
        Locations.Contains(locationSettings) && locationSettings.IsUnlocked;

    public bool IsLocationAvailableForAI(LocationType locationType) =>
        IsLocationAvailable(locationType, out LocationSettings locationSettings) && locationSettings.IsAvailableForAI;

    public bool IsLocationAvailableForAI(LocationSettings locationSettings) =>
        IsLocationAvailable(locationSettings) && locationSettings.IsAvailableForAI;

    public bool TryGetDropPointPositionForLocationType(LocationType locationType, out Transform dropPoint)
    {
        dropPoint = null;

        if (Locations is null) return false;

        if (!IsLocationAvailable(locationType, out LocationSettings locationSettings)) return false;

        if (locationSettings == null) return false;

        // This overload returns only the default transform, not a free drop point; the overload
        // that takes an item asks the location for an available point instead.
        if (locationSettings.HasDropPoints is false) return false;

        dropPoint = locationSettings.DefaultDropPointTransform;

        return dropPoint != null;
    }

    public bool TryGetDropPointPositionForLocationType(LocationType locationType, GameObject item, out Vector3? dropPoint)
    {
        dropPoint = null;

        if (Locations is null) return false;

        if (!IsLocationAvailable(locationType, out LocationSettings locationSettings)) return false;

        if (locationSettings == null) return false;

        if (locationSettings.TryGetAvailableDropPoint(item, out dropPoint) is false)
            return false;

        return dropPoint.HasValue;
    }

    /// <summary>
    /// Filters only on IsAvailableForAI; unlock state is not checked here.
    /// </summary>
    public List<LocationSettings> GetAllLocationsWithDropPoints() =>
        Locations.Where(location => location.IsAvailableForAI).ToList();

    /// <summary>
    /// Among locations of equal priority, the earlier one in the list wins, because
    /// OrderByDescending keeps input order for ties.
    /// </summary>
    public bool TryGetLocationOfObject(Vector3 position, out LocationSettings locationSettings)
    {
        if (Locations is null)
        {
            locationSettings = null;

            return false;
        }

        // When several locations contain the position, the one of highest priority wins.
        locationSettings = Locations.Where(location => location.IsObjectInsideLocation(position))
            .OrderByDescending(location => location.LocationPriority).FirstOrDefault();

        return locationSettings != null;
    }

    public bool TryGetLocationOfObject(Vector3 position, out LocationType locationType)
    {
        locationType = LocationType.None;

        if (TryGetLocationOfObject(position, out LocationSettings locationSettings))
        {
            locationType = locationSettings.LocationInfo.LocationType;
            return true;
        }
        
        return locationType != LocationType.None;
    }
}
