/*
 * Runs one robot NPC and its energy. CustomAwake creates the energy value, offers it as the
 * PowerStatus trigger source and registers a low-energy docking automation. CustomStart spawns the
 * robot at the docking station, gathers its components, applies the starting maintenance mode and
 * starts the per-frame energy coroutine, so it must run after CustomAwake. Commands arrive as
 * delegates, optionally gated by a Trigger, in a first-in-first-out queue that runs one entry at a
 * time. The behaviour controller's command-state callback restarts the queue when a command ends.
 * Maintenance-mode changes run a coroutine that plays the docking animation and parents the robot
 * to the station or detaches it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BELMETO.VirtualControllers;
using Pathfinding;
using UnityEngine;
using UnityEngine.Events;


/// <summary>
/// Acts as the robot's command front end for other systems: it queues and starts commands, answers
/// capability checks through the upgrade manager and owns the robot's energy.
/// </summary>
public class AIController : MonoBehaviour, IServiceLocatorComponent, IStartable, IAwake, ITriggerObserver<float>, ILogger
{
    /*---------------------------------------Service Locator----------------------------------*/
    #region Service Locator
    public ServiceLocator MyServiceLocator { get; set; }

    /// <summary>
    /// Several of these injected services are used without a null check: _machinesManager and
    /// _aiUpgradeManager in CustomStart, _locationsManager in CanMoveToLocation. They must be set
    /// before CustomStart runs.
    /// </summary>
    [ServiceLocatorComponent(true)]
    private NotificationsSystem _notificationsSystem;

    [ServiceLocatorComponent(true)]
    private PlayerManager _playerManager;

    [ServiceLocatorComponent(true)]
    private LocationsManager _locationsManager;
    
    [ServiceLocatorComponent(true)]
    private WarehouseManager _warehouseManager;

    [ServiceLocatorComponent(true)]
    private AIUpgradeManager _aiUpgradeManager;

    [ServiceLocatorComponent(true)]
    private MachinesManager _machinesManager;

    [ServiceLocatorComponent(true)]
    private AutomationManager _automationManager;

    [field: ServiceLocatorComponent(true)]
    public ObbeRelLogger.Logger Logger { get; set; }

    [ServiceLocatorComponent(true)]
    private ProgressionManager _progressionManager;

    #endregion
    /*------------------------------------------------------------------------------------------*/
    #region Serialized Fields

    [SerializeField] private RichAI _robotPrefab;

    [SerializeField] private NPCInfo _robotNPCInfo;
    
    /// <summary>
    /// Upper bound of CurrentEnergy and the divisor of EnergyPercentage. Change it through
    /// MaxEnergy so the current value is clamped again.
    /// </summary>
    [SerializeField] private int _maxEnergy = 100;
    
    /// <summary>
    /// Used only as the threshold of the docking automation in RegisterToAutomationManager,
    /// compared with IsLessOrEqual.
    /// </summary>
    [SerializeField] private float _criticalEnergyLevel = 10f;

    /// <summary>
    /// A per-second rate that UseEnergy multiplies by Time.deltaTime each frame. At 2 per second, a
    /// full 100 drains in 50 seconds of driving.
    /// </summary>
    [SerializeField] private float _energyConsumptionPerSecond = 2f;

    /// <summary>
    /// Charging rate while IsInMaintenanceMode is set. At 7 per second, 0 to 100 takes about 14.3
    /// seconds.
    /// </summary>
    [SerializeField] private float _energyRegenerationPerSecondInMaintenanceMode = 7f;

    [SerializeField] private float _interactionTimeWithItem = 1f;

    [SerializeField] private float _interactionTimeWithMachine = 5f;

    [SerializeField] private float _minItemInteractionDistance = 2f;

    [SerializeField] private float _minMachineInteractionDistance = 0.3f;

    [SerializeField] private float _minPlayerInteractionDistance = 1.5f;

    [SerializeField, Range(0.01f, 1f)] private float _dropPointSearchPrecision = 0.5f;

    [SerializeField, Range(0, 1f)] private float _dropPointItemPadding = 0.1f;

    /// <summary>
    /// The speed properties pass this value, EnergyPercentage and _minMovementSpeed to
    /// Utilities.GetValueFromPercentageClamped, so the speed actually used follows the current
    /// energy.
    /// </summary>
    [SerializeField] private float _defaultMovementSpeed = 1f;

    [SerializeField] private float _commandMovementSpeed = 5f;
    
    [SerializeField] private float _minMovementSpeed = 0.2f;

    [SerializeField] private float _rotationSpeed = 8f;

    [SerializeField] private float _minRotationSpeed = 1f;

    [Tooltip("If true, doors will always be closed after the robot passes through them. Even if they were opened by Player.")]
    [SerializeField] private bool _alwaysCloseDoors;

    [SerializeField] private float _minAngleToFinishRotation = 0.1f;

    [SerializeField] private bool _debugEnergyUsage;

    [SerializeField] private bool _debugMovementSpeed;

    [SerializeField] private bool _debugAIActions;

    [SerializeField] private AdditionalActions _actionsWindowPrefab;


    /// <summary>
    /// Each entry is cast to IAIAction when the AI menu opens.
    /// </summary>
    [SerializeField] private List<AIBaseAction> _actions;
    #endregion
    
    /// <summary>
    /// Opens the actions window and hands back the player-unblock callback the window gets on
    /// initialization.
    /// </summary>
    private BlockingWindowOpener<AdditionalActions> _windowOpener = new();
    
    private ItemDataContainer _handItem;
    private ItemDataContainer _itemToUse;
    

    private BehaviourController _behaviourController;

    private AIAnimationController _animationController;
    private AIInteraction _aiInteraction;

    private AIDoorController _aiDoorController;

    private AIDockingStation _aiDockingStation;
    

    /// <summary>
    /// Pending command factories with optional triggers, run front to back by
    /// ProcessCreateCommandActionsQueue. Duplicate checks compare tuples, so two separately created
    /// lambdas count as different entries.
    /// </summary>
    private Queue<(Func<bool> action, Trigger trigger)> _toProcessQueue = new();
    /// <summary>
    /// The trigger whose action is running now. It blocks that trigger from being queued again and
    /// is cleared when the command ends or when the trigger action returns false.
    /// </summary>
    private Trigger _currentTrigger;

    private Nougat _nougat;

    private float _currentEnergy;
    
    /// <summary>
    /// Kept so SetCanMove can stop an unfinished docking transition before it starts another.
    /// </summary>
    private Coroutine _robotCanMovementSwitchCoroutine;
    private IVirtualController _virtualController;
    /// <summary>
    /// Records whether _closeButtonWindow is currently subscribed to the close input.
    /// </summary>
    private bool _onCloseAIMenuButtonRegistered;
    private AdditionalActions _closeButtonWindow;

    public RichAI RichAI { get; private set; }

    public Nougat Nougat => _nougat;
    
    public bool DebugAIActions => _debugAIActions;

    public NPCInfo RobotNPCInfo => _robotNPCInfo;

    /// <summary>
    /// Read each time, so the speed drops as energy drains without any update step.
    /// </summary>
    public float DefaultMovementSpeed =>
        Utilities.GetValueFromPercentageClamped(_defaultMovementSpeed, EnergyPercentage, _minMovementSpeed, _defaultMovementSpeed);

    public float CommandMovementSpeed =>
        Utilities.GetValueFromPercentageClamped(_commandMovementSpeed, EnergyPercentage, _minMovementSpeed, _commandMovementSpeed);

    public float RotationSpeed => Utilities.GetValueFromPercentageClamped( _rotationSpeed, EnergyPercentage, _minRotationSpeed, _rotationSpeed);

    public ServiceLocator AICharacter => _aiInteraction?.AICharacter;

    public ServiceLocator HeldItem => _aiInteraction?.HeldItem;

    public ServiceLocator ItemToInteractWith => _aiInteraction?.ItemToInteractWith;

    public AIHand AIHand => _aiInteraction?.AIHand;

    public bool IsHandEmpty => AIHand == null || AIHand.IsHandEmpty;
    public UpgradeableParts UpgradeableParts { get; private set; }

    public AIUpgradeManager AIUpgradeManager => _aiUpgradeManager;

    public AIInteraction AIInteraction => _aiInteraction;

    /// <summary>
    /// Commands are refused only in maintenance mode. Energy level and command count do not affect
    /// this.
    /// </summary>
    public bool CanExecuteCommand => !IsInMaintenanceMode;

    public bool IsInMaintenanceMode { get; set; }

    public bool IsInTemporaryMaintenanceMode { get; set; }

    public bool IsInDockingStation { get; set; }

    public bool IsExecutingCommand { get; private set; }

    public float MinItemInteractionDistance => _minItemInteractionDistance;
    public float MinMachineInteractionDistance => 
        _minMachineInteractionDistance;

    public float MinPlayerInteractionDistance => _minPlayerInteractionDistance;

    public float InteractionTimeWithItem => _interactionTimeWithItem;

    public float InteractionTimeWithMachine => _interactionTimeWithMachine;

    public float MinAngleToFinishRotation => _minAngleToFinishRotation;
    public float DropPointSearchPrecision => _dropPointSearchPrecision;

    public float DropPointItemPadding => _dropPointItemPadding;
    
    public bool IsProcessingQueue { get; private set; }
    
    public AIControllerActions Actions { get; private set; }
    
    /// <summary>
    /// True when entries are waiting and no entry is in progress.
    /// </summary>
    public bool ShouldProcessQueue => _toProcessQueue.Count > 0 && !IsProcessingQueue;

    public List<Trigger> Triggers { get; set; }
    
    public List<TriggerReferenceValue> AvailableTriggerTypes { get; set; }
    
    public ReferenceValue<float> CurrentEnergy { get; private set; }

    /// <summary>
    /// Reads CurrentEnergy, which exists only after CustomAwake.
    /// </summary>
    public float EnergyPercentage => Utilities.GetPercentageOf(CurrentEnergy.Value, _maxEnergy);

    public bool AnimatedNow { get; private set; }

    /// <summary>
    /// Setting the same value does nothing. A new maximum also narrows CurrentEnergy to 0..max, so
    /// lowering it can cut the current energy.
    /// </summary>
    public int MaxEnergy
    {
        get => _maxEnergy;
        set
        {
            if (value == _maxEnergy) return;
            _maxEnergy = value;
            CurrentEnergy.Clamp(0, _maxEnergy, true);
        }
    }

    /// <summary>
    /// Invoked every frame by UseEnergy with the current energy, even when the value did not
    /// change.
    /// </summary>
    public Action<float> OnEnergyChanged { get; set; }

    /// <summary>
    /// Arguments are the maintenance state and whether to play the docking animation. CustomStart
    /// subscribes SetCanMove and UpdateMaintenanceMode in that order.
    /// </summary>
    public Action<bool, bool> OnMaintenanceModeChanged { get; set; }

    public Action<bool> OnTemporaryMaintenanceModeChanged { get; set; }
    
    /// <summary>
    /// Counts queued entries plus a command that is running in the behaviour controller.
    /// </summary>
    public bool HasCommands =>
        (_toProcessQueue is { Count: > 0 }) || IsExecutingCommand;


    /// <summary>
    /// Energy starts at 0 with bounds 0.._maxEnergy. CustomStart fills it to maximum later, after
    /// the maintenance handlers are attached.
    /// </summary>
    public void CustomAwake()
    {
        CurrentEnergy = new ReferenceValue<float>(0, true, 0, _maxEnergy);
        
        ((ITriggerObserver<float>)this).AddTriggerReferenceType(TriggerType.PowerStatus, CurrentEnergy);
        
        RegisterToAutomationManager();
        (this as ILogger).TryRegisterLogger();
    }

    /// <summary>
    /// Each missing piece (spawn point, behaviour controller, animation controller) logs an error
    /// and returns at once. Everything after that point is skipped, including the energy coroutine
    /// and Actions, which SendToDockingStation checks for null.
    /// </summary>
    public void CustomStart()
    {
        IsProcessingQueue = false;
        
        // A missing docking-station machine gives null here instead of throwing, and then ends
        // setup through the spawn-point check.
        _aiDockingStation = _machinesManager.GetMachineDataByType<AIDockingStation>()?.Machine as AIDockingStation;
        
        Transform spawnPoint = _aiDockingStation?.SpawnPoint;

        if (spawnPoint == null)
        {
            Logger?.Log(LogType.Error, "AI Controller", this, $"NPC Spawn Point is null in {nameof(AIController)}");
            
            return;
        }
        
        RichAI = Instantiate(_robotPrefab, spawnPoint.position, spawnPoint.rotation);
        MyServiceLocator.ConnectObject(RichAI.transform);
        // The robot starts parented to the station's CallPoint and unable to move. The
        // maintenance-mode handler below decides whether it leaves.
        RichAI.transform.SetParent(_aiDockingStation.CallPoint);
        RichAI.canMove = false;
        
        UpgradeableParts = RichAI.GetComponent<UpgradeableParts>();
        
        if (UpgradeableParts != null && _aiUpgradeManager != null)
        {
            _aiUpgradeManager.RegisterUpgradeableParts(UpgradeableParts);
        }
/*----------------------------------Search For Components------------------------------*/
        
/*----------------------------------Behaviour Controller------------------------------*/
        
        if (!RichAI.TryGetComponent(out _behaviourController))
        {
            Logger?.Log(LogType.Error, "AI Controller", this, $"Behaviour Controller is null in {nameof(AIController)}");
            
            return;
        }
        
/*----------------------------------Nougat------------------------------*/
        
        RichAI.TryGetComponent(out _nougat);
        
/*----------------------------------AI Interaction------------------------------*/
        
        if (_behaviourController != null)
        {
            // AICharacter, HeldItem, ItemToInteractWith and AIHand all route through this object
            // and return null until it is created.
            _aiInteraction = new AIInteraction(_behaviourController.MyServiceLocator);
        }
        
        
/*----------------------------------AI Door Controller------------------------------*/
        _aiDoorController = RichAI.GetComponentInChildren<AIDoorController>();

        if (_aiDoorController == null)
        {
            Logger?.Log(LogType.Error, "AI Controller", this, $"AI Door Controller is null in {nameof(AIController)}");
        }
        else if (_behaviourController != null)
        {
            _aiDoorController.Initialize(_behaviourController, _alwaysCloseDoors);
        }
/*----------------------------------Animation Controller------------------------------*/
        if (!RichAI.TryGetComponent(out _animationController))
        {
            Logger?.Log(LogType.Error, "AI Controller", this, $"AI Animation Controller is null in {nameof(AIController)}");
            
            return;
        }
        
/*----------------------------------Maintenance Mode/------------------------------*/
        
        OnMaintenanceModeChanged += (isInMaintenanceMode, playAnimation) => SetCanMove(!isInMaintenanceMode, playAnimation);
        OnMaintenanceModeChanged += UpdateMaintenanceMode;
        
        // Without the Movement upgrade the robot begins in maintenance mode, docked. Invoking with
        // true plays the matching docking animation through SetCanMove.
        IsInMaintenanceMode = !_aiUpgradeManager.IsFunctionUnlocked(AIFunctionType.Movement);
        IsInDockingStation = IsInMaintenanceMode;
        
        OnMaintenanceModeChanged?.Invoke(IsInMaintenanceMode, true);
        
/*----------------------------------Energy------------------------------*/
        
        CurrentEnergy.Value = _maxEnergy;
        // Runs for the object's whole life. It is never stopped in the shown code.
        StartCoroutine(UseEnergy());
/*----------------------------------Actions------------------------------*/
        Actions = new AIControllerActions(this, _behaviourController, _locationsManager, _warehouseManager, _playerManager, _aiUpgradeManager, _notificationsSystem);
        
/*----------------------------------Actions Menu------------------------------*/
        
        if (_playerManager != null && _playerManager.LocalPlayer.TryGetServiceLocatorComponent(out _virtualController, true))
        {
            _virtualController.OnOpenAIMenuPerformed += InitializeAIMenu;
        }
    }

    private void UpdateMaintenanceMode(bool state, bool isInDockingStation)
    {
        IsInMaintenanceMode = state;
        IsInDockingStation = state;
    }
    
    /// <summary>
    /// Null actions and duplicates, whether queued or matching the trigger now running, are
    /// dropped. The entry starts at once only when nothing is processing and the robot is not in
    /// maintenance. Otherwise it waits until OnCommandStateChanged or a later call runs the queue.
    /// </summary>
    public void AddCreateCommandAction(Func<bool> action, Trigger trigger = null)
    {
        if (action == null)
        {
            return;
        }
        
        //check if action or trigger already exists in the queue or is currently being executed
        if (_toProcessQueue.Contains((action, trigger)) || (_currentTrigger != null && _currentTrigger == trigger))
        {
            return;
        }
        
        _toProcessQueue.Enqueue((action, trigger));
        
        if (_toProcessQueue.Count > 0 && !IsProcessingQueue && !IsInMaintenanceMode)
        {
            ProcessCreateCommandActionsQueue();
        }
    }
    
    /// <summary>
    /// Only one transition coroutine runs at a time, because the previous one is stopped first.
    /// AnimatedNow goes true only with Movement unlocked and is cleared when the new coroutine
    /// finishes. A stopped coroutine never clears it itself.
    /// </summary>
    private void SetCanMove(bool canMove, bool playAnimation)
    {
        if (RichAI == null)
        {
            return;
        }

        if (_aiUpgradeManager == null)
        {
            return;
        }
        
        if (_robotCanMovementSwitchCoroutine != null)
        {
            StopCoroutine(_robotCanMovementSwitchCoroutine);
        }
        
        if (_aiUpgradeManager.IsFunctionUnlocked(AIFunctionType.Movement))
        {
            AnimatedNow = true;
        }
        
        _robotCanMovementSwitchCoroutine = StartCoroutine(SetCanMoveCoroutine(canMove, playAnimation));
    }
    
    /// <summary>
    /// Trace with canMove true and Movement unlocked: station animation off, wait one frame,
    /// DockingStationOff, wait 5 s, detach, RichAI.canMove true, IsInDockingStation false. With
    /// canMove false and Movement locked: DockingStationOnWithoutWheels, wait 0.1 s, reparent at
    /// the call point, then a further 5 s before AnimatedNow clears.
    /// </summary>
    private IEnumerator SetCanMoveCoroutine(bool canMove, bool playAnimation)
    {
        if (playAnimation)
        {
            _aiDockingStation.SetAnimation(!canMove);
            if (canMove && _aiUpgradeManager.IsFunctionUnlocked(AIFunctionType.Movement) )
            {
                yield return new WaitForEndOfFrame();
                ChangeAnimation(AIAnimationType.DockingStationOff);
            }else if (canMove && !_aiUpgradeManager.IsFunctionUnlocked(AIFunctionType.Movement) )
            {
                yield return new WaitForEndOfFrame();
                ChangeAnimation(AIAnimationType.DockingStationOffWithoutWheels);
            }else if (!canMove && !_aiUpgradeManager.IsFunctionUnlocked(AIFunctionType.Movement))
            {
                yield return new WaitForEndOfFrame();
                ChangeAnimation(AIAnimationType.DockingStationOnWithoutWheels);
            }

            // Leaving the station waits 5 seconds before the robot is detached, while docking
            // waits only 0.1 seconds before snapping to the call point.
            yield return new WaitForSeconds(canMove ? 5 : 0.1f);

            if (canMove)
            {
                RichAI.transform.SetParent(null);
            }
            else
            {
                RichAI.transform.SetParent(_aiDockingStation.CallPoint);
                RichAI.transform.localPosition = Vector3.zero;
                // The local yaw copies the call point's world yaw, or its negation when Movement
                // is locked. A call point at 90 degrees gives 90 or -90.
                RichAI.transform.localRotation = Quaternion.Euler(0, _aiUpgradeManager.IsFunctionUnlocked(AIFunctionType.Movement) ? _aiDockingStation.CallPoint.rotation.eulerAngles.y : -_aiDockingStation.CallPoint.rotation.eulerAngles.y, 0);
            }
        }

        // A request to move still leaves the robot stopped unless Movement is unlocked.
        RichAI.canMove = canMove && _aiUpgradeManager.IsFunctionUnlocked(AIFunctionType.Movement);
        IsInDockingStation = !canMove;

        if (!canMove  & playAnimation)
        {
            yield return new WaitForSeconds(5f);
        }
        
        AnimatedNow = false;
        
    }

    /// <summary>
    /// Walk turns movement audio on and every other type turns it off. None only stops audio and
    /// leaves the animation unchanged.
    /// </summary>
    public void ChangeAnimation(AIAnimationType animationType, int layer = 0)
    {
        if (_animationController == null)
        {
            return;
        }

        if (animationType == AIAnimationType.Walk)
        {
            _nougat?.PlayAudioMovement();
        }
        else
        {
            _nougat?.StopAudioMovement();
        }
        
        if (animationType == AIAnimationType.None)
        {
            return;
        }
        
        _animationController.SwitchAnimation(animationType, layer);
    }

    private void Update()
    {
        UpdateWalkAnimation();
    }

    /// <summary>
    /// Runs every frame from Update once an animation controller is found. Any nonzero velocity
    /// counts as moving, so even a slight drift plays the movement sound.
    /// </summary>
    public void UpdateWalkAnimation()
    {
        if (_animationController == null)
        {
            return;
        }
        
        float currentSpeed = RichAI.velocity.magnitude;
        _animationController.UpdateWalkParameters(currentSpeed);
        
        if(currentSpeed == 0)
        {
            _nougat.StopAudioMovement();
            
            return;
        }
        _nougat.PlayAudioMovement();
    }
    
    
    /// <summary>
    /// Commands with no child nodes are ignored. When a trigger started this command, that
    /// trigger's Reset also listens to the command's state changes.
    /// </summary>
    public void AddCommand(NodeCommand command)
    {
        if (command == null)
        {
            return;
        }
        
        List<BehaviourNode> children = command.Children;
        
        if (children == null || children.Count <= 0)
        {
            return;
        }
        
        command.OnCommandStateChanged.AddListener(OnCommandStateChanged);

        if (_currentTrigger != null)
        {
            command.OnCommandStateChanged.AddListener(_currentTrigger.Reset);
        }
        
        _behaviourController.AddCommand(command);
    }


    /// <summary>
    /// Dequeues exactly one entry. When a trigger has an action, the trigger action runs instead of
    /// the entry's own action. A true result means a command is underway and IsProcessingQueue
    /// stays set until OnCommandStateChanged(false). A false result clears the flag without moving
    /// on to the next entry.
    /// </summary>
    public void ProcessCreateCommandActionsQueue()
    {
        IsProcessingQueue = _toProcessQueue != null && _toProcessQueue.Count > 0;
        
        if (IsProcessingQueue == false)
        {
            return;
        }
        
        var (action, trigger) = _toProcessQueue.Dequeue();

        if (trigger != null && trigger.TriggerAction != null)
        {
            _currentTrigger = trigger;
            if (trigger.TriggerAction())
            {
                return;
            }
            
            _currentTrigger = null;
            IsProcessingQueue = false;
            return;
        }
        
        if (action())
        {
            return;
        }
        
        IsProcessingQueue = false;
    }
    
    /// <summary>
    /// Resets the behaviour tree, drops queued factories and clears the actions helper, in that
    /// order.
    /// </summary>
    public void ClearAllCommands()
    {
        if (_behaviourController == null)
        {
            return;
        }
        
        _behaviourController.ResetBehaviourTree(true);
        // Commands still waiting to be built are dropped too, so none runs after the cancel.
        _toProcessQueue.Clear();
        Actions.ClearAllActions();
    }

    /// <summary>
    /// Cancels all current and pending work first, so the docking call is the only command left.
    /// </summary>
    public void SendToDockingStation()
    {
        if (Actions == null)
        {
            return;
        }

        if (_aiDockingStation == null)
        {
            return;
        }
        
        ClearAllCommands();
        
        // The lambda reads Actions when it runs, not when it is queued.
        AddCreateCommandAction(() => Actions.CallRobotToDockingStation());
    }

    /// <summary>
    /// Each frame, energy rises in maintenance mode and falls only when the robot is more than 1
    /// unit from the station. Out of maintenance but parked within 1 unit, it stays unchanged.
    /// </summary>
    private IEnumerator UseEnergy()
    {        
        while (true)
        {
            if (IsInMaintenanceMode)
            {
                CurrentEnergy.Value += _energyRegenerationPerSecondInMaintenanceMode * Time.deltaTime;
                DebugInfo();
            }else if (_aiDockingStation != null && RichAI != null && Vector3.Distance(_aiDockingStation.transform.position, RichAI.transform.position) > 1f)
            {
                CurrentEnergy.Value -= _energyConsumptionPerSecond * Time.deltaTime;
                DebugInfo();
            }
            
            OnEnergyChanged?.Invoke(CurrentEnergy.Value);
            
            yield return null;
        }
    }
    
    /// <summary>
    /// A finished command clears the current trigger and immediately runs the next queued entry.
    /// That is how the queue moves forward.
    /// </summary>
    private void OnCommandStateChanged(bool isExecutingCommand)
    {
        IsExecutingCommand = isExecutingCommand;

        if (IsExecutingCommand)
        {
            return;
        }
        
        _currentTrigger = null;
        ProcessCreateCommandActionsQueue();
    }
    
    /// <summary>
    /// With no upgrade manager, every command counts as not performable.
    /// </summary>
    public bool CanActionBePerformed(NodeCommand command, bool ignoreOptionalFeatures = true)
    {
        if (command == null)
        {
            return false;
        }

        if (_aiUpgradeManager == null)
        {
            return false;
        }
        
        return _aiUpgradeManager.AreFunctionsUnlocked(ignoreOptionalFeatures, command.GetRequiredFeatures().ToArray());
    }
    
    /// <summary>
    /// Uses the first entry in AvailableTriggerTypes with a matching trigger type whose reference
    /// value is a TValue. AvailableTriggerTypes must not be null. If nothing matches, null is
    /// returned and nothing is added to Triggers.
    /// </summary>
    public Trigger AddTrigger<TValue>(TriggerType triggerType, TValue value, Func<bool> triggerAction, ComparisonType comparisonType, AIController aiController, Func<bool> triggerCondition = null) where TValue : IComparable<TValue>
    {
        Triggers ??= new List<Trigger>();
        
        TriggerReferenceValue foundTriggerReferenceValue = AvailableTriggerTypes.FirstOrDefault(referenceType => referenceType.TriggerType == triggerType && referenceType.GetReferenceValue() is TValue);
        
        if (foundTriggerReferenceValue == null)
        {
            return null;
        }

        Trigger trigger = new Trigger<TValue>(foundTriggerReferenceValue as TriggerReferenceValue<TValue>, value, triggerAction, comparisonType, aiController, triggerCondition);
        
        Triggers.Add(trigger);
        
        return trigger;
    }

    /// <summary>
    /// Asks the automation system to use the docking station when PowerStatus drops to
    /// _criticalEnergyLevel or below, which is 10 by default.
    /// </summary>
    public void RegisterToAutomationManager()
    {
        if (_automationManager == null)
        {
            return;
        }
        
        _automationManager.RegisterTrigger(this);
        
        _automationManager.AddAutomation(new AutomationConfig(this,
            AutomationActionType.UseDockingStation, new IParameter[]
            {
                new Parameter<float>(ParameterType.TriggerValue, _criticalEnergyLevel),
                new Parameter<TriggerType>(ParameterType.TriggerType, TriggerType.PowerStatus),
                new Parameter<ComparisonType>(ParameterType.ComparisonType, ComparisonType.IsLessOrEqual)
            }));
    }
    
    /// <summary>
    /// Both overloads require every listed function to be unlocked, optional features ignored, and
    /// the location to be available.
    /// </summary>
    public bool CanMoveToLocation(LocationType locationType, HashSet<AIFunctionType> requiredFunctions)
    {
        if (_aiUpgradeManager == null)
        {
            return false;
        }

        return _aiUpgradeManager.AreFunctionsUnlocked(true, requiredFunctions.ToArray()) && _locationsManager.IsLocationAvailable(locationType, out _);
    }
    
    public bool CanMoveToLocation(LocationSettings locationSettings, HashSet<AIFunctionType> requiredFunctions)
    {
        if (_aiUpgradeManager == null)
        {
            return false;
        }

        return _aiUpgradeManager.AreFunctionsUnlocked(true, requiredFunctions.ToArray()) && _locationsManager.IsLocationAvailable(locationSettings);
    }

    public bool AreFunctionsUnlocked(params AIFunctionType[] functionTypes)
    {
        if (_aiUpgradeManager == null)
        {
            return false;
        }

        return _aiUpgradeManager.AreFunctionsUnlocked(true, functionTypes);
    }
    
    /// <summary>
    /// Always false once Movement is unlocked. Otherwise true only when layer 0 is currently
    /// playing the given animation.
    /// </summary>
    public bool CanChangeFromAnimation(AIAnimationType animationType)
    {
        if (AreFunctionsUnlocked(AIFunctionType.Movement))
        {
            return false;
        }
        
        return _animationController.CheckIsCurrentAnimation(animationType, 0);
    }

    /// <summary>
    /// Runs on the menu input and does nothing until the docking station is unlocked. The window's
    /// close input is then routed through RegisterOnCloseButton.
    /// </summary>
    private void InitializeAIMenu()
    {
        if (_progressionManager == null)
        {
            return;
        }

        if (!_progressionManager.IsUnlocked(UnlockType.DockingStation))
        {
            return;
        }
        
        if (_windowOpener == null)
        {
            return;
        }
        
        List<IAIAction> actions = _actions.Select(action => (IAIAction)action).ToList();
        
        _windowOpener.OnOpenWindow(_actionsWindowPrefab, out AdditionalActions actionsWindow);
        
        if (actionsWindow == null)
        {
            return;
        }
        
        actionsWindow.InitializeWindow(actions, _nougat.MyServiceLocator, _windowOpener.UnblockPlayer);
        
        RegisterOnCloseButton(actionsWindow);
    }
    
    
    /// <summary>
    /// Moves the close subscription from the previous window to this one, so the input is never
    /// subscribed twice.
    /// </summary>
    private void RegisterOnCloseButton(AdditionalActions actionsWindow)
    {
        if (_virtualController == null)
        {
            return;
        }
        
        if (actionsWindow == null)
        {
            return;
        }
        
        // The close input goes to the newest window only; the window before it is closed already.
        if (_onCloseAIMenuButtonRegistered)
        {
            _virtualController.OnCloseAIMenuPerformed -= _closeButtonWindow.OnCloseButton;
        }

        _virtualController.OnCloseAIMenuPerformed += actionsWindow.OnCloseButton;
        _closeButtonWindow = actionsWindow;
        _onCloseAIMenuButtonRegistered = true;
    }
    
    /// <summary>
    /// Called only on frames when UseEnergy changed the energy value.
    /// </summary>
    private void DebugInfo()
    {
        if (_debugEnergyUsage)
        {
            Debug.Log($"Robot is CONSUMING energy. Current energy: {CurrentEnergy}," + $" Energy percentage: {EnergyPercentage}%");
        }
        
        if (_debugMovementSpeed)
        {
            Debug.Log($"Current default movement speed: {DefaultMovementSpeed}," +
                      $" Current command movement speed: {CommandMovementSpeed}," +
                      $" Current rotation speed: {RotationSpeed}");
        }
    }
}
