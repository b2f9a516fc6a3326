/*
 * Keeps a list of warehouse stock with one WarehouseStock per ItemData, each holding the
 * containers of that data. On Awake it scans a box for colliders whose parent ServiceLocator
 * carries a visible ItemDataContainer, and adds them. After that, callers add and remove
 * containers directly. OnWarehouseRefreshed fires after the scan and, by default, after each add
 * or remove.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class WarehouseManager : MonoBehaviour, IServiceLocatorComponent
{
    public ServiceLocator MyServiceLocator { get; set; }

    [ServiceLocatorComponent(true, false)] private NotificationsSystem _notificationsSystem;
    [ServiceLocatorComponent(true, false)] private AIController _aIController;

    private readonly List<WarehouseStock> _inventory = new();
    
    [SerializeField] private Transform _castPoint;
    [SerializeField] private BoxCollider _warehouseCollider;
    [SerializeField] private ItemDataDatabase _itemDataDatabase;
    
    /// <summary>
    /// The overlap query returns at most 100 colliders per scan and drops any beyond that.
    /// </summary>
    private readonly Collider[] _hitColliders = new Collider[100];
    
    [SerializeField] private bool _debugMode;
    
    public List<WarehouseStock> Inventory => _inventory;

    public Action OnWarehouseRefreshed;

    public void Awake()
    {
        RefreshInventory();
    }

    private void RefreshInventory()
    {
        _inventory.Clear();
        
        // Half the collider's size gives the box half-extents, centred on the cast point with no
        // rotation. The results fill the buffer from index 0.
        Physics.OverlapBoxNonAlloc(_castPoint.position, _warehouseCollider.size / 2, _hitColliders, Quaternion.identity);

        // The loop walks the whole buffer, not just the returned count, so the null check skips
        // unused slots.
        foreach (var c in _hitColliders)
        {
            if (c == null) continue;
            
            ServiceLocator parentLocator = c.GetComponentInParent<ServiceLocator>();
            
            if(parentLocator == null) continue;
                
            ItemDataContainer item;
            
            if(!parentLocator.TryGetServiceLocatorComponent(out item, true, true)) continue;
            
            if(!item.ItemData.VisibleOnWarehouseList) continue;
            // Adds without firing the event, so listeners get one notification at the end of the
            // scan instead of one per item.
            AddItemToInventory(item, false);
        }

        OnWarehouseRefreshed?.Invoke();
    }

    public void AddItemToInventory(ItemDataContainer item, bool refreshInventory = true)
    {
        if (TryGetInventoryItem(item, out WarehouseStock stock))
        {
            // The same container reference is never stored twice, and this early return also skips
            // the notification.
            if(stock.StockedItems.Any(itemDataContainer => itemDataContainer == item)) return;
            
            stock.AddItem(item);
        }
        else
        {
            // A new ItemData starts its own stock. For example, two containers that share one
            // ItemData end up in a single stock holding both.
            _inventory.Add(new WarehouseStock(item));
        }

        if (refreshInventory)
        {
            OnWarehouseRefreshed?.Invoke();
        }
    }

    public void RemoveItemFromInventory(ItemDataContainer itemDataContainer, bool refreshInventory = true)
    {
        if (!TryGetInventoryItem(itemDataContainer, out WarehouseStock stock)) return;

        stock.RemoveItem(itemDataContainer);
        // A stock left empty by the removal is dropped from the list.
        if (stock.Amount <= 0)
        {
            _inventory.Remove(stock);
        }
        
        if (refreshInventory)
        {
            OnWarehouseRefreshed?.Invoke();
        }
    }

    private bool TryGetInventoryItem(ItemDataContainer item, out WarehouseStock stock)
    {
        stock = null;
        
        if (item == null) return false;
        
        if (_inventory is not { Count: > 0 }) return false;

        // Matching uses the container's ItemData, not the container itself.
        WarehouseStock result = _inventory.FirstOrDefault(a => a.ItemData == item.ItemData);

        if (result == null) return false;

        stock = result;

        return stock.ItemData != null;
    }

    public bool TryGetStock(ItemData item, out WarehouseStock stock)
    {
        stock = null;
        
        if (item == null) return false;
        
        if (_inventory is not { Count: > 0 }) return false;

        WarehouseStock result = _inventory.FirstOrDefault(a => a.ItemData == item);

        if (result == null) return false;

        stock = result;

        return stock != null;
    }

    public bool TryGetInventoryItem(string itemDataGUID, out ItemDataContainer item)
    {
        item = null;
        
        if(string.IsNullOrEmpty(itemDataGUID)) return false;

        // If GetEntry gives null, the ItemData overload returns false.
        ItemData data = _itemDataDatabase.GetEntry(itemDataGUID);

        return TryGetInventoryItem(data, out item);
    }

    public bool TryGetInventoryItem(ItemData itemData, out ItemDataContainer item)
    {
        item = null;
        
        if (itemData == null) return false;

        if (_inventory is not { Count: > 0 }) return false;

        WarehouseStock result = _inventory.FirstOrDefault(stock => stock.ItemData == itemData);

        if (result == null) return false;

        // A stock with no amount left, or whose TryGetItem fails, counts as not found.
        if (result.Amount <= 0 || !result.TryGetItem(out item)) return false;
        
        return item != null;
    }
    
    public bool TryGetInventoryItem(ItemType itemType, out ItemDataContainer item)
    {
        item = null;
        
        // Disk items are never handed out by type.
        if (itemType == ItemType.Disk) return false;

        if (_inventory is not { Count: > 0 }) return false;

        // Only the first stock of this type is tried. If it cannot supply an item, the method
        // returns false without checking later stocks of the same type.
        WarehouseStock result = _inventory.FirstOrDefault(stock => stock.ItemData.Type == itemType);

        if (result == null) return false;

        if (result.Amount <= 0 || !result.TryGetItem(out item)) return false;
        
        return item != null;
    }
}
