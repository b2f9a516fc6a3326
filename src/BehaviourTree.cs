/*
 * Runs a tree of BehaviourNodes on behalf of a controller, as a ScriptableObject. SetController
 * stores the controller and resets the tree, clearing queued commands. Evaluate ticks the root
 * only while the tree is Running and caches the final result. Commands are attached as children of
 * a NodeCommand found under the root, which is looked up lazily and cached. StartCommand re-arms a
 * finished tree so the attached commands run.
 */
using UnityEngine;

public abstract class BehaviourTree : ScriptableObject, IServiceLocatorComponent
{
    public ServiceLocator MyServiceLocator { get; set; }

    public bool IsExecutingCommand => _nodeCommand != null && _nodeCommand.IsExecutingCommand;

    [SerializeField] protected BehaviourNode _rootNode;

    protected BehaviourController _controller;

    public BehaviourNode RootNode => _rootNode;
    /// <summary>
    /// Reads through Controller, so it needs SetController to have been called first.
    /// </summary>
    public ObbeRelLogger.Logger Logger => Controller.Logger;
    public BehaviourController Controller => _controller;
    public NodeState TreeState { get; private set; }

    private NodeCommand _nodeCommand;

    public void SetController(BehaviourController controller)
    {
        _controller = controller;
        Initialize(true);
    }

    public NodeState Evaluate()
    {
        if (_rootNode == null)
            return NodeState.Failure;

        // After the root returns a non-Running state, later calls return that cached state without
        // ticking, until Initialize or StartCommand sets Running again.
        if (TreeState != NodeState.Running)
            return TreeState;

        TreeState = _rootNode.Evaluate();

        return TreeState;
    }

    protected virtual void Initialize(bool clearCommands = true)
    {
        // Set before the root check, so a tree with no root reports Running here even though
        // Evaluate returns Failure.
        TreeState = NodeState.Running;

        if (_rootNode == null)
            return;

        _rootNode.ResetNode(true);
        _rootNode.Initialize(this, _rootNode);

        if (clearCommands)
            ClearCommands();
    }

    public void AddCommand(BehaviourNode behaviourNode)
    {
        if (_rootNode == null)
            return;

        // The search runs only while nothing is cached. If the root holds no NodeCommand, the
        // command is dropped.
        if (_nodeCommand == null && !_rootNode.TryGetNodeOfType(out _nodeCommand))
            return;

        _nodeCommand.AttachChildNode(behaviourNode);
    }

    public void StartCommand()
    {
        // No restart happens while the command node is still running.
        if (_nodeCommand.NodeState == NodeState.Running)
            return;

        TreeState = NodeState.Running;
        _rootNode.ResetNode(true);
    }

    private void ClearCommands()
    {
        if (_rootNode == null)
            return;

        if (_nodeCommand == null && !_rootNode.TryGetNodeOfType(out _nodeCommand))
            return;

        _nodeCommand.RemoveAllChildrenNodes();
    }

    public void SendNotification(string notificationText, NotificationType notificationType, NPCInfo npcInfo = null)
    {
        if (_controller == null)
            return;

        _controller.SendNotification(notificationText, notificationType, npcInfo);
    }

    public void SetRootData(NodeDataType nodeDataType, object data)
    {
        if (_rootNode == null)
            return;

        _rootNode.SetData(nodeDataType, data);
    }

    /// <summary>
    /// Keeps queued commands by default, unlike SetController, which clears them.
    /// </summary>
    public void ResetBehaviourTree(bool clearCommands = false)
    {
        Initialize(clearCommands);
    }
}
