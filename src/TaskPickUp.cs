/*
 * Picks up an item through AIInteraction in one evaluation and reports the outcome. The item's
 * service locator comes from SetupNode or, when it is unset or the node isn't creator-built, from
 * tree data. The optional callback fires only after a successful pick-up.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "Task Pick Up Item", menuName = "ScriptableObjects/AI Behaviour/Task/Pick Up Item")]
public class TaskPickUp : NodeTask {

    AIInteraction _aiInteraction;

    ServiceLocator _itemToPickUpServiceLocator;
    Action         _onItemPickedUp;

    public void SetupNode(ServiceLocator      itemToPickUpServiceLocator,
                          AIAnimationType     animationType,
                          Action              onItemPickedUp,
                          bool                canInterruptByFail = true,
                          List<AIFunctionType> requiredFeatures = null)
    {

        _itemToPickUpServiceLocator       = itemToPickUpServiceLocator;
        _canInterruptByFailure            = canInterruptByFail;
        _animationType                    = animationType;
        _onItemPickedUp                   = onItemPickedUp;

        if (requiredFeatures != null)
            requiredFunctions = requiredFeatures;
        _isInitializedByNodeCreator       = true;
    }

    protected override void OnStart()
    {
        _aiInteraction = new AIInteraction(_behaviourTree.Controller.MyServiceLocator);

        // OnStop clears the creator flag but not the stored item, so on a later run this lookup
        // replaces it with the tree's current item.
        if (_itemToPickUpServiceLocator == null || !_isInitializedByNodeCreator)
            TryGetData(NodeDataType.ItemServiceLocator, out _itemToPickUpServiceLocator, this);

        // PickUp is the default animation when none is configured.
        if (TryGetRootData(NodeDataType.AIController, out AIController controller))
            controller.ChangeAnimation(_animationType == AIAnimationType.Unknown ? AIAnimationType.PickUp : _animationType);
    }

    protected override void OnStop()
    {
        _aiInteraction = null;
        _isInitializedByNodeCreator = false;
    }

    protected override NodeState OnEvaluate()
    {
        // The interaction is set in OnStart and cleared in OnStop, so evaluating outside a started
        // run fails.
        if (_aiInteraction == null)
            return NodeState.Failure;

        var pickUpSuccess = _aiInteraction.TryPickUpItem(_itemToPickUpServiceLocator);
        if (pickUpSuccess)
            _onItemPickedUp?.Invoke();

        return pickUpSuccess ? NodeState.Success : NodeState.Failure;
    }
}
