/*
 * Makes the AI pick up the interacted item at once, without queuing a command, but only when its
 * hand is empty.
 */
using UnityEngine;

public class AIPickUpItemAction : BaseAction
{
    [ServiceLocatorComponent] private AIController _aIController;
    
    public override bool Available(ServiceLocator playerServiceLocator, ServiceLocator interactionItem, ServiceLocator caller)
    {
        return true;
    }

    public override void Perform(ServiceLocator playerServiceLocator, ServiceLocator itemInInteractionServiceLocator,
        ServiceLocator itemInHand)
    {
        if (_aIController == null)
        {
            return;
        }
        
        if (!_aIController.IsHandEmpty)
        {
            return;
        }
        _aIController.Actions.PickUpItem(itemInInteractionServiceLocator);
        
        // The picked item's rigidbody is passed to PickupAction's shared helper before the base
        // behaviour runs.
        PickupAction.HandleRigidbody(itemInInteractionServiceLocator.gameObject);
        
        base.Perform(playerServiceLocator, itemInInteractionServiceLocator, itemInHand);
    }
}
