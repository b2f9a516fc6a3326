using UnityEngine;

/// <summary>
/// Lets go of the held item where it is: it leaves its slot and the hand, and falls again unless
/// ChangeRigidbodyProperties is off.
/// </summary>
public class DropAction : BaseAction
{
    /// <summary>
    /// When false, the dropped item keeps its rigidbody settings; the robot turns it off for
    /// single drops.
    /// </summary>
    public bool ChangeRigidbodyProperties { get; set; } = true;

    /// <summary>
    /// Whatever is looked at, a held item can always be dropped.
    /// </summary>
    public override bool Available(ServiceLocator playerServiceLocator, ServiceLocator itemInHand, ServiceLocator detectedItem)
    {
        return itemInHand != null;
    }

    public override void Perform(ServiceLocator playerServiceLocator, ServiceLocator itemInInteractionServiceLocator, ServiceLocator itemInHand)
    {
        if (itemInHand == null)
            return;

        if (playerServiceLocator != null && playerServiceLocator.TryGetServiceLocatorComponent(out AItemContainer container, false, true))
            container.RemoveFromSlot(itemInHand);

        itemInHand.transform.parent = null;
        // Out of the hand's layer, so the dropped item can be looked at again.
        foreach (Collider collider in itemInHand.GetComponentsInChildren<Collider>(true))
            collider.gameObject.layer = 0;

        if (itemInHand.TryGetServiceLocatorComponent(out ItemInfo itemInfo, false, true))
            itemInfo.ItemPickedUp = false;

        if (ChangeRigidbodyProperties && itemInHand.TryGetComponent(out Rigidbody rigidbody))
        {
            rigidbody.isKinematic = false;
            rigidbody.useGravity = true;
        }

        base.Perform(playerServiceLocator, itemInInteractionServiceLocator, itemInHand);
    }
}
