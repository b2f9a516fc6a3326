/*
 * Turns the AI's transform toward a target position around the vertical axis, a little each
 * evaluation, and succeeds once the remaining angle is within a tolerance. The target comes from
 * the callback set in SetupNode. OnStop clears that callback, so a rerun without SetupNode fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TaskRotateTowards : NodeTask {

    /// <summary>
    /// Serialized defaults; SetupNode overrides both.
    /// </summary>
    [SerializeField]
    float _rotationSpeed   = 2f;
    [SerializeField]
    float _minAngleToAccept = 0.1f;

    Transform      _aiTransform;

    Func<Vector3?> _getTargetPosition;

    public void SetupNode(Func<Vector3?>          getTargetPosition,
                          AIAnimationType         animationType,
                          float                   rotationSpeed        = 2f,
                          float                   minAngleToAccept     = 0.1f,
                          bool                    canInterruptByFailure = true,
                          List<AIFunctionType>    requiredFeatures      = null)
    {
        _getTargetPosition     = getTargetPosition;
        _rotationSpeed         = rotationSpeed;
        _minAngleToAccept      = minAngleToAccept;
        _canInterruptByFailure = canInterruptByFailure;
        _animationType        = animationType;


        if (requiredFeatures != null)
            requiredFunctions = requiredFeatures;

        _isInitializedByNodeCreator = true;
    }

    protected override void OnStart()
    {
        TryGetRootData(NodeDataType.AITransform, out _aiTransform);

        var debugString = "Starting TaskRotateTowards";

        Logger.Log(LogType.Log, "Task: Rotate Towards", this, debugString);

        if (TryGetRootData(NodeDataType.AIController, out AIController controller))
            controller.ChangeAnimation(_animationType == AIAnimationType.Unknown ? AIAnimationType.Walk : _animationType);
    }

    protected override void OnStop()
    {
        _getTargetPosition = null;
        _isInitializedByNodeCreator = false;
    }

    protected override NodeState OnEvaluate()
    {
        // Fails when required functions are locked; the log lists each required function on its
        // own line.
        if (!AreRequiredFunctionsUnlocked) {
            Logger.Log(LogType.Error, "Task: Rotate Towards", this, 
                "Required functions are not unlocked in TaskRotateTowards," + RequiredFunctions.Aggregate("", (functions, functionType) => functions + $"- {functionType}\n"));
            return NodeState.Failure;
        }

        if (_aiTransform == null) {
            Logger.Log(LogType.Error, "Task: Rotate Towards", this, 
                "AI Transform is null in TaskRotateTowards");
            return NodeState.Failure;
        }

        if (_getTargetPosition == null) {
            Logger.Log(LogType.Error, "Task: Rotate Towards", this, 
                "Target Transform is null in TaskRotateTowards");
            return NodeState.Failure;
        }

        var targetPosition = _getTargetPosition();

        if(targetPosition == null)
            return NodeState.Failure;

        // The target's height is replaced with the AI's own, so the direction lies in the
        // horizontal plane and the AI only yaws.
        var direction = new Vector3(targetPosition.Value.x, _aiTransform.position.y,targetPosition.Value.z) - _aiTransform.position;
        var desiredRotation = Quaternion.LookRotation(direction.normalized);
        // Slerp moves a fraction rotationSpeed × deltaTime of the remaining angle, e.g. 2 × 0.02 =
        // 0.04, so 4% per tick. The angle therefore shrinks geometrically rather than reaching
        // zero in a fixed time.
        _aiTransform.rotation = Quaternion.Slerp(_aiTransform.rotation, desiredRotation, _rotationSpeed * Time.deltaTime);

        // Quaternion.Angle is in degrees, so the default accepts a remaining error of 0.1°.
        if (Quaternion.Angle(desiredRotation, _aiTransform.rotation) > _minAngleToAccept) 
            return NodeState.Running;

        return NodeState.Success;
    }
}
