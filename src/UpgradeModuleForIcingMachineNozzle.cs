/*
 * Makes a nozzle module that swaps with the nozzle already on an icing machine. The machine's
 * current nozzle type is read first, then the base unlocks this module's type, and the module then
 * takes over the old type with matching visuals and item data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class UpgradeModuleForIcingMachineNozzle : UpgradeModuleForMachine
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
        if (!itemInInteractionServiceLocator.TryGetServiceLocatorComponent<IcingMachine>(out var machine, true, false))
        {
            return false;
        }

        var unlockType = global::UnlockType.Default;
        
        // A reusable module becomes one-time when the machine has no unlocked nozzle, so the first
        // fit consumes it.
        if (_isOneTimeUse == false)
        {
            _isOneTimeUse = !machine.IsAnyNozzleUnlocked;
        }

        if (machine.TryGetUnlockedNozzle(out UnlockableIcingNozzle nozzle))
        {
            unlockType = nozzle.UnlockType;
        }

        // The base result is ignored; the swap below still runs.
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
    /// Returns false when the type is unchanged. Otherwise the new type leaves the block list and
    /// the old one joins it, so a module holding A with blocks [B, C] that takes B ends with blocks
    /// [C, A].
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

        // The quick-access bar is looked up on the local player once and cached, then its current
        // slot is refreshed.
        if (_itemsBar == null && !_playerManager.LocalPlayer.TryGetServiceLocatorComponent(out _itemsBar, false, true))
        {
            return;
        }

        _itemsBar.RefreshCurrentSlot(MyServiceLocator);        
    }

    protected void SetVisuals()
    {
        if (_unlockTypeToVisuals is not { Count: > 0 } || 
            !_unlockTypeToVisuals.TryGetValue(_unlockType, out GameObject nozzle))
        {
            return;
        }

        _unlockTypeToVisuals.List.ForEach(enumObjectPair => enumObjectPair.Value.SetActive(false));
        nozzle.SetActive(true);
    }
}
