/*
 * Reports whether every linked GameObject that has an IInteractable component can currently be
 * interacted with, gathering the failure reasons of all that refuse into one set.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConnectedInteractables : MonoBehaviour, IInteractable, IServiceLocatorComponent
{
    [SerializeField] private List<GameObject> _connectedInteractables;

    public ServiceLocator MyServiceLocator { get; set; }

    [field: SerializeField] public List<FailureReason> IgnoreReasons { get; set; }

    public bool CanBeInteractedWith(
        out HashSet<FailureReason> failureReasons,
        ServiceLocator caller = null,
        ServiceLocator itemInHand = null,
        ServiceLocator itemInInteraction = null)
    {
        failureReasons = new HashSet<FailureReason>();
        foreach (GameObject iterationGameObject in _connectedInteractables)
        {
            // Linked objects without an IInteractable component are skipped and add no reasons.
            if (iterationGameObject.TryGetComponent(out IInteractable interactable))
            {
                if (!interactable.CanBeInteractedWith(out HashSet<FailureReason> checkedFailureReasons)) failureReasons.UnionWith(checkedFailureReasons);
            }
        }

        // An empty list, or one where every object passes, yields an empty set and true.
        return failureReasons.Count == 0;
    }
}
