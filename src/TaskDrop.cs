/*
 * Behaviour-tree task that makes the agent drop the item it holds. OnStart builds an AIInteraction
 * over the controller's service locator and starts the drop animation, and OnEvaluate makes a
 * single drop attempt that ends in Success or Failure, never Running.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Task Drop", menuName = "ScriptableObjects/AI Behaviour/Task/Drop")]
public class TaskDrop : NodeTask
{

    AIInteraction _aiInteraction;

    public void SetupNode(bool                     canInterruptByFailure = false,
                          List<AIFunctionType>     requiredFeatures      = null)
    {
        _canInterruptByFailure = canInterruptByFailure;
        if (requiredFeatures != null)
            requiredFunctions = requiredFeatures;
    }

    protected override void OnStart()
    {
        _aiInteraction = new AIInteraction(_behaviourTree.Controller.MyServiceLocator);
        if (TryGetRootData(NodeDataType.AIController, out AIController controller))
            controller.ChangeAnimation(_animationType == AIAnimationType.Unknown ? AIAnimationType.DropItem : _animationType);
    }

    protected override void OnStop()
    {
        // Clearing the interaction makes any evaluation after a stop fail until OnStart runs
        // again.
        _aiInteraction = null;
    }

    protected override NodeState OnEvaluate()
    {
        if (_aiInteraction == null)
            return NodeState.Failure;

        if (!_aiInteraction.TryDropItem())
            return NodeState.Failure;

        return NodeState.Success;
    }
}
