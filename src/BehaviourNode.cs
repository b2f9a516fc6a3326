/*
 * Base of every behaviour-tree node, held as a ScriptableObject that CloneNode copies with
 * Instantiate. Each node links to its tree, its root and its parent, and Initialize spreads these
 * down a subtree through the overridable SetParent, SetTree and SetRoot. Each node also has its
 * own data dictionary, which other nodes read either by walking up parents or straight from the
 * root. Evaluate wraps the subclass hooks: it fails the node while commands are blocked or
 * functions are locked, and otherwise runs OnStart once, OnEvaluate on each call, and OnStop when
 * the result is Success or Failure.
 */
using System.Collections.Generic;
using System.Linq;
using ObbeRelLogger;
using UnityEngine;

public abstract class BehaviourNode : ScriptableObject, IServiceLocatorComponent, IAIFunctions, IRequiredAIFunctions
{
    #region Fields

    protected NodeState _nodeState;
    /// <summary>
    /// Keys are per node: SetData writes into this dictionary, while SetParentData and SetRootData
    /// write into another node's dictionary.
    /// </summary>
    private Dictionary<NodeDataType, object> Data { get; set; } = new Dictionary<NodeDataType, object>();

    protected BehaviourTree _behaviourTree;
    protected BehaviourNode _rootNode;
    protected bool _isInitializedByNodeCreator;

    private bool _isInitialized;

    [SerializeField]
    protected List<AIFunctionType> requiredFunctions = new List<AIFunctionType>();

    /// <summary>
    /// Read by sequence and command parents. A failing child with this set ends the parent early;
    /// otherwise the failure counts as success and the parent moves on.
    /// </summary>
    [SerializeField]
    protected bool _canInterruptByFailure = true;

    #endregion

    #region Properties

    public NodeState NodeState => _nodeState;

    protected ObbeRelLogger.Logger Logger => _behaviourTree.Logger;

    public bool CanInterruptByFailure => _canInterruptByFailure;
    public List<AIFunctionType> RequiredFunctions { get => requiredFunctions; set => requiredFunctions = value; }
    public bool AreRequiredFunctionsUnlocked
    {
        get
        {
            if (_behaviourTree == null)
                return false;
            if (_behaviourTree.Controller == null)
                return false;
            return _behaviourTree.Controller.AreFunctionsUnlocked(this.RequiredFunctions.ToArray());
        }
    }

    public ServiceLocator MyServiceLocator { get; set; }
    public BehaviourNode Parent { get; protected internal set; }

    #endregion

    #region Methods
    
    public virtual bool SetRoot(BehaviourNode rootNode)
    {
        if (rootNode == null)
        {
            Debug.LogError("Root node is null in node " + name);
            return false;
        }
        _rootNode = rootNode;
        return true;
    }

    public virtual bool SetTree(BehaviourTree behaviourTree)
    {
        if (behaviourTree == null)
        {
            Debug.LogError("Root node is null in node " + name);
            return false;
        }
        _behaviourTree = behaviourTree;
        return true;
    }

    public virtual T GetNodeOfType<T>() where T : BehaviourNode
    {
        return default;
    }

    public virtual bool TryGetNodeOfType<T>(out T node) where T : BehaviourNode
    {
        node = GetNodeOfType<T>();
        return node != null;
    }

    /// <summary>
    /// resetSelf is ignored here, so a leaf node always resets. Composites and decorators override
    /// this and call it only when resetSelf is true.
    /// </summary>
    public virtual void ResetNode(bool resetSelf = false)
    {
        _isInitialized = false;
        _nodeState = NodeState.Running;
        OnReset();
    }

    #endregion

    #region DataSetGet
    
    /// <summary>
    /// Fills the Parent links below this node, then pushes the tree and root down the subtree. This
    /// node's own Parent is left as it is.
    /// </summary>
    public void Initialize(BehaviourTree behaviourTree, BehaviourNode rootNode)
    {
        // Setting up tree.
        if (behaviourTree == null)
            return;
        if (rootNode == null)
            return;
        _behaviourTree = behaviourTree;
        _rootNode = rootNode;
        this.SetParent();
        this.SetTree(_behaviourTree);
        this.SetRoot(_rootNode);
    }

    public void SetData(NodeDataType key, object value) => Data[key] = value;

