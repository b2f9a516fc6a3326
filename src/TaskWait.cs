/*
 * Behaviour-tree task that returns Running until a wait time has passed or, when the wait time is
 * negative, until an optional condition returns true. On start it can switch the controller to
 * Idle or a set animation and turn on temporary maintenance mode, which OnStop turns off again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Task Wait", menuName = "ScriptableObjects/AI Behaviour/Task/Wait")]
public class TaskWait : NodeTask
{
    [SerializeField] float _waitTime;
    float _startTime;

    bool _turnOnTemporaryMaintenanceMode;

    AIController _aiController;
    Func<bool> _conditionCheck;

    public void SetupNode(float waitTime, bool canInterruptByFail = false, List<AIFunctionType> requiredFeatures = null, bool turnOnTemporaryMaintenanceMode = false, Func<bool> conditionCheck = null)
    {
        _waitTime = waitTime;
        _canInterruptByFailure = canInterruptByFail;
        _turnOnTemporaryMaintenanceMode = turnOnTemporaryMaintenanceMode;
        _conditionCheck = conditionCheck;

        if (requiredFeatures != null)
            requiredFunctions = requiredFeatures;

        _isInitializedByNodeCreator = true;
    }

    protected override void OnStart()
    {
        _startTime = Time.time;

        if (!TryGetRootData<AIController>(NodeDataType.AIController, out _aiController)) return;

        // The animation changes only when movement is unlocked and the controller allows leaving
        // Walk.
        if (_aiController.AreFunctionsUnlocked(AIFunctionType.Movement) && _aiController.CanChangeFromAnimation(AIAnimationType.Walk))
            _aiController.ChangeAnimation(_animationType == AIAnimationType.None ? AIAnimationType.Idle : _animationType);

        if (_turnOnTemporaryMaintenanceMode)
            SetMaintenanceModeState(true);
    }

    protected override void OnStop()
    {
        _isInitializedByNodeCreator = false;

        if (_aiController == null) return;

        if (_turnOnTemporaryMaintenanceMode && _aiController.IsInTemporaryMaintenanceMode)
            SetMaintenanceModeState(false);
    }

    protected override NodeState OnEvaluate()
    {
        // Worked case: with a wait time of 2 and a start at 10, a time of 12 still gives Running
        // because the comparison is strict, while 12.1 gives Success.
        if (_waitTime >= 0)
        {
            if (Time.time - _startTime > _waitTime)
                return NodeState.Success;

            return NodeState.Running;
        }

        if (_conditionCheck != null)
            if (_conditionCheck.Invoke())
                return NodeState.Success;
            else
                return NodeState.Running;

        // A negative wait time with no condition never finishes on its own.
        return NodeState.Running;
    }

    void SetMaintenanceModeState(bool state)
    {
        if (_aiController == null) return;

        // When regular maintenance mode is already on, temporary mode is not turned on as well.
        if (state && _aiController.IsInMaintenanceMode) return;

        // Skips both the change and the event when the state already matches, so listeners hear
        // only real transitions.
        if (_aiController.IsInTemporaryMaintenanceMode == state) return;

        _aiController.IsInTemporaryMaintenanceMode = state;
        _aiController.OnTemporaryMaintenanceModeChanged?.Invoke(state);
    }

}
