/*
 * A leaf task that, when it starts, plays an animation on the root's AI controller. When
 * evaluated, it shows its message through the Unity log, the tree's notifications or both, then
 * succeeds.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Task Debug", menuName = "ScriptableObjects/AI Behaviour/Task/Debug")]
public class TaskDebug : NodeTask
{
    [SerializeField]
    private string _message = string.Empty;
    [SerializeField]
    private bool _showLogs = false;
    [SerializeField]
    private bool _showNotifications = false;
    [SerializeField]
    private bool _showAsDialogue = false;
    [SerializeField]
    private NotificationType _notificationType;
    private NPCInfo _npcInfo;

    /// <summary>
    /// showNotifications defaults to true here, while the serialized field defaults to false. A
    /// requiredFeatures list passed in replaces the node's own list.
    /// </summary>
    public void SetupNode(AIAnimationType animationType, string message = "", bool showLogs = false, bool showNotifications = true, bool showAsDialogue = false, NotificationType notificationType = NotificationType.Information, bool canInterruptByFail = false, List<AIFunctionType> requiredFeatures = null)
    {
        this._showLogs = showLogs;
        this._showNotifications = showNotifications;
        this._showAsDialogue = showAsDialogue;
        this._notificationType = notificationType;
        this._message = message;
        _canInterruptByFailure = canInterruptByFail;
        _animationType = animationType;
        if (requiredFeatures != null)
            requiredFunctions = requiredFeatures;
        _isInitializedByNodeCreator = true;
    }

    protected override void OnStart()
    {
        if (TryGetRootData(NodeDataType.AIController, out AIController aiController))
        {
            aiController.ChangeAnimation(_animationType, 1);
        }
    }
    
    protected override void OnStop()
    {
        _isInitializedByNodeCreator = false;
    }

    protected override NodeState OnEvaluate()
    {
        ShowDebugMessage(_message, _notificationType);
        return NodeState.Success;
    }

    private void ShowDebugMessage(string message, NotificationType notificationType)
    {
        if (string.IsNullOrEmpty(message))
            return;
        // This check passes during OnEvaluate because Evaluate stores the new state only after
        // OnEvaluate returns.
        if (NodeState != NodeState.Running)
            return;
        
        if(_showLogs)
            Debug.Log(message);
        if (!_showNotifications || _behaviourTree == null)
            return;
        if (_showAsDialogue)
        {
            // If the root holds no NpcInfo, TryGetRootData resets _npcInfo to null, and the
            // notification is sent with a null NPCInfo, as in the non-dialogue branch.
            TryGetRootData(NodeDataType.NpcInfo, out _npcInfo);
            _behaviourTree.SendNotification(message, notificationType, _npcInfo);
        }
        else
            _behaviourTree.SendNotification(message, notificationType, null);
    }
}
