/*
 * Drives one behaviour tree from a Unity component: on Awake it binds the tree to itself and puts
 * the warehouse, upgrade and AI controller services into the tree's root data. Each frame it
 * evaluates the tree only while the AI controller allows commands, is not animating, and the tree
 * is running. Other code queues command nodes through AddCommand, and nodes call back here for
 * notifications and unlock checks.
 */
using ObbeRelLogger;
using JetBrains.Annotations;
using UnityEngine;

public class BehaviourController : MonoBehaviour, IServiceLocatorComponent, ILogger
{
    #region Fields

    [SerializeField]
    private BehaviourTree _behaviourTree;

    #endregion

    #region Properties

    [field: ServiceLocatorComponent, CanBeNull]
    public ObbeRelLogger.Logger Logger { get; set; }

    [ServiceLocatorComponent]
    protected NotificationsSystem _notificationsSystem;

    [ServiceLocatorComponent]
    protected WarehouseManager _warehouseManager;

    [ServiceLocatorComponent]
    protected AIUpgradeManager _aiUpgradeManager;

    [ServiceLocatorComponent]
    protected AIController _aiController;

    public ServiceLocator MyServiceLocator { get; set; }

    public bool CanExecuteCommand => _aiController != null && _aiController.CanExecuteCommand;

    #endregion

    #region UnityFunctions

    private void Awake()
    {
        ((ILogger)this).TryRegisterLogger();
        if (_behaviourTree == null)
            return;

        _behaviourTree.SetController(this);
        // Nodes look these services up in root data through TryGetRootData. If a field is still
        // null here, null is stored and those lookups return false.
        _behaviourTree.SetRootData(NodeDataType.WarehouseManager, _warehouseManager);
        _behaviourTree.SetRootData(NodeDataType.AIUpgradeManager, _aiUpgradeManager);
        _behaviourTree.SetRootData(NodeDataType.AIController, _aiController);
    }

    private void Update()
    {
        // CanExecuteCommand also covers a null _aiController, so the AnimatedNow read on the next
        // check cannot hit a null reference.
        if (!CanExecuteCommand)
            return;

        if (_aiController.AnimatedNow)
            return;

        if (_behaviourTree == null)
            return;

        if (_behaviourTree.TreeState != NodeState.Running)
            return;

        _behaviourTree.Evaluate();
    }

    #endregion

    public BehaviourTree BehaviourTree => _behaviourTree;
    public bool IsExecutingCommand => _behaviourTree != null && _behaviourTree.IsExecutingCommand;

    #region Methods

    /// <summary>
    /// Passing finalCommand false queues the node without starting it, so several commands can be
    /// queued before the last call starts them.
    /// </summary>
    public void AddCommand(BehaviourNode behaviourNode, bool finalCommand = true)
    {
        if (this._behaviourTree == null)
            return;

        this._behaviourTree.AddCommand(behaviourNode);

        if (finalCommand)
            this.StartCommand();
    }

    private void StartCommand()
    {
        if (_behaviourTree == null)
            return;

        _behaviourTree.StartCommand();
    }

    public void SendNotification(string message, NotificationType notificationType, NPCInfo npcInfo)
    {
        if (_notificationsSystem == null)
            return;

        _notificationsSystem.SendSideNotification(message, notificationType, npcInfo);
    }

    public bool AreFunctionsUnlocked(params AIFunctionType[] functionTypes)
    {
        // With no upgrade manager every function counts as locked, so BehaviourNode.Evaluate fails
        // every node, even one with no required functions.
        if (_aiUpgradeManager == null)
            return false;

        return _aiUpgradeManager.AreFunctionsUnlocked(false, functionTypes);
    }

    public void ResetBehaviourTree(bool clearCommands = false)
    {
        if (_behaviourTree == null)
            return;

        _behaviourTree.ResetBehaviourTree(clearCommands);
    }

    #endregion
}
