/*
 * Runs one interaction of a given type against an item data container through AIInteraction, and
 * succeeds or fails on the first evaluation. SetupNode supplies the container, interaction type
 * and animation. Without it, OnStart reads them from tree data. OnStop clears the container and
 * the creator flag, so each later run reads them again.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Task Interact With", menuName = "ScriptableObjects/AI Behaviour/Task/Interact With")]
public class TaskInteractWith : NodeTask {

    ItemDataContainer    _itemDataContainer;
    InteractionType      _interactionType;
    AIInteraction        _aiInteraction;


    public void SetupNode(ItemDataContainer     itemDataContainer,
                          AIAnimationType       animationType,
                          InteractionType       interactionType   = InteractionType.PrimaryInteraction,
                          bool                  canInterruptByFail = true,
                          List<AIFunctionType>  requiredFeatures = null)
    {

        _itemDataContainer     = itemDataContainer;
        _interactionType       = interactionType;
        _canInterruptByFailure = canInterruptByFail;
        _animationType        = animationType;

        if (requiredFeatures != null)
            requiredFunctions = requiredFeatures;

        _isInitializedByNodeCreator = true;
    }

    protected override void OnStart()
    {
        _aiInteraction = new AIInteraction(_behaviourTree.Controller.MyServiceLocator);

        // The container is looked up when it is missing or when the node wasn't set up by the
        // creator; the interaction type is looked up only in the latter case, so a creator-set
        // type is kept.
        if (_itemDataContainer == null || !_isInitializedByNodeCreator)
            TryGetData(NodeDataType.ItemDataContainer, out _itemDataContainer, this);

        if(!_isInitializedByNodeCreator)
            TryGetData(NodeDataType.InteractionType, out _interactionType, this);

        if (TryGetRootData(NodeDataType.AIController, out AIController controller))
            controller.ChangeAnimation(_animationType == AIAnimationType.Unknown ? AIAnimationType.UseMachine : _animationType);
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

        // There is no Running state: a refused interaction fails immediately.
        return _aiInteraction.TryInteract(_interactionType, _itemDataContainer) ? NodeState.Success : NodeState.Failure;
    }
}
