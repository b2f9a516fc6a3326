using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Takes an item into the picker's hand. It is offered while the picker has a free slot and the
/// item does not refuse; targets holding the item let go of it through OnItemPickup.
/// </summary>
public class PickupAction : BaseAction
{
    public UnityEvent<PickupAction> OnItemPickup = new UnityEvent<PickupAction>();

    public override bool Available(ServiceLocator playerServiceLocator, ServiceLocator itemInHand, ServiceLocator detectedItem)
    {
        if (playerServiceLocator == null || detectedItem == null)
            return false;

        if (!base.Available(playerServiceLocator, itemInHand, detectedItem))
            return false;

        // A full hand, that is no empty slot, leaves nowhere to put the item.
        if (playerServiceLocator.TryGetServiceLocatorComponent(out AItemContainer container, false, true) && !container.IsAnySlotEmpty())
            return false;

        return true;
    }

    public override void Perform(ServiceLocator playerServiceLocator, ServiceLocator itemInInteractionServiceLocator, ServiceLocator itemInHand)
    {
        if (playerServiceLocator == null || itemInInteractionServiceLocator == null)
            return;

        if (!playerServiceLocator.TryGetServiceLocatorComponent(out PickingUpItemController pickingUpItemController, false, true))
            return;

        pickingUpItemController.StartPickingUpSmoothed(itemInInteractionServiceLocator);

        if (itemInInteractionServiceLocator.TryGetServiceLocatorComponent(out ItemInfo itemInfo, false, true))
            itemInfo.ItemPickedUp = true;

        // Targets detach the item first, so their release of its physics does not undo the hold
        // below.
        OnItemPickup?.Invoke(this);
        HandleRigidbody(itemInInteractionServiceLocator.gameObject);

        base.Perform(playerServiceLocator, itemInInteractionServiceLocator, itemInHand);
    }

    /// <summary>
    /// A held item is moved by the hand, not by physics: kinematic and without gravity.
    /// </summary>
    public static void HandleRigidbody(GameObject item)
    {
        if (item == null || !item.TryGetComponent(out Rigidbody rigidbody))
            return;

        rigidbody.isKinematic = true;
        rigidbody.useGravity = false;
    }
}