    public bool SetParentData(NodeDataType key, object value)
    {
        if (Parent == null)
            return false;

        Parent.Data[key] = value;
        return true;
    }

    public bool SetRootData(NodeDataType key, object value)
    {
        if (_rootNode == null)
            return false;

        _rootNode.Data[key] = value;
        return true;
    }

    /// <summary>
    /// Walks from startNode up the Parent chain and stops at the first node that holds the key, so
    /// a nearer node's value hides an ancestor's. For example, a destination set on a decorator is
    /// found by a task two levels below it. The stored value is cast to T, which throws if the type
    /// differs.
    /// </summary>
    protected static bool TryGetData<T>(NodeDataType key, out T data, BehaviourNode startNode)
    {
        data = default;

        if (startNode.Data.TryGetValue(key, out object value))
            data = (T)value;
        else
            return startNode.Parent != null && TryGetData(key, out data, startNode.Parent);

        return data != null;
    }

    public bool TryGetParentData<T>(NodeDataType key, out T data)
    {
        data = default;
        if (_rootNode == null)
            return false;

        if (_rootNode.Data.TryGetValue(key, out object value))
            data = (T)value;

        return data != null;
    }

    /// <summary>
    /// Looks only in the root's dictionary, the one BehaviourController.Awake fills. A missing key
    /// or a stored null returns false, with data set to default.
    /// </summary>
    public bool TryGetRootData<T>(NodeDataType key, out T data)
    {
        data = default;
        if (_rootNode == null)
            return false;

        if (_rootNode.Data.TryGetValue(key, out object value))
            data = (T)value;

        return data != null;
    }

    protected void ClearData(NodeDataType key) => Data.Remove(key, out _);

    #endregion

    #region Methods

    /// <summary>
    /// The controller and unlock checks run before the cached-state check, so even a finished node
    /// reports Failure while commands are blocked or its functions are locked.
    /// </summary>
    public NodeState Evaluate()
    {
        if (!_behaviourTree.Controller.CanExecuteCommand)
        {
            _nodeState = NodeState.Failure;
            return _nodeState;
        }

        if (!_behaviourTree.Controller.AreFunctionsUnlocked(this.RequiredFunctions.ToArray()))
        {
            _nodeState = NodeState.Failure;
            return _nodeState;
        }

        // A node that already succeeded or failed returns that result without running again until
        // ResetNode puts it back to Running.
        if (_nodeState != NodeState.Running)
            return _nodeState;

        if (!_isInitialized)
        {
            this.OnStart();
            _isInitialized = true;
        }

        // _nodeState is still Running while OnEvaluate runs. The hooks may set it themselves, but
        // the returned value overwrites it.
        _nodeState = this.OnEvaluate();
        switch (_nodeState)
        {
            case NodeState.Success:
            case NodeState.Failure:
                this.OnStop();
                break;
        }

        return _nodeState;
    }

    public virtual bool AttachChildNode<T>(T parentNode, BehaviourNode nodeToAttach) where T : BehaviourNode
    {
        if (parentNode == null)
            return false;
        if (nodeToAttach == null)
            return false;
        if (parentNode == nodeToAttach)
            return false;

        T node = parentNode;
        if (node == null)
        {
            return false;
        }

        return node.AttachChildNode(nodeToAttach);
    }

    public virtual BehaviourNode CloneNode()
    {
        BehaviourNode baseClone = Instantiate(this);
        baseClone.name = this.name;
        return baseClone;
    }

    public virtual List<AIFunctionType> GetRequiredFeatures()
    {
        return requiredFunctions;
    }

    protected virtual void OnReset() { }

    #endregion

    #region AbstractMethods

    protected abstract void OnStart();
    protected abstract void OnStop();
    protected abstract NodeState OnEvaluate();

    public abstract List<AIFunctionType> UpdateRequiredFeatures();

    #endregion

    public abstract bool ReplaceChildNode(BehaviourNode nodeToReplace, BehaviourNode newNode);
    public abstract bool RemoveChildNode(BehaviourNode nodeToRemove, bool destroyNode = true);
    public abstract bool RemoveAllChildrenNodes();
    public abstract bool AttachChildNode(BehaviourNode nodeToAttach);
    public abstract void SetParent();
}
