/*
 * Turns an upgrade module into one that unlocks AI functions on an AI in maintenance mode. It
 * replaces the base requirement checks with a maintenance check and an already-unlocked check.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class UpgradeModuleForAI : UpgradeModule
{
    [ServiceLocatorComponent] private AIController _aiController;
    [ServiceLocatorComponent] private AIUpgradeManager _upgradeManager;
    
    [SerializeField] private AIFunctionType[] _functionTypes;
    
    public AIFunctionType[] FunctionTypes => _functionTypes;

    public override bool CanBeInteractedWith(out HashSet<FailureReason> failureReasons, ServiceLocator caller = null,
        ServiceLocator itemInHand = null, ServiceLocator itemInInteraction = null)
    {
        failureReasons = new HashSet<FailureReason>();
        
        // The maintenance refusal applies only when the interaction target is an AI and the
        // controller is in neither maintenance mode.
        if (_aiController != null && itemInInteraction != null &&
            itemInInteraction.TryGetServiceLocatorComponent<IAI>(out var aI) &&
            !_aiController.IsInMaintenanceMode && !_aiController.IsInTemporaryMaintenanceMode)
        {
            failureReasons.Add(FailureReason.NotInMaintenanceMode);
        }
        
        if (_upgradeManager != null && _upgradeManager.AreFunctionsUnlocked(false, _functionTypes))
        {
            failureReasons.Add(FailureReason.AlreadyUnlocked);
        }

        return failureReasons.Count == 0;
    }

    public override bool TryUseModule(ServiceLocator playerServiceLocator, ServiceLocator itemInInteractionServiceLocator)
    {
        if (_upgradeManager == null)
        {
            return false;
        }
        
        if (_aiController != null && _aiController.IsInMaintenanceMode == false && !_aiController.IsInTemporaryMaintenanceMode)
        {
            return false;
        }
        
        // Functions unlock before the base consumes the module, so they stay unlocked even when
        // the base returns false for a reusable module or a missing drop action.
        _upgradeManager.UnlockFunctions(_functionTypes);
        return base.TryUseModule(playerServiceLocator, itemInInteractionServiceLocator);
    }
}
