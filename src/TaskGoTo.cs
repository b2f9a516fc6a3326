/*
 * Moves the agent with the RichAI pathfinding component toward a goal and succeeds on arrival. The
 * goal comes from a followed Transform, else a position callback, else the tree's Destination
 * data; FindNewDestination writes it into RichAI and starts a path search. OnStart pulls RichAI,
 * Seeker and controller settings from the root data, OnEvaluate polls arrival each tick, and a
 * Seeker path error sets the shared _nodeState to Failure. Stopping resets everything, so the next
 * OnStart fetches the components again and, unless SetupNode runs again, reads distance and speed
 * from root data.
 */
using System;
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "Task Go To", menuName = "ScriptableObjects/AI Behaviour/Task/Go To")]

public class TaskGoTo : NodeTask
{

    RichAI   _richAI;
    Seeker   _seeker;
    Transform _target;
    float          _minInteractionDistance = 2f;
    float          _maxSpeed               = 1f;
    Vector3        _destination            = Vector3.zero;
    bool           _hasTarget;
    Func<Vector3?> _getTargetPosition;
    bool           _hasDestination;


    public void SetupNode(
        AIAnimationType                                animationType, Func<Vector3?> getTargetPosition, Transform target = null, float maxSpeed = 5f,
        float                                          minInteractionDistance = 2f, bool canInterruptByFail = true, List<AIFunctionType> requiredFeatures = null)
    {
        _getTargetPosition = getTargetPosition;

        _hasTarget = target != null;

        if (requiredFeatures != null)
            requiredFunctions = requiredFeatures;

        _canInterruptByFailure = canInterruptByFail;

        if (_hasTarget)
            _target = target;

        // The callback is probed here only to decide whether it can serve as the goal;
        // FindNewDestination calls it again and uses that fresh value.
        if (_getTargetPosition != null)
        {
            var destination = _getTargetPosition();
            if (destination != null)
            {
                _destination    = destination.Value;
                _hasDestination = true;
            }
        }
        else
            _hasDestination = false;

        _animationType        = animationType;
        _maxSpeed             = maxSpeed;
        _minInteractionDistance = minInteractionDistance;

        _isInitializedByNodeCreator = true;
    }

    protected override void OnStart()
    {

        if (_richAI == null)
            TryGetRootData(NodeDataType.RichAI, out _richAI);

        if (_richAI == null)
        {
            Logger.Log(LogType.Error, "Task: Go To", this, "RichAI is null in TaskGoTo");
            return;
        }

        if (TryGetRootData(NodeDataType.Seeker, out _seeker))
            _seeker.pathCallback += OnPathComplete;

        // If a search is pending or a path is still being followed, setup and a new search are
        // skipped so the current movement carries on.
        if (_richAI.pathPending)
            return;
        if (_richAI.hasPath && !_richAI.reachedEndOfPath) return;

        // A creator-set distance wins; otherwise the root's MinInteractionDistance is used, and if
        // that is absent the field keeps its current value.
        if (_isInitializedByNodeCreator)
            _richAI.endReachedDistance = _minInteractionDistance;
        else if (TryGetRootData(NodeDataType.MinInteractionDistance, out _minInteractionDistance))
            _richAI.endReachedDistance = _minInteractionDistance;

        if (!_isInitializedByNodeCreator && TryGetRootData(NodeDataType.AIController, out AIController controller))
            _maxSpeed = controller.DefaultMovementSpeed;

        if (TryGetRootData(NodeDataType.AIController, out controller))
            controller.ChangeAnimation(_animationType == AIAnimationType.Unknown ? AIAnimationType.Walk : _animationType);

        _richAI.maxSpeed = _maxSpeed;

        FindNewDestination();
    }

    void OnPathComplete(Path path)
    {
        if (!path.error)
            return;
        Logger.Log(LogType.Error, "Task: Go To", this, "Path error: " + path.errorLog);

        // OnEvaluate returns any non-Running state unchanged, so this failure is reported on the
        // next tick.
        _nodeState = NodeState.Failure;
    }

    protected override void OnStop()
    {
        OnReset();
    }

    protected override NodeState OnEvaluate()
    {
        if (_nodeState != NodeState.Running)
            return _nodeState;

        if (_richAI == null)
        {
            _nodeState = NodeState.Failure;
            return _nodeState;
        }

        if (_richAI.pathPending)
        {
            _nodeState = NodeState.Running;
            return _nodeState;
        }

        // A followed Transform may move, so its position is re-read and a path search restarted on
        // every evaluation.
        if (_hasTarget)
            FindNewDestination();

        if (_richAI.reachedEndOfPath)
        {
            _nodeState = NodeState.Success;
            return _nodeState;
        }

        // Straight-line check: position (0,0,0) and destination (1.5,0,1) give about 1.80, which
        // succeeds with the default distance of 2.
        var distance = Vector3.Distance(_richAI.position, _richAI.destination);

        if (_richAI.hasPath && distance <= _minInteractionDistance)
        {
            _nodeState = NodeState.Success;
            return _nodeState;
        }

        _nodeState = NodeState.Running;
        return _nodeState;
    }

    protected override void OnReset()
    {
        if (_richAI == null)
            return;

        _richAI.SetPath(null);
        _richAI.canSearch = false;
        _richAI           = null;

        _minInteractionDistance = 1f;
        _maxSpeed = 1f;
        _destination = Vector3.zero;
        _hasTarget        = false;
        _hasDestination   = false;
        _target        = null;

        // With the creator flag cleared, a reused node falls back to root data and the
        // controller's default speed on its next start.
        _isInitializedByNodeCreator = false;

        // Removes the handler that OnStart adds, so the callback doesn't stack across runs.
        if (_seeker != null)
            _seeker.pathCallback -= OnPathComplete;
    }

    void FindNewDestination()
    {
        if (_richAI == null)
            return;

        if (_hasTarget) {
            _destination        = _target.position;
            _richAI.destination = _destination;
            _richAI.canSearch   = true;
            _richAI.SearchPath();
        }
        else if (_hasDestination)
        {
            var destination = _getTargetPosition();
            if (destination == null) {
                _nodeState = NodeState.Failure;
                return;
            }

            _richAI.destination = destination.Value;
            _richAI.canSearch   = true;
            _richAI.SearchPath();
        }
        else {
            if(!TryGetData(NodeDataType.Destination, out _destination, this))
            {
                _nodeState = NodeState.Failure;
                return;
            }

            _richAI.destination = _destination;
            _richAI.canSearch   = true;
            _richAI.SearchPath();
        }
    }
}
