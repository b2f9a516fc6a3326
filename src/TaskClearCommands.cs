using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Task Clear Commands", menuName = "ScriptableObjects/AI Behaviour/Task/Clear Commands")]
public class TaskClearCommands : NodeTask
{
    private AIInteraction _aiInteraction;

    public void SetupNode(bool canInterruptByFailure = false, List<AIFunctionType> requiredFeatures = null)
    {
        _canInterruptByFailure = canInterruptByFailure;
        if (requiredFeatures != null)
            requiredFunctions = requiredFeatures;
    }

    protected override void OnStart()
    {
        _aiInteraction = new AIInteraction(_behaviourTree.Controller.MyServiceLocator);
        this.TryGetRootData(NodeDataType.AIController, out AIController controller);
    }
    protected override void OnStop()
    {
        _aiInteraction = null;
    }

    protected override NodeState OnEvaluate()
    {
        if (!_behaviourTree)
            return NodeState.Failure;

        // The tree is reset with commands cleared, and the node then checks that no command
        // remains running.
        _behaviourTree.Controller?.ResetBehaviourTree(true);
        return !_behaviourTree.IsExecutingCommand ? NodeState.Success : NodeState.Failure;
    }
}
