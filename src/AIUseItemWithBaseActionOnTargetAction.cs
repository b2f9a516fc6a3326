/*
 * Lets the AI carry an item to the nearest target of a configured kind and apply a chosen
 * BaseAction to it. Available resolves the managers, falling back to the scene locator, and stores
 * the action as BaseAction and the found target as TargetItem. Perform reads both, works out the
 * item and an integer amount, and queues PickUpItemAndUseItOnItem with the drop and move options.
 * When either end action is set, OnEndCallback is passed along so it can run after the command.
 */
using UnityEngine;

public class AIUseItemWithBaseActionOnTargetAction : AIBaseAction
{
    [ServiceLocatorComponent] private AIUsableItemsManager _aiUsableItemsManager;
    [ServiceLocatorComponent] private AIController _aIController;
    
    /// <summary>
    /// The prefab's IAIUsable component type decides which scene items count as targets.
    /// </summary>
    [SerializeField] private ItemData _targetItemItemData;

    [Tooltip("If TRUE, the target item will be the closest to the detected item. If FALSE, the target item will be the closest to the AI.")]
    [SerializeField] private bool _targetClosestToDetectedItem = true;
    /// <summary>
    /// Only this action's runtime type is handed to the command; it is also stored as BaseAction in
    /// Available.
    /// </summary>
    [SerializeField] private BaseAction _actionToPerform;
    [SerializeField] private BaseAction _onEndBaseAction;
    /// <summary>
    /// Optional follow-up actions; each one runs after the command only if its own Available check
    /// passes.
    /// </summary>
    [SerializeField] private AIBaseAction _onEndAIBaseAction;
    
    [SerializeField]
    [Tooltip("If TRUE, the AI will drop the item at the start of the action. If the AI should do something with the held item, set this to FALSE.")]
    private bool _dropItemOnStart = true;
    [SerializeField]
    [Tooltip("If TRUE, the AI will drop the item at the end of the action. If the AI should do something with the held item, set this to FALSE.")]
    private bool _dropItemOnEnd = true;
    [SerializeField]
    [Tooltip("If TRUE, the AI will move the held item to the target location. If the AI should do something with the held item, set this to FALSE.")]
    private bool _moveHeldItemToLocation = true;
    
    public override bool Available(ServiceLocator playerServiceLocator, ServiceLocator itemInHand,
        ServiceLocator detectedItem)
    {
        if (_actionToPerform == null)
        {
            return false;
        }
        
        if (_aiUsableItemsManager == null)
        {
            if (!SceneServiceLocator.Instance.TryGetServiceLocatorComponent(out _aiUsableItemsManager))
            {
                return false;
            }
        }
        
        if (_aIController == null)
        {
            if (!SceneServiceLocator.Instance.TryGetServiceLocatorComponent(out _aIController))
            {
                return false;
            }
        }

        if (_targetItemItemData == null)
        {
            return false;
        }
        
        // Assigned before the item checks, so BaseAction is set even when Available later returns
        // false.
        BaseAction = _actionToPerform;
        
        // The detected item must itself be AI-usable; the component found is not used further.
        if(!detectedItem.TryGetServiceLocatorComponent(out IAIUsable _aiUsable))
        {
            return false;
        }
        
        if(_targetItemItemData.Prefab == null)
        {
            return false;
        }
        
        if(!_targetItemItemData.Prefab.TryGetComponent(out IAIUsable _targetItem))
        {
            return false;
        }
        
        var type = _targetItem.GetType();

        // Passing null leaves the choice of reference point to TryGetClosestItemOfType.
        var targetTransform = _targetClosestToDetectedItem ?
            detectedItem.transform : null;

        if (!_aiUsableItemsManager.TryGetClosestItemOfType(type, out IAIUsable aiUsableComponent, targetTransform))
        {
            return false;
        }
        
        // Perform reads this stored target, so Available must run first.
        TargetItem = aiUsableComponent.MyServiceLocator;

        return true;
    }

    public override void Perform(ServiceLocator playerServiceLocator, ServiceLocator interactionItem,
        ServiceLocator caller)
    {
        if (_aIController == null)
        {
            return;
        }
        
        if (TargetItem == null)
        {
            return;
        }
        
        if (interactionItem == null)
        {
            return;
        }

        var pickUpItem = true;
        
        // When the interacted object is the AI itself, the item already in its hand is used
        // instead and no pickup is requested.
        if(interactionItem.TryGetServiceLocatorComponent(out IAI _))
        {
            interactionItem = _aIController.AIHand.ItemInHand;
            pickUpItem = false;
        }
        
        // This catches both an empty hand in the AI case and items without IAIUsable.
        if (interactionItem == null || !interactionItem.TryGetServiceLocatorComponent(out IAIUsable IAIUsable))
        {
            return;
        }
        
        // A missing ValueForAI gives 0; otherwise the value is converted to int, so 3.0 becomes 3.
        int valueToPass = IAIUsable.ValueForAI == null ? 0 : System.Convert.ToInt32(IAIUsable.ValueForAI.GetValue());
        var actionToPerformType = _actionToPerform.GetType();

        _aIController.AddCreateCommandAction(() =>
            _aIController.Actions.PickUpItemAndUseItOnItem<int>(
                interactionItem, TargetItem, valueToPass, actionToPerformType,out _,
                true, _dropItemOnEnd, true, 
                this,pickUpItem, _onEndBaseAction == null && _onEndAIBaseAction == null 
                    ? null : new System.Action(OnEndCallback),
                    _dropItemOnStart, _moveHeldItemToLocation)
        );
    }

    private void OnEndCallback()
    {
        if(_onEndBaseAction == null && _onEndAIBaseAction == null)
        {
            return;
        }
        
        // Each end action is checked with the AI's own locator as player and detected item and its
        // held item as the item in hand, then performed on the AI's locator. The base action runs
        // before the AI action.
        if (_onEndBaseAction != null && _onEndBaseAction.Available(_aIController.Nougat.MyServiceLocator, 
                _aIController.AIHand.ItemInHand, _aIController.Nougat.MyServiceLocator))
        {
            _onEndBaseAction.Perform(null, _aIController.Nougat.MyServiceLocator, null);   
        }
        
        if (_onEndAIBaseAction != null && _onEndAIBaseAction.Available(_aIController.Nougat.MyServiceLocator, 
                _aIController.AIHand.ItemInHand, _aIController.Nougat.MyServiceLocator))
        {
            _onEndAIBaseAction.Perform(null, _aIController.Nougat.MyServiceLocator, null);   
        }
    }

    private void OnDropItemOnEndChanged()
    {
        // Keeps the two options apart: turning on drop-at-end switches off moving the held item to
        // the location.
        if (_dropItemOnEnd)
        {
            _moveHeldItemToLocation = false;
        }
    }
}
