/*
 * Switches the controller's maintenance mode to a configured state in a single evaluation. It then
 * raises OnMaintenanceModeChanged with the play-animation flag and resets the root node so the
 * tree restarts under the new mode.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Task Maintenance Mode", menuName = "ScriptableObjects/AI Behaviour/Task/Maintenance Mode")]

public class TaskMaintenanceMode : NodeTask
{

    /// <summary>
    /// Serialized so an asset can set the target state; SetupNode overrides it.
    /// </summary>
    [SerializeField]
    bool _stateToSet;

    AIController _aiController;
    float        _startTime;
    bool         _playAnimation;

    public void SetupNode(bool stateToSet, bool canInterruptByFail = false, List<AIFunctionType> requiredFeatures = null, bool playAnimation = true)
    {
        _stateToSet            = stateToSet;
        _canInterruptByFailure = canInterruptByFail;

        _playAnimation = playAnimation;

        if (requiredFeatures != null)
            requiredFunctions = requiredFeatures;

        _isInitializedByNodeCreator = true;
    }

    protected override void OnStart()
    {
        TryGetRootData(NodeDataType.AIController, out _aiController);
    }

    protected override void OnStop()
    {
        _isInitializedByNodeCreator = false;

        // The animation change happens on stop and defaults to the docking-station animation.
        if (TryGetRootData(NodeDataType.AIController, out AIController controller))
            controller.ChangeAnimation(_animationType == AIAnimationType.Unknown ? AIAnimationType.DockingStation : _animationType);
    }

    protected override NodeState OnEvaluate()
    {
        if (_aiController == null)
            return NodeState.Failure;

        // Already in the requested state: succeed without firing the event or resetting the tree.
        if (_aiController.IsInMaintenanceMode == _stateToSet)
            return NodeState.Success;

        _aiController.IsInMaintenanceMode = _stateToSet;

        _aiController.OnMaintenanceModeChanged?.Invoke(_aiController.IsInMaintenanceMode, _playAnimation);

        _rootNode.ResetNode();

        return NodeState.Success;
    }
}
