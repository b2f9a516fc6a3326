/*
 * Behaviour-tree task that sets the enabled flag of every collider in a list to one stored state
 * and reports success. SetupNode supplies the list and the state and marks the node as set up by
 * the node creator.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Toggle Colliders", menuName = "ScriptableObjects/AI Behaviour/Task/Toggle Colliders")]
public class TaskToggleColliders : NodeTask
{
    List<Collider> _collidersToToggle;
    bool _state;

    public void SetupNode(List<Collider> collidersToToggle, bool state,  bool canInterruptByFail = true, List<AIFunctionType> requiredFeatures = null)
    {
        _state = state;
        _collidersToToggle = collidersToToggle;
        _canInterruptByFailure = canInterruptByFail;
        if (requiredFeatures != null)
            requiredFunctions = requiredFeatures;
        _isInitializedByNodeCreator = true;
    }

    protected override void OnStart()
    {
    }

    protected override void OnStop()
    {
    }

    protected override NodeState OnEvaluate()
    {
        // A null or empty list still yields Success, so this task never fails the tree.
        if (_collidersToToggle == null || _collidersToToggle.Count <= 0)
            return NodeState.Success;

        ToggleColliders(_state);
        return NodeState.Success;
    }

    void ToggleColliders(bool state)
    {
        if (_collidersToToggle == null || _collidersToToggle.Count <= 0)
            return;

        foreach (var c in _collidersToToggle)
        {
            c.enabled = state;
        }
    }
}
