using UnityEngine;

/// <summary>
/// One of the branch nodes.<br/>
/// One of the nodes of ancestor group.<br/>
/// Sequence executes all children until the child returns success.
/// </summary>
[CreateAssetMenu(fileName = "Node Sequence", menuName = "ScriptableObjects/AI Behaviour/Node/Sequence")]
public class NodeSequence : NodeComposite
{

    protected override void OnStart()
    {
    }

    /// <summary>
    /// This only cascades resetNode false, which does not reset the states of finished children.
    /// </summary>
    protected override void OnStop()
    {
        //Start of the new iteration.
        ResetNode();
    }

    protected override NodeState OnEvaluate()
    {
        if (_children == null || _children.Count <= 0)
            return NodeState.Failure;
        foreach (BehaviourNode child in _children)
        {
            switch (child.Evaluate())
            {
                case NodeState.Running:
                    _nodeState = NodeState.Running;
                    return _nodeState;
                case NodeState.Success:
                    _nodeState = NodeState.Success;
                    break;
                case NodeState.Failure:
                    // A non-interrupting failure is counted as Success, so the next child still
                    // runs.
                    if (child.CanInterruptByFailure)
                    {
                        _nodeState = NodeState.Failure;
                        return _nodeState;
                    }
                    _nodeState = NodeState.Success;
                    break;
            }
        }

        return _nodeState;
    }
}
