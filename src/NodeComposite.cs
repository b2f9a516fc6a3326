/*
 * Base for nodes with an ordered list of children. It provides list editing, the recursive wiring
 * of parent, tree and root, reset, cloning, and the gathering of required AI functions. Subclasses
 * supply only the OnStart, OnEvaluate and OnStop hooks that decide how the children run.
 */
using System.Collections.Generic;
using System.Linq;
using ObbeRelLogger;
using UnityEngine;

/// <summary>
/// This is normal composite node.<br/>
/// It can have multiple node types to execute and based on type of selector it will handle them differently.
/// </summary>
public abstract class NodeComposite : BehaviourNode
{
    #region Properties

    public List<BehaviourNode> Children => _children;

    #endregion

    #region Methods

    /// <summary>
    /// Initialize gives the new child and its subtree this node's tree and root, and the child's
    /// Parent link is set after that.
    /// </summary>
    public override bool AttachChildNode(BehaviourNode nodeToAttach)
    {
        _children.Add(nodeToAttach);
        nodeToAttach.Initialize(_behaviourTree, _rootNode);
        nodeToAttach.Parent = this;
        return true;
    }

    public void AddChildrenNodes(List<BehaviourNode> nodesToAdd)
    {
        // Unlike AttachChildNode, this neither initializes the added nodes nor makes this node
        // their Parent.
        if (nodesToAdd == null || nodesToAdd.Count <= 0)
            return;
        this._children.AddRange(nodesToAdd);
    }

    public override bool ReplaceChildNode(BehaviourNode nodeToReplace, BehaviourNode newNode)
    {
        List<BehaviourNode> children = _children;
        if (children == null || children.Count <= 0)
            return false;

        if (!_children.Contains(nodeToReplace))
            return false;

        // Only the first occurrence is replaced, and the new node gets the tree and root through
        // Initialize.
        _children[_children.IndexOf(nodeToReplace)] = newNode;
        newNode.Initialize(_behaviourTree, _rootNode);
        return true;
    }

    public override bool RemoveChildNode(BehaviourNode nodeToRemove, bool destroyNode = true)
    {
        List<BehaviourNode> children = _children;
        if (children == null || children.Count <= 0)
            return false;

        if (!_children.Contains(nodeToRemove))
            return false;

        _children.Remove(nodeToRemove);
        // With destroyNode false the node is only unlinked from the list, and it can be attached
        // elsewhere.
        if (destroyNode)
            Destroy(nodeToRemove);
        return true;
    }

    public override bool RemoveAllChildrenNodes()
    {
        List<BehaviourNode> children = _children;
        if (children == null || children.Count <= 0)
            return false;

        _children.Clear();
        return true;
    }

    /// <summary>
    /// With resetSelf false, this composite and any nested composites keep their state, but leaf
    /// tasks still reset because the base ResetNode ignores the flag.
    /// </summary>
    public override void ResetNode(bool resetSelf = false)
    {
        if (resetSelf)
            base.ResetNode(true);
        
        List<BehaviourNode> children = _children;
        if (children == null || children.Count <= 0)
            return;

        foreach (BehaviourNode child in _children)
        {
            child.ResetNode(resetSelf);
        }
    }

    public override void SetParent()
    {
        List<BehaviourNode> children = _children;
        if (children == null || children.Count <= 0)
            return;
        foreach (BehaviourNode child in _children)
        {
            child.Parent = this;
            child.SetParent();
        }
    }

    public override bool SetRoot(BehaviourNode rootNode)
    {
        if (!base.SetRoot(rootNode))
            return false;

        List<BehaviourNode> children = _children;
        if (children == null || children.Count <= 0)
            return false;

        foreach (BehaviourNode child in _children)
        {
            child.SetRoot(_rootNode);
        }

        return true;
    }

    public override bool SetTree(BehaviourTree behaviourTree)
    {
        if (!base.SetTree(behaviourTree))
            return false;

        List<BehaviourNode> children = _children;
        if (children == null || children.Count <= 0)
            return false;

        foreach (BehaviourNode child in _children)
        {
            child.SetTree(_behaviourTree);
        }

        return true;
    }

    /// <summary>
    /// Searches direct children only and returns the first match; grandchildren are not searched.
    /// </summary>
    public override T GetNodeOfType<T>()
    {
        List<BehaviourNode> children = _children;
        if (children == null || children.Count <= 0)
            return null;

        foreach (BehaviourNode child in _children)
        {
            if (child is T t)
            {
                return t;
            }
        }

        return default;
    }
    
    /// <summary>
    /// Each child is cloned recursively into a fresh list, so the copy shares no children with the
    /// original. The clones are not yet wired to a tree, root or parent.
    /// </summary>
    public override BehaviourNode CloneNode()
    {
        NodeComposite baseClone = Instantiate(this);
        baseClone._children = new List<BehaviourNode>();
        foreach (BehaviourNode child in _children)
        {
            baseClone._children.Add(child.CloneNode());
        }
        return baseClone;
    }

    /// <summary>
    /// Rebuilds this node's own list from the RequiredFunctions of its direct children only, one
    /// level deep.
    /// </summary>
    public override List<AIFunctionType> UpdateRequiredFeatures()
    {
        requiredFunctions.Clear();
        List<BehaviourNode> children = _children;
        if (children == null || children.Count <= 0)
            return requiredFunctions;
        foreach (BehaviourNode child in _children)
        {
            ((IAIFunctions)this).AddRequiredFeatures(child.RequiredFunctions);
        }
        return requiredFunctions;
    }

    /// <summary>
    /// Returns the distinct union of this node's functions and those of all its descendants; for
    /// example, own [A] and a child with [A, B] give [A, B]. With no children, the field's list
    /// itself is returned, not a copy.
    /// </summary>
    public override List<AIFunctionType> GetRequiredFeatures()
    {
        List<BehaviourNode> children = _children;
        if (children == null || children.Count <= 0)
            return requiredFunctions;

        List<AIFunctionType> allFeatures = new List<AIFunctionType>();
        allFeatures.AddRange(requiredFunctions);
        foreach (BehaviourNode child in _children)
        {
            allFeatures.AddRange(child.GetRequiredFeatures());
        }
        allFeatures = allFeatures.Distinct().ToList();
        return allFeatures;
    }

    #endregion

    [SerializeField]
    protected List<BehaviourNode> _children = new List<BehaviourNode>();
}
