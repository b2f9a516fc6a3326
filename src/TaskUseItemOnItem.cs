/*
 * Behaviour-tree task that has the AI interact with an item through AIInteraction, passing a
 * comparable value, and drops the held item when the interaction fails. Setup data comes from
 * SetupNode or, when the node was not set up by the node creator, from shared node data read in
 * OnStart. OnStop clears the container and the setup flag, so a later run without a new SetupNode
 * reads both the container and the interaction type from node data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Task Use Item On Item", menuName = "ScriptableObjects/AI Behaviour/Task/Use Item On Item")]
public class TaskUseItemOnItem<T> : NodeTask where T: IComparable<T>
{
    ItemDataContainer _itemDataContainer;
    InteractionType _interactionType;

    AIInteraction _aiInteraction;

    Type _actionToPerform;
    T _valueToPass;

    public void SetupNode(ItemDataContainer itemDataContainer, AIAnimationType animationType, T valueToPass, Type actionToPerform, InteractionType interactionType = InteractionType.PrimaryInteraction,  bool canInterruptByFail = true, List<AIFunctionType> requiredFeatures = null)
    {
        _itemDataContainer = itemDataContainer;
        _interactionType = interactionType;

        _valueToPass = valueToPass;
        _actionToPerform = actionToPerform;

        _canInterruptByFailure = canInterruptByFail;
        _animationType = animationType;

        if (requiredFeatures != null)
            requiredFunctions = requiredFeatures;

        _isInitializedByNodeCreator = true;
    }

    protected override void OnStart()
    {
        _aiInteraction = new AIInteraction(_behaviourTree.Controller.MyServiceLocator);

        // The container is read from node data when it is missing or the node was not set up
        // directly; the interaction type is read only in the second case.
        if (_itemDataContainer == null || !_isInitializedByNodeCreator)
            TryGetData(NodeDataType.ItemDataContainer, out _itemDataContainer, this);

        if (!_isInitializedByNodeCreator)
            TryGetData(NodeDataType.InteractionType, out _interactionType, this);

        if (TryGetRootData<AIController>(NodeDataType.AIController, out var controller))
            controller.ChangeAnimation(_animationType == AIAnimationType.None ? AIAnimationType.UseMachine : _animationType);
    }

    protected override void OnStop()
    {
        _aiInteraction = null;
        _itemDataContainer = null;
        _isInitializedByNodeCreator = false;
    }

    protected override NodeState OnEvaluate()
    {
        if (_itemDataContainer == null)
            return NodeState.Failure;

        if (_aiInteraction == null)
            return NodeState.Failure;

        NodeState nodeState;
        // With no action type, the interaction is picked by InteractionType; otherwise the given
        // Type picks it.
        if (_actionToPerform == null)
            nodeState = _aiInteraction.TryInteract(_interactionType, _itemDataContainer, _valueToPass) ? NodeState.Success : NodeState.Failure;
        else
            nodeState = _aiInteraction.TryInteract(_actionToPerform, _itemDataContainer, _valueToPass) ? NodeState.Success : NodeState.Failure;

        if (nodeState == NodeState.Failure)
            _aiInteraction.TryDropItem();

        return nodeState;
    }
}
