/*
 * Unlocks one upgrade type on the progression manager after locking the listed block types first,
 * then lets the base module consume itself; interaction checks are the base ones, unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class UpgradeModuleForMachine : UpgradeModule
{
    public UnlockType UnlockType => _unlockType;
    public List<UnlockType> BlockTypes => _blockTypes;
    
    [SerializeField] protected UnlockType _unlockType;
    [SerializeField] protected List<UnlockType> _blockTypes = new ();

    public override bool CanBeInteractedWith(out HashSet<FailureReason> failureReasons, ServiceLocator caller = null,
        ServiceLocator itemInHand = null, ServiceLocator itemInInteraction = null)
    {
        base.CanBeInteractedWith(out failureReasons, caller, itemInHand, itemInInteraction);
        
        return failureReasons.Count == 0;
    }

    public override bool TryUseModule(ServiceLocator playerServiceLocator, ServiceLocator itemInInteractionServiceLocator)
    {
        if (_progressionManager == null)
        {
            return false;
        }
        
        // Locking runs before UnlockUpgrade, so for a type listed in both, the unlock call comes
        // last. The base is called after these changes, and its result is returned.
        if (_blockTypes is { Count: > 0 })
        {
            _progressionManager.LockUpgrades(_blockTypes.ToHashSet());
        }
        
        _progressionManager.UnlockUpgrade(_unlockType, true, false);
        return base.TryUseModule(playerServiceLocator, itemInInteractionServiceLocator);
    }
}
