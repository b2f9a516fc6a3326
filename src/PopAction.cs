/*
 * Interaction action whose availability check returns true for any combination of player,
 * interacted item and caller.
 */
using UnityEngine;

public class PopAction : BaseAction
{
    public override bool Available(ServiceLocator playerServiceLocator, ServiceLocator interactionItem, ServiceLocator caller)
    {
        return true;
    }

    public override void Perform(ServiceLocator playerServiceLocator, ServiceLocator itemInInteractionServiceLocator, ServiceLocator itemInHand)
    {
    }
}
