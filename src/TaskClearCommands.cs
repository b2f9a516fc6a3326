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

        // The commands queued before this one are dropped; this command and those queued after it
        // stay, so this command finishes and the queue goes on.
        List<BehaviourNode> commands = ((NodeComposite)Parent.Parent).Children;
        commands.RemoveRange(0, commands.IndexOf(Parent));
        return NodeState.Success;
    }
}
