/*
 * Resolves the drop-point Transform for the configured LocationType through the scene's
 * LocationsManager, and returns null whenever a link in that chain is missing.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Location", menuName = "ScriptableObjects/Quests/Target Finders/Location")]
public class QuestTargetFinderLocation : AQuestTargetFinder
{
    [SerializeField] private LocationType _locationInfo = default;

    public override Transform FindObject(ServiceLocator sceneServiceLocator)
    {
        if (sceneServiceLocator == null)
        {
            return null;
        }

        if (!sceneServiceLocator.TryGetServiceLocatorComponent<LocationsManager>(out LocationsManager locationsManager, false, true))
        {
            return null;
        }

        if (!locationsManager.TryGetDropPointPositionForLocationType(_locationInfo, out Transform spawnPoint))
        {
            return null;
        }

        // A lookup that reports success but yields a null Transform is logged as an error before
        // null is returned.
        if (spawnPoint == null)
        {
	        Debug.LogError($"Location :<color=#FF0000> {_locationInfo} </color> not found ");
            return null;
        }

        return spawnPoint;
    }
}
