/*
 * Reports whether the agent is within the root's minimum interaction distance of the destination
 * its parent node supplies, returning Running until it is close enough.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Task Distance", menuName = "ScriptableObjects/AI Behaviour/Task/Distance")]
public class TaskDistance : NodeTask
{

    float _minDistance;

    Transform _self;
    Vector3   _target;

    protected override void OnStart()
    {
        _ = _rootNode.TryGetRootData(NodeDataType.MinInteractionDistance, out _minDistance);
        _ = _rootNode.TryGetRootData(NodeDataType.Transform, out _self);
    }

    protected override void OnStop()
    {
    }

    protected override NodeState OnEvaluate()
    {
        if (!Parent.TryGetParentData(NodeDataType.Destination, out _target))
            return NodeState.Failure;
        // A destination whose magnitude is infinite is treated as unusable, so the node fails
        // instead of measuring it.
        if (float.IsInfinity(Mathf.Abs(_target.magnitude)))
            return NodeState.Failure;

        return Vector3.Distance(_self.position, _target) <= _minDistance ? NodeState.Success : NodeState.Running;
    }
}
