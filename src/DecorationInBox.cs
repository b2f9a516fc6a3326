/*
 * Decoration spawned by a DecorationBox that mirrors its active state into the warehouse
 * inventory. Enabling adds its item data and disabling removes it, with the inventory refreshed
 * each time. Destruction drops it from the owning box's list.
 */
using UnityEngine;

public class DecorationInBox : MonoBehaviour,  IServiceLocatorComponent
{
    [ServiceLocatorComponent(isLocal : true)] private WarehouseManager _warehouseManager;
    private DecorationBox _decorationBox;

    public ServiceLocator MyServiceLocator { get; set; }
    
    public void Initialize(DecorationBox decorationBox)
    {
        _decorationBox = decorationBox;
    }

    private void OnEnable()
    {
        if (MyServiceLocator.TryGetComponent(out ItemDataContainer dataContainer))
        {
            _warehouseManager.AddItemToInventory(dataContainer, refreshInventory: true);
        }
    }

    private void OnDisable()
    {
        if (MyServiceLocator.TryGetComponent(out ItemDataContainer dataContainer))
        {
            _warehouseManager.RemoveItemFromInventory(dataContainer, refreshInventory: true);
        }
    }

    private void OnDestroy()
    {
        // _decorationBox is set only by Initialize, which DecorationBox calls right after
        // spawning.
        _decorationBox.RemoveDecorationFromBox(this);
    }
}
