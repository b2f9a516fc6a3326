using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// One place of an item container; it holds the items stacked in it.
/// </summary>
public class ItemSlot
{
    public List<ServiceLocator> StuckItems { get; } = new List<ServiceLocator>();

    public event Action OnItemRemoved;

    /// <summary>
    /// Destroyed items no longer count.
    /// </summary>
    public bool IsEmpty => !StuckItems.Any(item => item != null);

    public void AddItem(ServiceLocator item)
    {
        StuckItems.Add(item);
    }

    /// <summary>
    /// Raises OnItemRemoved only when the item was in this slot.
    /// </summary>
    public bool RemoveItem(ServiceLocator item)
    {
        if (!StuckItems.Remove(item))
            return false;

        OnItemRemoved?.Invoke();
        return true;
    }
}
