/*
 * A trigger volume that reports items entering and leaving to a WarehouseManager. An item is added
 * on entry only if its ItemData is visible on the warehouse list, it has ItemDetectionInfo, and it
 * is not being held. On exit, any visible item is removed, whether held or not.
 */
using UnityEngine;

public class WarehouseCollider : MonoBehaviour
{
    [SerializeField]
    private WarehouseManager _warehouseManager;

    private void OnTriggerEnter(Collider other)
    {
        if (!other.TryGetComponent<ItemDataContainer>(out var item))
        {
            return;
        }

        if (item.ItemData == null)
        {
            return;
        }

        if (!item.ItemData.VisibleOnWarehouseList)
        {
            return;
        }

        if (!item.MyServiceLocator.TryGetServiceLocatorComponent<ItemDetectionInfo>(out var detectionInfo))
        {
            return;
        }
        
        // An item that enters while held is ignored, and releasing it inside the volume does not
        // count it, because no new trigger entry occurs.
        if (detectionInfo._isHolding)
        {
            return;
        }

        _warehouseManager.AddItemToInventory(item);
    }

    private void OnTriggerExit(Collider other)
    {
        if (!other.TryGetComponent<ItemDataContainer>(out var item))
        {
            return;
        }

        if (item.ItemData == null)
        {
            return;
        }
        
        if (!item.ItemData.VisibleOnWarehouseList)
        {
            return;
        }
        
        _warehouseManager.RemoveItemFromInventory(item);
    }
}
