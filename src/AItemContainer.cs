using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Base of the containers that keep items in slots, such as chests, the robot's inventory and the
/// player's quick-access bar.
/// </summary>
public abstract class AItemContainer : MonoBehaviour, IServiceLocatorComponent, IStartable
{
    [SerializeField] protected int _amountOfSlots = 1;

    protected List<ItemSlot> _slotsList = new List<ItemSlot>();

    public ServiceLocator MyServiceLocator { get; set; }

    /// <summary>
    /// Subclasses create their slots here, after this base start-up.
    /// </summary>
    public virtual void CustomStart()
    {
    }

    /// <summary>
    /// Replaces the slots with the given number of empty ones.
    /// </summary>
    protected void CreateListOfSlots(int amountOfSlots)
    {
        _slotsList = new List<ItemSlot>();
        for (int i = 0; i < amountOfSlots; i++)
        {
            _slotsList.Add(new ItemSlot());
        }
    }

    protected virtual void InitializeContainer()
    {
        CreateListOfSlots(_amountOfSlots);
    }

    public bool IsAnySlotEmpty()
    {
        return _slotsList.Any(slot => slot.IsEmpty);
    }

    public virtual bool TryAddItemToContainer(ServiceLocator itemToAdd)
    {
        return AddItemToFirstEmptySlot(itemToAdd);
    }

    /// <summary>
    /// False when the item is null, already held here, or no slot is empty.
    /// </summary>
    protected bool AddItemToFirstEmptySlot(ServiceLocator itemToAdd)
    {
        if (itemToAdd == null || Contains(itemToAdd))
            return false;

        ItemSlot emptySlot = _slotsList.FirstOrDefault(slot => slot.IsEmpty);
        if (emptySlot == null)
            return false;

        emptySlot.AddItem(itemToAdd);
        return true;
    }

    /// <summary>
    /// Removes the item from whichever slot holds it; an item held nowhere is ignored.
    /// </summary>
    public virtual void RemoveFromSlot(ServiceLocator itemToRemove)
    {
        int slotIndex = _slotsList.FindIndex(slot => slot.StuckItems.Contains(itemToRemove));
        if (slotIndex == -1)
            return;

        RemoveFromSlot(itemToRemove, slotIndex);
    }

    protected void RemoveFromSlot(ServiceLocator itemToRemove, int slotIndex)
    {
        if (slotIndex < 0 || slotIndex >= _slotsList.Count)
            return;

        _slotsList[slotIndex].RemoveItem(itemToRemove);
    }

    protected bool Contains(ServiceLocator item)
    {
        return _slotsList.Any(slot => slot.StuckItems.Contains(item));
    }
}
