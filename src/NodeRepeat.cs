/*
 * A decorator that fully resets its child after every success or failure and always reports
 * Running. It therefore never finishes, and Evaluate never reaches its OnStop.
 */
using UnityEngine;

/// <summary>
/// Feature node. Repeats the sequence infinitely.
/// </summary>
[CreateAssetMenu(fileName = "Node Repeat", menuName = "ScriptableObjects/AI Behaviour/Node/Repeat")]
public class NodeRepeat : NodeDecorator
{
    protected override void OnStart()
    {
    }

    protected override void OnStop()
    {
    }

    protected override NodeState OnEvaluate()
    {
        switch (_child.Evaluate())
        {
            case NodeState.Success:
                _child.ResetNode(true);
                return NodeState.Running;
            case NodeState.Failure:
                _child.ResetNode(true);
                return NodeState.Running;
            case NodeState.Running:
            default:
                return NodeState.Running;
        }
    }
}
