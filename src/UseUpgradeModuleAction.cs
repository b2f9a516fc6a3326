/*
 * Installs an upgrade module, either into a machine or into the AI. Available caches the latest
 * player, item and caller while no hologram is shown. OnStart and OnStop then use that cache to
 * show and hide a hologram preview of what the module unlocks, tracking visibility in one flag.
 * Perform applies the module in hand, queues the AI's acknowledgement or a popup, and refreshes
 * the target's info text before the base Perform.
 */
using System;
using System.Linq;
using UnityEngine;


public class UseUpgradeModuleAction : BaseAction
{
    [Space(10)]
    [SerializeField] private TweenAnimationsContainer _tweenAnimationsContainer;
    [SerializeField] private PopupType _popupToShow;
    
    /// <summary>
    /// These are injected through the service locator attribute. A null AI controller stops an AI
    /// module in Perform, and a null upgrade manager skips the AI hologram.
    /// </summary>
    [ServiceLocatorComponent(true)] private AIController _aiController;
    [ServiceLocatorComponent(true)] private AIUpgradeManager _aiUpgradeManager;
    [ServiceLocatorComponent(true)] private PopUpManager _popupManager;

    private ServiceLocator _playerServiceLocator;
    private ServiceLocator _interactionItem;
    private ServiceLocator _caller;
    
    private bool _isHologramVisible;
    
    public override bool Available(ServiceLocator playerServiceLocator, ServiceLocator interactionItem, ServiceLocator caller)
    {
        if (!base.Available(playerServiceLocator, interactionItem, caller)) return false;

        // The latest arguments are kept while no hologram is shown, so OnStop hides the same
        // preview that OnStart showed.
        if (!_isHologramVisible)
        {
            _playerServiceLocator = playerServiceLocator;
            _interactionItem = interactionItem;
            _caller = caller;
        }

        return true;
    }

    /// <summary>
    /// The flag guard prevents a second show while a preview is up. For a machine module, the first
    /// Unlockable under the caller whose UnlockType matches is toggled on. For an AI module, the
    /// flag ends true only if every function type's hologram turned on.
    /// </summary>
    public override void OnStart()
    {
        if (_caller == null) return;
        if (_interactionItem == null) return;
        if (_isHologramVisible) return;

        if (!_caller.TryGetComponent(out IUpgradeable upgradeableCaller)) return;
        
        if (_interactionItem.TryGetServiceLocatorComponent(out UpgradeModuleForMachine machineUpgradeModule))
        {
            var upgradables = upgradeableCaller.MyServiceLocator.GetComponentsInChildren<Unlockable>(true).ToList();
            if (upgradables == null || upgradables.Count <= 0) return;
            var unlockableToSwap = upgradables.FirstOrDefault(unlockable => unlockable.UnlockType == machineUpgradeModule.UnlockType);
            if (unlockableToSwap == null) return;
            
            _isHologramVisible = unlockableToSwap.ToggleHologram(true);
        }

        if (_interactionItem.TryGetServiceLocatorComponent(out UpgradeModuleForAI aiUpgradeModule) 
            && _aiUpgradeManager != null)
        {
            _isHologramVisible = true;
            
            foreach (var functionType in aiUpgradeModule.FunctionTypes)
            {
                if(!_aiUpgradeManager.ToggleHologram(functionType, true))
                    _isHologramVisible = false;
            }
        }
    }

    /// <summary>
    /// Mirrors OnStart. The flag stays true when hiding fails, so a later OnStop can try again.
    /// </summary>
    public override void OnStop()
    {
        if (_caller == null) return;
        if (_interactionItem == null) return;
        if (!_isHologramVisible) return;

        if (!_caller.TryGetComponent(out IUpgradeable upgradeableCaller)) return;
        
        if (_interactionItem.TryGetServiceLocatorComponent(out UpgradeModuleForMachine machineUpgradeModule))
        {
            var upgradables = upgradeableCaller.MyServiceLocator.GetComponentsInChildren<Unlockable>(true).ToList();
            if (upgradables == null || upgradables.Count <= 0) return;
            var unlockableToSwap = upgradables.FirstOrDefault(unlockable => unlockable.UnlockType == machineUpgradeModule.UnlockType);
            if (unlockableToSwap == null) return;
            
            // ToggleHologram reports success, so a successful hide clears the flag.
            _isHologramVisible = !unlockableToSwap.ToggleHologram(false);
        }

        if (_interactionItem.TryGetServiceLocatorComponent(out UpgradeModuleForAI aiUpgradeModule) 
            && _aiUpgradeManager != null)
        {
            _isHologramVisible = false;
            
            foreach (var functionType in aiUpgradeModule.FunctionTypes)
            {
                if(!_aiUpgradeManager.ToggleHologram(functionType, false))
                    _isHologramVisible = true;
            }
        }
    }

    public override void Perform(ServiceLocator playerServiceLocator, ServiceLocator itemInInteractionServiceLocator, ServiceLocator itemInHand)
    {
        if (itemInHand.TryGetServiceLocatorComponent(out UpgradeModuleForAI upgradeModuleForAI))
        {
            if (_aiController == null) return;
            
            // Each Battery module used raises the AI's maximum energy by a fixed 50; for example,
            // 100 becomes 150.
            if (upgradeModuleForAI.FunctionTypes.Contains(AIFunctionType.Battery))
                _aiController.MaxEnergy += 50;
            
            _aiController.AddCreateCommandAction(() =>_aiController.Actions.AcknowledgeUpgradeModuleUsage(upgradeModuleForAI.FunctionTypes));
            
            upgradeModuleForAI.TryUseModule(playerServiceLocator,
                itemInInteractionServiceLocator);
        }

        // The two module checks run independently, so an item holding both kinds is applied both
        // ways.
        if (itemInHand.TryGetServiceLocatorComponent(out UpgradeModuleForMachine upgradeModuleForMachine))
        {
            upgradeModuleForMachine.TryUseModule(playerServiceLocator, itemInInteractionServiceLocator);
            
            _popupManager.AddPopUpToBlockingQueue(_popupToShow);
        }

        if (itemInInteractionServiceLocator.TryGetServiceLocatorComponent(out ShowAdditionalInfo showAdditionalInfo))
            showAdditionalInfo.UpdateText();
        
        base.Perform(playerServiceLocator, itemInInteractionServiceLocator, itemInHand);
    }
}
