/*
 * Shows a hologram of the held item's model through the player's hologram controller, using the
 * hologram settings assigned to this action. The action always reports itself as available.
 */
using UnityEngine;

public class StartDisplayingHologramAction : BaseAction
{
    [SerializeField]
    private ItemHologramSettings itemHologramSettings;

    public override bool Available(ServiceLocator characterServiceLocator, ServiceLocator itemInHand, ServiceLocator detectedItem)
    {
        return true;
    }

    public override void Perform(ServiceLocator playerServiceLocator, ServiceLocator itemInInteractionServiceLocator, ServiceLocator itemInHand)
    {
        // A missing component ends the action without any effect: the player needs a hologram
        // controller, and the held item needs a visual service that supplies the model.
        if(!playerServiceLocator.TryGetServiceLocatorComponent(out HologramController hologramController, false, true))
        {
            return;
        }

        if (!itemInHand.TryGetServiceLocatorComponent(out VisualItemService itemVisual, false, true))
        {
            return;
        }

        hologramController.StartDisplaying(itemVisual.Model, itemHologramSettings);
    }
}
