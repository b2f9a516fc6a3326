/*
 * Sends the first RichAI found in the scene to the point of the first hit in the player's sorted
 * detection results.
 */
using Pathfinding;
using TMPro;
using UnityEngine;

public class SetDestinationAction : BaseAction
{
    public override bool Available(ServiceLocator playerServiceLocator, ServiceLocator interactionItem, ServiceLocator caller)
    {
        return true;
    }

    public override void Perform(ServiceLocator playerServiceLocator, ServiceLocator interactionItem, ServiceLocator caller)
    {
        if (!playerServiceLocator.TryGetServiceLocatorComponent<InteractableDetector>(out InteractableDetector detector, false, true)) return;
        var rayHits = detector.GetDetectedItemsSorted();
        // With no detector or no hits, the destination stays unchanged.
        if (rayHits == null || rayHits.Length == 0) return;

        GameObject.FindObjectOfType<RichAI>().destination = rayHits[0].point;
    }
}
