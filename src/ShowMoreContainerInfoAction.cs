/*
 * Shows the extended info pop-up of an ingredient container, or forwards a value to a machine
 * element. The plain Perform looks at the interacted item first and the item in hand second. The
 * overload with a value forwards to the interacted item's MachineElementController.
 */
using UnityEngine;

public class ShowMoreContainerInfoAction : BaseAction
{
    public override bool Available(ServiceLocator playerServiceLocator, ServiceLocator interactionItem, ServiceLocator caller)
    {
        return true;
    }

    public override void Perform(ServiceLocator playerServiceLocator, ServiceLocator itemInInteractionServiceLocator, ServiceLocator itemInHand)
    {
        base.Perform(playerServiceLocator, itemInInteractionServiceLocator, itemInHand);

        IngredientContainer ingredientContainer = null;

        // The interacted item takes priority; the hand is checked only when it has no container.
        if (itemInInteractionServiceLocator != null)
            itemInInteractionServiceLocator.TryGetServiceLocatorComponent(out ingredientContainer, true, true);
        if (ingredientContainer == null && itemInHand != null)
            itemInHand.TryGetServiceLocatorComponent(out ingredientContainer, true, true);

        if (ingredientContainer == null) return;

        ingredientContainer.ShowMoreInfoPopUp();
    }
    /// <summary>
    /// Unlike the plain overload, this one does not run the base Perform and ignores the item in
    /// hand.
    /// </summary>
    public override void Perform(ServiceLocator playerServiceLocator, ServiceLocator itemInInteractionServiceLocator, ServiceLocator itemInHand, object valueToPass)
    {
        if (itemInInteractionServiceLocator == null) return;

        if (itemInInteractionServiceLocator.TryGetServiceLocatorComponent(out MachineElementController machineElementController, true, true))
        {
            // The dynamic cast makes the Perform overload be chosen at run time from the value's
            // actual type.
            machineElementController.Perform(playerServiceLocator, itemInInteractionServiceLocator, itemInHand, (dynamic)valueToPass);
        }
    }
}
