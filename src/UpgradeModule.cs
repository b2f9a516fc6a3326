/*
 * Implements an interactable upgrade module that checks unlock requirements against the
 * progression manager. A one-time module, when used, performs its drop action, removes its item
 * from the warehouse inventory and destroys itself. CanBeInteractedWith collects failure reasons
 * into a set and succeeds only when the set stays empty. TryUseModule is the virtual step that
 * subclasses extend before calling the base. Each change handler turns off the other requirement
 * mode when its own mode is switched on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class UpgradeModule : MonoBehaviour, IServiceLocatorComponent, IInteractable
{
    [ServiceLocatorComponent] protected WarehouseManager _warehouseManager;
    [ServiceLocatorComponent] protected ReputationManager _reputationManager;
    [ServiceLocatorComponent] protected PlayerManager _playerManager;
    [ServiceLocatorComponent] protected ProgressionManager _progressionManager;

    [SerializeField] protected bool _checkReputationLevel;
    [SerializeField] protected bool _isOneTimeUse = true;

    [SerializeField] protected bool _requireOtherModulesUnlocked;
    [SerializeField] protected bool _requireAllModulesUnlocked = true;
    [SerializeField] protected bool _requireAnyModuleUnlocked;
    
    [SerializeField] protected EnumEnumList<UnlockType, FailureReason> _requiredUnlockedModules;

    [SerializeField] protected DropAction _dropAction;

    public ServiceLocator MyServiceLocator { get; set; }

    public bool CheckReputationLevel => _checkReputationLevel;

    public bool IsOneTimeUse => _isOneTimeUse;

    [field:SerializeField] public List<FailureReason> IgnoreReasons { get; set; }

    private void OnRequireAllModulesUnlockedChanged()
    {
        if (_requireAllModulesUnlocked)
        {
            _requireAnyModuleUnlocked = false;
        }
    }

    private void OnRequireAnyModuleUnlockedChanged()
    {
        if (_requireAnyModuleUnlocked)
        {
            _requireAllModulesUnlocked = false;
        }
    }

    protected virtual void Awake()
    {
        if (_dropAction == null)
        {
            _dropAction = GetComponentInChildren<DropAction>();
        }
    }

    public virtual bool TryUseModule(ServiceLocator playerServiceLocator, ServiceLocator itemInInteractionServiceLocator)
    {
        // Reusable modules, and any without a drop action, are never consumed here and return
        // false.
        if (!_isOneTimeUse || _dropAction == null)
        {
            return false;
        }

        _dropAction.Perform(playerServiceLocator, itemInInteractionServiceLocator, MyServiceLocator);
        Destroy();
        return true;
        
    }

    /// <summary>
    /// Removes the item's data container from the warehouse inventory when both are present, then
    /// asks Unity to destroy the object, which happens later in the frame.
    /// </summary>
    private void Destroy()
    {
        if (MyServiceLocator.TryGetServiceLocatorComponent<ItemDataContainer>(out var itemDataContainer) && _warehouseManager != null)
        {
            _warehouseManager.RemoveItemFromInventory(itemDataContainer);
        }
        Destroy(gameObject);
    }

    public virtual bool CanBeInteractedWith(out HashSet<FailureReason> failureReasons, ServiceLocator caller = null,
        ServiceLocator itemInHand = null, ServiceLocator itemInInteraction = null)
    {
        failureReasons = new HashSet<FailureReason>();
        
        if (_requireOtherModulesUnlocked && _requiredUnlockedModules is { Count: > 0 } && _progressionManager != null)
        {
            // unlockedModules collects the required keys for which IsUnlocked is false.
            var unlockedModules = _requiredUnlockedModules.GetKeys().Where(unlockType => 
                !_progressionManager.IsUnlocked(unlockType)).ToList();

            // In all mode, each such key adds its mapped reason; with three required keys and two
            // missing, two reasons are added.
            if (_requireAllModulesUnlocked)
            {
                if (unlockedModules.Any())
                {
                    foreach (var unlockType in unlockedModules)
                    {
                        if (_requiredUnlockedModules.TryGetValue(unlockType, out var reason))
                        {
                            failureReasons.Add(reason);
                        }
                    }
                }
            }
            
            // Any mode fails only when every required key is missing, and then it adds every
            // mapped reason at once.
            if (_requireAnyModuleUnlocked && unlockedModules.Count == _requiredUnlockedModules.Count)
            {
                failureReasons.UnionWith(_requiredUnlockedModules.GetValues());            
            }
        }
        
        // An AI caller holding a real item, not EmptyHand, that is in the player's inventory is
        // refused with InInventory.
        if (caller != null && caller.TryGetServiceLocatorComponent<IAI>(out var ai) &&
            Utilities.IsItemInInventory(_playerManager, itemInHand) && itemInHand != null &&
            itemInHand.TryGetServiceLocatorComponent<ItemDataContainer>(out var itemInHandDataContainer) &&
            itemInHandDataContainer.ItemData != null && itemInHandDataContainer.ItemData is not EmptyHand)
        {
            failureReasons.Add(FailureReason.InInventory);
        }

        return failureReasons.Count == 0;
    }
}
