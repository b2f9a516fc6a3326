/*
 * Groups item containers that share one ItemData into a stack. After each add or remove, Amount is
 * set to the list count. Name and Icon are read through ItemData, and TryGetItem returns the most
 * recently added container without removing it.
 */
using System.Collections.Generic;
using System.Linq;

public class WarehouseStock
{
    public ItemData ItemData { get; }
    public int Amount { get; private set; }
    public string Name => this.ItemData.GetItemName();
    public List<ItemDataContainer> StockedItems => _stockedItems;
    public UIMipmap Icon => this.ItemData.Icon;
    private readonly List<ItemDataContainer> _stockedItems = new List<ItemDataContainer>();

    public WarehouseStock(ItemDataContainer item)
    {
        // A null item leaves ItemData unset and the list empty.
        if (item == null)
        {
            return;
        }

        // ItemData is taken from the first item only; later AddItem calls do not check that the
        // items match.
        this.ItemData = item.ItemData;
        _stockedItems.Clear();
        this.AddItem(item);
    }

    public WarehouseStock()
    {
        this.ItemData = null;
        _stockedItems.Clear();
    }

    public void AddItem(ItemDataContainer item)
    {
        if(item == null)
        {
            return;
        }
        
        _stockedItems.Add(item);
        this.RefreshAmount();
    }

    public void RemoveItem(ItemDataContainer item)
    {
        if(item == null)
        {
            return;
        }
        
        // Removing an item that is not in the list leaves the list unchanged, and Amount is still
        // recomputed.
        _stockedItems.Remove(item);
        this.RefreshAmount();
    }

    public bool TryGetItem(out ItemDataContainer item)
    {
        // Returns false when the list is empty.
        item = _stockedItems.LastOrDefault();
        return item != null;
    }

    private void RefreshAmount()
    {
        this.Amount = _stockedItems.Count;
    }
}
