/*
 * Puts the held item down at a position taken from a callback, in one evaluation. It has no asset
 * menu entry, so it is configured through SetupNode.
 */
using System.Collections.Generic;
using UnityEngine;

public class TaskPutDown : NodeTask {

    AIInteraction    _aiInteraction;

    System.Func<Vector3?>    _getTargetPosition;
    System.Action            _onItemPutDown;


    public void SetupNode(System.Func<Vector3?> getTargetPosition, bool canInterruptByFail = true, System.Action onItemPutDown = null, List<AIFunctionType> requiredFeatures = null)
    {

        _onItemPutDown         = onItemPutDown;

        this._getTargetPosition = getTargetPosition;
        _canInterruptByFailure = canInterruptByFail;

        if(requiredFeatures != null)
            requiredFunctions = requiredFeatures;

        _isInitializedByNodeCreator = true;
    }

    protected override void OnStart()
    {
        // The interaction is built per run and nulled in OnStop, and DropItem is the default
        // animation.
        _aiInteraction = new AIInteraction(_behaviourTree.Controller.MyServiceLocator);

        if (TryGetRootData(NodeDataType.AIController, out AIController controller))
            controller.ChangeAnimation(_animationType == AIAnimationType.Unknown ? AIAnimationType.DropItem : _animationType);
    }

    protected override void OnStop()
    {
        _aiInteraction = null;
        _isInitializedByNodeCreator = false;
    }

    protected override NodeState OnEvaluate()
    {
        if (_aiInteraction == null)
            return NodeState.Failure;

        if (_getTargetPosition == null)
            return NodeState.Failure;

        var position = _getTargetPosition();

        // No position from the callback means there is nowhere to put the item, so the node fails.
        if(position.HasValue == false)
            return NodeState.Failure;

        var putDownSuccess = _aiInteraction.TryPutDownItem(position.Value);
        // The callback fires whether or not the put-down succeeded.
        _onItemPutDown?.Invoke();

        return putDownSuccess ? NodeState.Success : NodeState.Failure;
    }
}
