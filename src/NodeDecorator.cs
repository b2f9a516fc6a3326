using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Base decorator class. Decorator holds one node or group of nodes. Decorator executes applied sequence
/// </summary>
public abstract class NodeDecorator : BehaviourNode
{
    [SerializeField]
    protected BehaviourNode _child;
    public BehaviourNode Child => _child;

    /// <summary>
    /// If the child is not the target, the search goes one level down. The destroyNode flag is
    /// passed on to the nested call.
    /// </summary>
    public override bool RemoveChildNode(BehaviourNode nodeToRemove, bool destroyNode = true)
    {
        // Check if node is already null. Someone must remove it, so we return as failure.
        if (_child == null)
            return false;
        if (_child != nodeToRemove)
            return _child.RemoveChildNode(nodeToRemove, destroyNode);
        if (destroyNode)
            Destroy(_child);

        _child = null;
        return true;
    }

    public override bool RemoveAllChildrenNodes()
    {
        if (_child == null)
            return false;

        _child = null;
        return true;
    }


    public override bool AttachChildNode(BehaviourNode nodeToAttach)
    {
        // A decorator holds only one child, so attaching fails while a child is already present.
        if (_child != null)
            return false;

        _child = nodeToAttach;
        _child.Initialize(_behaviourTree, _rootNode);
        return true;
    }

    public override bool ReplaceChildNode(BehaviourNode nodeToReplace, BehaviourNode newNode)
    {
        if (_child == null)
            return false;
        if (_child != nodeToReplace)
            return _child.ReplaceChildNode(nodeToReplace, newNode);

        _child = newNode;
        _child.Initialize(_behaviourTree, _rootNode);
        return true;
    }

    public override void ResetNode(bool resetSelf = false)
    {
        if (resetSelf)
            base.ResetNode(true);

        if (_child == null)
            return;

        _child.ResetNode(resetSelf);
    }

    public override void SetParent()
    {
        if (_child == null)
            return;
        _child.Parent = this;
        _child.SetParent();
    }

    public override bool SetRoot(BehaviourNode rootNode)
    {
        if (!base.SetRoot(rootNode))
            return false;

        if (_child == null)
            return false;

        return _child.SetRoot(_rootNode);
    }

    public override bool SetTree(BehaviourTree behaviourTree)
    {
        if (!base.SetTree(behaviourTree))
            return false;

        if (this._child == null)
            return true;

        return this._child.SetTree(_behaviourTree);
    }

    public override BehaviourNode CloneNode()
    {
        NodeDecorator clone = Instantiate(this);
        // A missing child stays missing in the clone.
        clone._child = this._child == null ? null : this._child.CloneNode();
        return clone;
    }

    public override List<AIFunctionType> UpdateRequiredFeatures()
    {
        requiredFunctions.Clear();
        if (_child == null)
            return requiredFunctions;
        ((IAIFunctions)this).AddRequiredFeatures(_child.RequiredFunctions);
        return requiredFunctions;
    }

    public override List<AIFunctionType> GetRequiredFeatures()
    {
        if (_child == null)
            return requiredFunctions;

        // Own functions come first, then the child's, with duplicates removed.
        return requiredFunctions.Concat(_child.GetRequiredFeatures()).Distinct().ToList();
    }
}
