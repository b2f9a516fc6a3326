using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Task is an execution node. Those create new commands or interrupt execution of others.<br/>
/// Task can't have any children.
/// </summary>
public abstract class NodeTask : BehaviourNode
{
    protected AIAnimationType _animationType;

    public override List<AIFunctionType> UpdateRequiredFeatures()
    {
        // This returns the node's own list as it is; a leaf has nothing to merge.
        return RequiredFunctions;
    }
    
    public override void SetParent()
    {
        return;
    }

    public override bool AttachChildNode(BehaviourNode nodeToAttach)
    {
        return false;
    }

    public override bool ReplaceChildNode(BehaviourNode nodeToReplace, BehaviourNode newNode)
    {
        return false;
    }

    public override bool RemoveChildNode(BehaviourNode nodeToRemove, bool destroyNode = true)
    {
        return false;
    }

    public override bool RemoveAllChildrenNodes()
    {
        return false;
    }
}
