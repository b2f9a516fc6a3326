/*
 * Hides the hologram through the player's hologram controller. The action always reports itself as
 * available.
 */
using UnityEngine;

public class StopDisplayingHologramAction : BaseAction
{
    public override bool Available(ServiceLocator characterServiceLocator, ServiceLocator itemInHand, ServiceLocator detectedItem)
    {
        return true;
    }

    public override void Perform(ServiceLocator playerServiceLocator, ServiceLocator itemInInteractionServiceLocator, ServiceLocator itemInHand)
    {
        // A player without a hologram controller has no hologram to hide, so nothing happens.
        if (!playerServiceLocator.TryGetServiceLocatorComponent(out HologramController hologramController, false, true))
        {
            return;
        }

        hologramController.StopDisplayingHologram();
    }
}
