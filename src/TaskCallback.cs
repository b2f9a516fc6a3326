/*
 * A leaf task that runs a supplied action once per evaluation and then succeeds, or fails when no
 * action was set. After success, Evaluate returns the cached result until the node is reset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Task Callback", menuName = "ScriptableObjects/AI Behaviour/Task/Callback")]
public class TaskCallback : NodeTask
{
    private Action _callback;

    public void Initialize(Action callback, List<AIFunctionType> requiredFeatures = null)
    {
        _callback = callback;
        if(requiredFeatures != null)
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
        if (_callback == null)
            return NodeState.Failure;

        _callback.Invoke();
        return NodeState.Success;
    }
}
