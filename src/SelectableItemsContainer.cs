using UnityEngine;

/// <summary>
/// Item container with one selected slot, whose item is the one in hand.
/// </summary>
public class SelectableItemsContainer : AItemContainer
{
    public int CurrentSlotIndex { get; protected set; }

    public ItemSlot CurrentSlot => CurrentSlotIndex >= 0 && CurrentSlotIndex < _slotsList.Count ? _slotsList[CurrentSlotIndex] : null;

    public override void CustomStart()
    {
        base.CustomStart();
        InitializeContainer();
    }

    /// <summary>
    /// Indexes outside the slots are clamped to the first or last slot.
    /// </summary>
    public virtual void SelectSlot(int slotIndex)
    {
        CurrentSlotIndex = Mathf.Clamp(slotIndex, 0, Mathf.Max(0, _slotsList.Count - 1));
    }

    /// <summary>
    /// A new item goes into the selected slot when that is empty, so it lands in hand; otherwise
    /// into the first empty slot.
    /// </summary>
    public override bool TryAddItemToContainer(ServiceLocator itemToAdd)
    {
        if (itemToAdd == null || Contains(itemToAdd))
            return false;

        if (CurrentSlot != null && CurrentSlot.IsEmpty)
        {
            CurrentSlot.AddItem(itemToAdd);
            return true;
        }

        return AddItemToFirstEmptySlot(itemToAdd);
    }

    /// <summary>
    /// Takes the item out of the selected slot, or out of whichever slot holds it.
    /// </summary>
    public void RemoveFromCurrentSlot(ServiceLocator itemToRemove)
    {
        if (CurrentSlot != null && CurrentSlot.StuckItems.Contains(itemToRemove))
        {
            RemoveFromSlot(itemToRemove, CurrentSlotIndex);
            return;
        }

        RemoveFromSlot(itemToRemove);
    }
}
