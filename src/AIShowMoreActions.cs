/*
 * Opens a window listing extra AI actions when the AI is not docked and the required upgrade
 * functions are unlocked. Perform runs Available again and converts the serialized AIBaseAction
 * list to IAIAction. It then opens the window through a blocking opener and hands the window the
 * actions, the interacted item and the opener's unblock callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class AIShowMoreActions : BaseAction
{
    [ServiceLocatorComponent]
    private AIController _aiController;
    [ServiceLocatorComponent]
    private AIUpgradeManager _aiUpgradeManager;
    private BlockingWindowOpener<AdditionalActions> _windowOpener = new BlockingWindowOpener<AdditionalActions>();
    [SerializeField] private AdditionalActions _actionsWindowPrefab;
    [field: SerializeField] private List<AIBaseAction> _actions;

    private AdditionalActions _createdActionsWindow;
    
    public override bool Available(ServiceLocator playerServiceLocator, ServiceLocator itemInHand,
        ServiceLocator detectedItem)
    {
        if (_aiController == null)
        {
            return false;
        }
        
        if (_aiUpgradeManager == null)
        {
            return false;
        }
 
        // Both conditions must hold: an undocked AI that still has a locked required function
        // returns false.
        return !_aiController.IsInDockingStation && _aiUpgradeManager.AreFunctionsUnlocked(true, RequiredFunctions.ToArray());
    }

    public override void Perform(ServiceLocator playerServiceLocator, ServiceLocator interactionItem,
        ServiceLocator caller)
    {
        if (_windowOpener == null)
        {
            return;
        }
        
        if (Available(playerServiceLocator, interactionItem, caller) == false)
        {
            return;
        }
        
        var actions = _actions.Select<AIBaseAction, IAIAction>(
            action => action
        ).ToList();
        
        // Opening through the blocking opener blocks the player, and the window receives
        // UnblockPlayer so the block can be lifted from the window side.
        _windowOpener.OnOpenWindow(_actionsWindowPrefab, out _createdActionsWindow, null);
        if (_createdActionsWindow == null)
        {
            return;
        }
        
        _createdActionsWindow.InitializeWindow(actions, interactionItem, _windowOpener.UnblockPlayer);
    }
}
