using UnityEngine;

/// <summary>
/// Feature node. Reverses behaviour of the child nodes.<br/>
/// Example: if child fails the whole invert fails.
/// if succeeded whole invert succeeded.
/// </summary>
[CreateAssetMenu(fileName = "Node Inverter", menuName = "ScriptableObjects/AI Behaviour/Node/Inverter")]
public class NodeInverter : NodeDecorator
{
    protected override void OnStart()
    {
    }

    protected override void OnStop()
    {
    }

    /// <summary>
    /// The child's result is flipped: Success becomes Failure and Failure becomes Success. A
    /// missing child counts as Failure.
    /// </summary>
    protected override NodeState OnEvaluate()
    {
        if (_child == null)
            return NodeState.Failure;

        switch (_child.Evaluate())
        {
            case NodeState.Running:
                _nodeState = NodeState.Running;
                break;
            case NodeState.Failure:
                _nodeState = NodeState.Success;
                return _nodeState;
            case NodeState.Success:
                _nodeState = NodeState.Failure;
                break;
        }

        return _nodeState;
    }
}
