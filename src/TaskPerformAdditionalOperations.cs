/*
 * Runs UnityEvent lists attached as additional operations to an item and to an optional action,
 * filtered by two execution timings. OnStart finds the item's service locator, either from tree
 * data or, for creator-built nodes, from the item in the AI's hand. OnEvaluate resolves its
 * IAIUsable component, checks which sources carry operations and executes the matching ones. Every
 * path through OnEvaluate returns Success, so missing items or operations never fail the tree.
 */
using System.Collections.Generic;
using System.Linq;
using Sirenix.Utilities;
using UnityEngine;
using UnityEngine.Events;

[CreateAssetMenu(fileName = "Task Perform Additional Operations", menuName = "ScriptableObjects/AI Behaviour/Task/Perform Additional Operations")]

public class TaskPerformAdditionalOperations : NodeTask {

    ServiceLocator   _itemServiceLocator;
    ExecutionTiming  _primaryExecutionTiming;
    ExecutionTiming  _secondaryExecutionTiming;
    IAction          _action;
    AIInteraction    _aiInteraction;

    public void SetupNode(ServiceLocator   serviceLocator,
                          ExecutionTiming  primaryExecutionTiming,
                          ExecutionTiming  secondaryExecutionTiming,
                          bool             canInterruptByFail = true,
                          IAction          action = null,
                          List<AIFunctionType> requiredFeatures = null)
    {
        _action = action;
        _secondaryExecutionTiming = secondaryExecutionTiming;
        _primaryExecutionTiming = primaryExecutionTiming;
        _itemServiceLocator = serviceLocator;
        _canInterruptByFailure = canInterruptByFail;

        if (requiredFeatures != null)
            requiredFunctions = requiredFeatures;

        _isInitializedByNodeCreator = true;
    }

    protected override void OnStart()
    {
        if (_itemServiceLocator == null)
        {
            if (!_isInitializedByNodeCreator)
                TryGetData(NodeDataType.ItemServiceLocator, out _itemServiceLocator, this);
            else
            {
                // Creator-built nodes without a locator fall back to whatever the AI currently
                // holds; an empty hand leaves it null, which makes OnEvaluate succeed without
                // doing anything.
                if (_behaviourTree != null && _behaviourTree.Controller != null)
                {
                    _aiInteraction = new AIInteraction(_behaviourTree.Controller.MyServiceLocator);

                    if (!_aiInteraction.AIHand.IsHandEmpty)
                        _itemServiceLocator = _aiInteraction.AIHand.ItemInHand;
                }
            }
        }

        if (TryGetRootData(NodeDataType.AIController, out AIController controller))
        {

            //If we can not start walking (unavailable), we can not change animation (we will run in place)
            if (!controller.CanChangeFromAnimation(AIAnimationType.Walk))
                return;

            controller.ChangeAnimation(_animationType == AIAnimationType.Unknown ? AIAnimationType.UseMachine : _animationType);
        }
    }

    protected override void OnStop()
    {
        _itemServiceLocator = null;
        _isInitializedByNodeCreator = false;
    }

    protected override NodeState OnEvaluate()
    {
        // No item to inspect counts as done.
        if (_itemServiceLocator == null)
            return NodeState.Success;

        if (_itemServiceLocator.TryGetServiceLocatorComponent(out IAIUsable aIUsable))
        {
            // A usable that is itself an action is swapped for the AIShowMoreActions component on
            // the same service locator, whose operations are used instead; if that component is
            // absent, the node succeeds.
            if (aIUsable is IAction)
            {
                if (!aIUsable.MyServiceLocator.TryGetServiceLocatorComponent(out AIShowMoreActions aiUsableWithBaseActions))
                    return NodeState.Success;

                aIUsable = aiUsableWithBaseActions;
            }
        }
        else
            return NodeState.Success;

        if (!CheckForValidAdditionalOperations(aIUsable, _action, out bool isAIUsableValid, out bool isAIActionValid, out bool isAIBaseActionValid))
            return NodeState.Success;

        if (isAIUsableValid)
            ExecuteAdditionalOperations(aIUsable.AdditionalOperations);

        if (isAIActionValid)
            ExecuteAdditionalOperations(_action.AdditionalOperations);

        if (isAIBaseActionValid)
            ExecuteAdditionalOperations(_action.AdditionalOperations);

        return NodeState.Success;
    }

    /// <summary>
    /// Each flag needs its owner to report HasAdditionalOperations and a non-null, non-empty list;
    /// the two action flags also depend on the action's runtime type being AIAction or
    /// AIBaseAction.
    /// </summary>
    bool CheckForValidAdditionalOperations(IAIUsable aiUsable, IAction action, out bool isAIUsableValid, out bool isAIActionValid, out bool isAIBaseActionValid)
    {
        isAIUsableValid = aiUsable.HasAdditionalOperations && aiUsable.AdditionalOperations is {Count: > 0};
        isAIActionValid = action is AIAction {HasAdditionalOperations: true} && action.AdditionalOperations is {Count: > 0};
        isAIBaseActionValid = action is AIBaseAction {HasAdditionalOperations: true} && action.AdditionalOperations is {Count:>0};

        return isAIUsableValid || isAIActionValid || isAIBaseActionValid;
    }

    /// <summary>
    /// Operations are matched by timing, and every non-null UnityEvent in each matching operation
    /// is invoked in list order.
    /// </summary>
    void ExecuteAdditionalOperations(List<AdditionalOperation> operations)
    {
        operations.Where(operation =>
        {
            // && binds tighter than ||, so an operation whose secondary timing is Always runs
            // whatever its primary timing is. Example with node timings (A, B): operation (Always,
            // B) runs, (C, Always) runs, (A, C) is skipped.
            return (operation.PrimaryExecutionTiming == _primaryExecutionTiming || operation.PrimaryExecutionTiming == ExecutionTiming.Always)
                && operation.SecondaryExecutionTiming == _secondaryExecutionTiming
                || (operation.SecondaryExecutionTiming == ExecutionTiming.Always);

        }).ForEach(operation =>
        {
            operation.AdditionalOperations?.ForEach(unityEvent =>
            {
                unityEvent?.Invoke();
            });
        });
    }
}
