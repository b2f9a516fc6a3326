using UnityEngine;

/// <summary>
/// One of the branch nodes.<br/>
/// One of the nodes of ancestor group.<br/>
/// Selector executes any available child until the child returns success.
/// </summary>
[CreateAssetMenu(fileName = "Node Selector", menuName = "ScriptableObjects/AI Behaviour/Node/Selector")]
public class NodeSelector : NodeComposite
{
    protected override void OnStart()
    {
    }

    protected override void OnStop()
    {
    }

    /// <summary>
    /// Children are tried in order, and the first one that is Running or Success decides the
    /// result. Failure happens only when every child fails.
    /// </summary>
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
                    return _nodeState;
                case NodeState.Failure: continue;
            }
        }

        _nodeState = NodeState.Failure;
        return _nodeState;
    }
}
