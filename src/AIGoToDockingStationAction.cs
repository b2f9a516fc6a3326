/*
 * Sends the AI to its docking station, offered only when the base checks pass, the AI controller
 * is resolved and the AI is not already in maintenance mode.
 */
using UnityEngine;

public class AIGoToDockingStationAction : BaseAction
{
    [ServiceLocatorComponent] private AIController _aiController;

    public override bool Available(ServiceLocator playerServiceLocator, ServiceLocator interactionItem,
        ServiceLocator caller)
    {
        if (base.Available(playerServiceLocator, interactionItem, caller) == false)
        {
            return false;
        }

        if (_aiController == null)
        {
            return false;
        }

        if (_aiController.IsInMaintenanceMode)
        {
            return false;
        }

        return true;
    }

    public override void Perform(ServiceLocator playerServiceLocator, ServiceLocator itemInInteractionServiceLocator,
        ServiceLocator itemInHand)
    {
        if (_aiController == null)
        {
            return;
        }
        
        // Perform does not recheck maintenance mode, so it relies on Available having been called
        // first.
        _aiController.SendToDockingStation();
    }
}
