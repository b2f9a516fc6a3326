/*
 * AI version of the pick-up controller. It runs the base update only while the AI hand is empty,
 * and a pick-up succeeds by adding the item to the AI inventory.
 */
using UnityEngine;

public class PickingUpItemControllerForAI : PickingUpItemController
{
    [ServiceLocatorComponent] [SerializeField] private AIHand _aiHand;

    private AIInventory _aiInventory;

    private void Awake()
    {
        // The inventory is optional; if it is not found, AddItemToSlot returns false and nothing
        // can be picked up.
        MyServiceLocator.TryGetServiceLocatorComponent<AIInventory>(out _aiInventory);
    }
    
    protected override void Update()
    {
        // Pick-up checks run only while the hand holds nothing.
        if (!_aiHand.IsHandEmpty)
        {
            return;
        }
        
        OnUpdate(_aiHand);
    }

    protected virtual bool AddItemToSlot(ServiceLocator itemServiceLocator)
    {
        if (_aiInventory == null)
        {
            return false;
        }
        
        itemServiceLocator.TryGetServiceLocatorComponent<ItemDataContainer>(out var itemDataContainer);

        return _aiInventory.TryAddItemToContainer(itemServiceLocator);
    }

    protected override bool TryPickUpItem(ServiceLocator serviceLocator)
    {
        return AddItemToSlot(serviceLocator);
    }

    /// <summary>
    /// This step is overridden with no body; the inventory add in TryPickUpItem carries out the
    /// pick-up.
    /// </summary>
    protected override void PickUpItem(ServiceLocator serviceLocator)
    {
    }

    /// <summary>
    /// Stores the item and resets the inherited smoothing state so smoothing starts from zero.
    /// </summary>
    public override void StartPickingUpSmoothed(ServiceLocator item)
    {
        _itemServiceLocator = item;
        _smoothingTimer = 0;
        _isSmoothing = true;
    }
}
