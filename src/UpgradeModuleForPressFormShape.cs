/*
 * Lets a press form-shape module trade places with the shape already on a press. It reads the
 * press's unlocked form, has the base unlock its own type, then adopts the previous form's type,
 * visuals and item data. The object requires an ItemDataContainer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
[RequireComponent(typeof(ItemDataContainer))]
public class UpgradeModuleForPressFormShape : UpgradeModuleForMachine
{
    [SerializeField] private EnumObjectList<UnlockType, ItemData> _unlockTypeToItemData;
    [SerializeField] private EnumObjectList<UnlockType, GameObject> _unlockTypeToVisuals;

    private ItemDataContainer _itemDataContainer;
    private PlayerQuickAccessItemsBar _itemsBar;
    
    protected override void Awake()
    {
        base.Awake();

        TryGetComponent(out _itemDataContainer);
        
        SetVisuals();
    }
    
    public override bool TryUseModule(ServiceLocator playerServiceLocator, ServiceLocator itemInInteractionServiceLocator)
    {
        if (!itemInInteractionServiceLocator.TryGetServiceLocatorComponent<Press>(out var machine, true, false))
        {
            return false;
        }

        var unlockType = global::UnlockType.Default;
        
        // A reusable module turns one-time if the press has no shape unlocked yet; with none
        // unlocked, the adopted type stays Default.
        if (_isOneTimeUse == false)
        {
            _isOneTimeUse = !machine.IsAnyShapeUnlocked;
        }

        if (machine.TryGetUnlockedForm(out UnlockableFormShape formShape))
        {
            unlockType = formShape.UnlockType;
        }

        // Whether or not the base consumed the module, the swap continues.
        base.TryUseModule(playerServiceLocator, itemInInteractionServiceLocator);

        if (!TrySetUnlockType(unlockType))
        {
            return false;
        }

        SetVisuals();
        SetItemData();
        
        return true;
    }

    /// <summary>
    /// Leaves everything as it is and returns false for the same type. Otherwise it swaps entries
    /// between the block list and the current type, so a module of A blocking [B] that takes B ends
    /// up blocking [A].
    /// </summary>
    protected bool TrySetUnlockType(UnlockType newUnlockType)
    {
        if (_unlockType == newUnlockType)
        {
            return false;
        }

        BlockTypes.Remove(newUnlockType);
        
        BlockTypes.Add(_unlockType);
        
        _unlockType = newUnlockType;

        return true;
    }
    
    protected void SetItemData()
    {
        if (_itemDataContainer == null)
        {
            return;
        }

        if (_unlockTypeToItemData is not { Count: > 0 } || !_unlockTypeToItemData.TryGetValue(_unlockType, out ItemData itemData))
        {
            return;
        }
        
        _itemDataContainer.ItemData = itemData;

        if (_itemsBar == null && !_playerManager.LocalPlayer.TryGetServiceLocatorComponent(out _itemsBar, false, true))
        {
            return;
        }

        _itemsBar.RefreshCurrentSlot(MyServiceLocator);        
    }

    /// <summary>
    /// Hides every mapped shape object and shows the current one, or changes nothing when there is
    /// no mapping for it.
    /// </summary>
    protected void SetVisuals()
    {
        if (_unlockTypeToVisuals is not { Count: > 0 } || 
            !_unlockTypeToVisuals.TryGetValue(_unlockType, out GameObject shapeFormObject))
        {
            return;
        }

        _unlockTypeToVisuals.List.ForEach(enumObjectPair => enumObjectPair.Value.SetActive(false));
        shapeFormObject.SetActive(true);
    }
}
