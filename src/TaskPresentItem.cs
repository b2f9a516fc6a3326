/*
 * Presents a held item. While running, it drops the item once, enables a set of target colliders
 * once, and then either waits a fixed time or polls a condition callback. OnStart resets the
 * per-run flags and start time, picks an idle animation and can switch on temporary maintenance
 * mode, which OnStop switches off again.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Task Present Item", menuName = "ScriptableObjects/AI Behaviour/Task/Present Item")]
public class TaskPresentItem : NodeTask {

    /// <summary>
    /// A negative value selects the condition-callback mode in OnEvaluate instead of a timed wait.
    /// </summary>
    [SerializeField]
    float _waitTime;

    float _startTime;

    bool _turnOnTemporaryMaintenanceMode;
    AIController _aiController;

    List<Collider> _targetColliders;
    System.Func<bool> _conditionCheck;
    System.Action _onItemPutDown;


    private bool _itemDropped;
    private bool _collidersEnabled;

    private AIInteraction _aiInteraction;

    public void SetupNode(float        waitTime,
        System.Action onItemPutDown,
        List<Collider> targetColliders,
        bool canInterruptByFail = false,
        List<AIFunctionType> requiredFeatures = null,
        bool turnOnTemporaryMaintenanceMode = false,
        System.Func<bool> conditionCheck = null)
    {
        _waitTime = waitTime;
        _targetColliders = targetColliders;
        _canInterruptByFailure = canInterruptByFail;
        _turnOnTemporaryMaintenanceMode = turnOnTemporaryMaintenanceMode;
        _conditionCheck = conditionCheck;
        _onItemPutDown = onItemPutDown;

        if (requiredFeatures != null)
            requiredFunctions = requiredFeatures;

        _isInitializedByNodeCreator = true;
    }

    protected override void OnStart()
    {
        _startTime = Time.time;
        _itemDropped = false;
        _collidersEnabled = false;

        // Without a controller the interaction isn't created here, and the animation and
        // maintenance-mode steps are skipped.
        if (!TryGetRootData(NodeDataType.AIController, out _aiController))
            return;

        // The idle animation is applied only when movement is unlocked and the controller can
        // leave the walk animation.
        if (_aiController.AreFunctionsUnlocked(AIFunctionType.Movement) && _aiController.CanChangeFromAnimation(AIAnimationType.Walk))
            _aiController.ChangeAnimation(_animationType == AIAnimationType.Unknown ? AIAnimationType.Idle : _animationType);

        if (_turnOnTemporaryMaintenanceMode)
            SetMaintenanceModeState(true);

        _aiInteraction = new AIInteraction(_behaviourTree.Controller.MyServiceLocator);
    }

    protected override void OnStop()
    {
        _isInitializedByNodeCreator = false;

        if (_aiController == null)
            return;

        if (_turnOnTemporaryMaintenanceMode)
            if (_aiController.IsInTemporaryMaintenanceMode)
                SetMaintenanceModeState(false);
    }

    protected override NodeState OnEvaluate()
    {
        TryDropItem();

        TryEnableColliders();

        // The comparison is strictly greater: with _waitTime 2 and a start at 10.0, time 12.0
        // still returns Running and 12.1 succeeds.
        if (_waitTime >= 0f)
        {
            if (!(Time.time - _startTime > _waitTime))
                return NodeState.Running;
            return NodeState.Success;
        }

        // In condition mode, _onItemPutDown also fires when the condition is met, in addition to
        // the call after a successful drop. With no condition the node stays Running.
        if (_conditionCheck != null)
        {
            var conditionMet = _conditionCheck() ? NodeState.Success : NodeState.Running;
            if (conditionMet == NodeState.Success)
                _onItemPutDown?.Invoke();

            return conditionMet;
        } else
            return NodeState.Running;
    }

    void TryDropItem()                                                                                                                                          //NotOnStart -> Causes issues with animations
    {
        if (_itemDropped)
            return;

        if (_aiInteraction == null)
            return;

        // Repeated each tick until a drop succeeds; the rigidbody properties are left unchanged.
        _itemDropped = _aiInteraction.TryDropItem(changeRigidbodyProperties: false);

        if (_itemDropped)
            _onItemPutDown?.Invoke();
    }

    void SetMaintenanceModeState(bool state)
    {
        if (_aiController == null)
            return;

        // Temporary mode is never turned on while the worker is already in full
        // maintenance mode.
        if (state && _aiController.IsInMaintenanceMode)
            return;

        // Skipping an unchanged state keeps OnTemporaryMaintenanceModeChanged from firing twice.
        if (_aiController.IsInTemporaryMaintenanceMode == state)
            return;

        _aiController.IsInTemporaryMaintenanceMode = state;

        _aiController.OnTemporaryMaintenanceModeChanged?.Invoke(state);
    }
    
    void TryEnableColliders()
    {
        if (_collidersEnabled)
            return;

        // A null list leaves the flag unset, so the check repeats every tick. Null entries are
        // skipped, and the flag is set after one pass.
        if (_targetColliders == null)
            return;

        foreach (var targetCollider in _targetColliders)
        {
            if (targetCollider == null)
                continue;

            if(!targetCollider.enabled)
                targetCollider.enabled = true;
        }

        _collidersEnabled = true;
    }
}
