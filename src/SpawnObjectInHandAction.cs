/*
 * Spawns the configured item at this object's position with no rotation, then passes the new item
 * to the assigned pickup action so that it ends up with the player.
 */
using UnityEngine;

public class SpawnObjectInHandAction : BaseAction
{
    [ServiceLocatorComponent]
    private ItemsManager itemsManager;

    [SerializeField]
    private ItemData _item;
    [SerializeField]
    private PickupAction _pickup;

    public override bool Available(ServiceLocator playerServiceLocator, ServiceLocator interactionItem, ServiceLocator caller)
    {
        return true;
    }

    public override void Perform(ServiceLocator playerServiceLocator, ServiceLocator interactionItem, ServiceLocator itemInHand)
    {
        TryPickup(playerServiceLocator);
    }

    private void TryPickup(ServiceLocator playerServiceLocator)
    {
        // With no player there is nobody to hold the item, so nothing is spawned.
        if(playerServiceLocator == null)
        {
            return;
        }

        var spawnedServiceLocator = itemsManager.SpawnItem(_item, transform.position, Quaternion.identity, null);
        _pickup.Perform(playerServiceLocator, spawnedServiceLocator, null);
    }
}
