/*
 * Reports a container state rather than doing anything. It is available with an "empty" tooltip
 * when the interaction item's IngredientContainer is empty, or otherwise with a "full" tooltip
 * when the caller's container is full; Perform has no effect.
 */
using UnityEngine;

public class EmptyOrFullAction : BaseAction
{
    [SerializeField] private ActionTooltip _empty;
    [SerializeField] private ActionTooltip _full;

    public override bool Available(ServiceLocator playerServiceLocator, ServiceLocator interactionItem, ServiceLocator caller)
    {
        // The empty check comes first, so when both conditions hold the empty tooltip is shown.
        if (interactionItem.TryGetServiceLocatorComponent(out IngredientContainer interactionItemIngredientContainer, true, true) && interactionItemIngredientContainer.IsEmpty)
        {
            Tooltip = _empty;
            return true;
        }

        if (caller.TryGetServiceLocatorComponent(out IngredientContainer callerIngredientContainer, true, true) && callerIngredientContainer.IsFull)
        {
            Tooltip = _full;
            return true;
        }

        return false;
    }
    
    public override void Perform(ServiceLocator playerServiceLocator, ServiceLocator itemInInteractionServiceLocator, ServiceLocator itemInHand)
    {
        
    }
}
