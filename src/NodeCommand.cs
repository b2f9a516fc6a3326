/*
 * A composite that works through its children as a queue: within one tick it evaluates them in
 * order and drops each one that finishes, until one is still running. Listeners on
 * OnCommandStateChanged hear true when the command starts and false when it ends, after which all
 * listeners are removed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// This is normal composite node. Main carriers of sequences that will be done.
/// We have root node that holds all those sequences.
/// We can easily go from one node to another.
/// </summary>
[CreateAssetMenu(fileName = "Node Command", menuName = "ScriptableObjects/AI Behaviour/Node/Command")]
public class NodeCommand : NodeComposite
{
    public UnityEvent<bool> OnCommandStateChanged = new UnityEvent<bool>();
    public bool IsExecutingCommand
    {
        get
        {
            if(this.NodeState != NodeState.Running)
                return false;

            List<BehaviourNode> children = _children;
            return children != null && children.Count > 0;
        }
    }

    protected override void OnStart()
    {
        OnCommandStateChanged?.Invoke(true);
    }

    protected override void OnStop()
    {
        OnCommandStateChanged?.Invoke(false);
        OnCommandStateChanged?.RemoveAllListeners();
    }

    protected override NodeState OnEvaluate()
    {
        List<BehaviourNode> children = _children;
        if (children == null || children.Count <= 0)
            return NodeState.Success;
        
        // Finished children are removed and i is stepped back, so the next child, now at the same
        // index, runs in the same tick. For example, with [A, B], A succeeds and is destroyed,
        // then B is evaluated at index 0. A failing child that can interrupt ends the command as
        // Success and stays in the list.
        for (int i = 0; i < _children.Count; i++)
        {
            BehaviourNode child = _children[i];
            NodeState state = child.Evaluate();
            switch (state)
            {
                case NodeState.Running:
                    _nodeState = NodeState.Running;
                    return _nodeState;
                case NodeState.Success:
                    _nodeState = NodeState.Success;
                    RemoveChildNode(child, true);
                    i--;
                    break;
                case NodeState.Failure:
                    if (child.CanInterruptByFailure)
                    {
                        _nodeState = NodeState.Success;
                        return _nodeState;
                    }

                    _nodeState = NodeState.Success;
                    RemoveChildNode(child, true);
                    i--;
                    break;
            }
        }

        return _nodeState;

    }
}
