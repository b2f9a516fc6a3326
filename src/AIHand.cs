/*
 * A hand for AI characters that anchors held items to its _camera transform. It refreshes its slot
 * whenever the AI's inventory reports a change. CustomAwake refreshes once with the current item,
 * then subscribes to AIInventory.OnInventoryChanged if that component is found, and OnDestroy
 * removes the handler.
 */
using System;
using UnityEngine;

public class AIHand : Hand
{
    private AIInventory _aiInventory;

    public override void CustomAwake()
    {
        base.CustomAwake();
        OnItemInSlotRefresh(ItemInHand);
        SubscribeToEvents();
    }

    private void SubscribeToEvents()
    {
        if (!MyServiceLocator.TryGetServiceLocatorComponent(out _aiInventory, false, true))
        {
            return;
        }

        _aiInventory.OnInventoryChanged += OnItemInSlotRefresh;
    }

    private void UnsubscribeFromEvents()
    {
        // Covers the case where no AIInventory was found when subscribing.
        if (_aiInventory == default)
            return;
        _aiInventory.OnInventoryChanged -= OnItemInSlotRefresh;
    }

    public override void OnDestroy()
    {
        UnsubscribeFromEvents();
    }

    public override (Vector3 holdingPosition, Quaternion holdingRotation, Transform parentTransform) GetHeldDestination(
        ServiceLocator item)
    {
        return new ValueTuple<Vector3, Quaternion, Transform>(_camera.position, _camera.rotation, _camera);
    }

    public override (Vector3 holdingPosition, Quaternion holdingRotation, Transform parentTransform)
        GetLocalHandDestination(ServiceLocator item)
    {
        // A zero offset and identity rotation put the item exactly on _camera once it is parented
        // there.
        return new ValueTuple<Vector3, Quaternion, Transform>(Vector3.zero, Quaternion.identity, _camera);
    }
}
