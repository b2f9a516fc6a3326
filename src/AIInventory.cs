/*
 * An item container for the AI that reports changes through OnInventoryChanged. It passes the
 * added item after a successful add, and null whenever a slot raises OnItemRemoved. Slot handlers
 * are attached in InitializeContainer, which CustomStart runs, and detached in OnDestroy. AIHand
 * listens to this event.
 */
#region

using System;
using UnityEngine;

#endregion

public class AIInventory : AItemContainer
{
    [ServiceLocatorComponent(true, false)]
    private AIHand _aiHand = default;

    public Action<ServiceLocator> OnInventoryChanged;

    public override void CustomStart()
    {
        base.CustomStart();
        InitializeContainer();
    }

    protected override void InitializeContainer()
    {
        base.InitializeContainer();
        foreach (var slot in _slotsList)
        {
            slot.OnItemRemoved += RefreshInventory;
        }
    }

    public override bool TryAddItemToContainer(ServiceLocator itemToAdd)
    {
        if (!AddItemToFirstEmptySlot(itemToAdd))
            return false;

        OnInventoryChanged?.Invoke(itemToAdd);
        return true;
    }

    public override void RemoveFromSlot(ServiceLocator itemToRemove)
    {
        // Get item to inventory index
        var inventoryIndex = GetSlotIndex(itemToRemove);
        // An item found in no slot's StuckItems leaves the inventory unchanged.
        if (inventoryIndex == -1)
            return;

        base.RemoveFromSlot(itemToRemove, inventoryIndex);
    }

    private int GetSlotIndex(ServiceLocator item)
    {
        // The first slot holding the item wins, so if several slots hold it, the lowest index is
        // the one removed from.
        for (var i = 0; i < _slotsList.Count; i++)
        {
            if (_slotsList[i].StuckItems.Contains(item))
            {
                return i;
            }
        }

        return -1;
    }

    private void RefreshInventory()
    {
        OnInventoryChanged?.Invoke(null);
    }

    private void OnDestroy()
    {
        foreach (var slot in _slotsList)
        {
            slot.OnItemRemoved -= RefreshInventory;
        }
    }
}
