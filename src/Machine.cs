/*
 * Base behaviour for a placeable machine: it reads a power-level controller and an optional
 * maintenance controller, turns work on and off, and rolls random failures from per-status chance
 * tables. CustomAwake wires the controllers, the progress bar, the unlockable children and AI
 * registration, and RefreshAfterUpgrade re-runs the power wiring after the machine's shape
 * changes. TurnOn first checks repair state and grid power, then starts the Work coroutine that
 * subclasses supply, and TurnOff tears all of this down. CurrentPowerLevelStatus is the shared
 * state that the power checks, the fail rolls, the steam intensity and the work duration all read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using UnityEngine;
using ObbeRelLogger;
using LogType = ObbeRelLogger.LogType;

/// <summary>
/// Subclasses override Work, TryToTurnOn, TryToTurnOff and the Use/Check ingredient hooks. Shared
/// behaviour is reached through the protected TurnOn and TurnOff.
/// </summary>
public abstract class Machine : MonoBehaviour, IAwake, IHasInfo, IUnlockable, IUpgradeable, IServiceLocatorComponent,
    IInteractable, IAIUsable, ILogger
{
    #region Properties and fields

    #region Control

    /// <summary>
    /// Raised only by TryUpdatePowerLevelStatus, and only when the status really changes, with the
    /// new status as the argument.
    /// </summary>
    public Action<PowerLevelStatus> OnPowerLevelStatusChanged;

    #region Managers

    /// <summary>
    /// The attribute's arguments are not interpreted here. Much of the code below null-checks these
    /// managers before use, so a machine can run without some of them.
    /// </summary>
    [ServiceLocatorComponent(true, false)] protected NotificationsSystem _notificationsSystem;
    [ServiceLocatorComponent(true, false)] protected AutomationManager _automationManager;
    [ServiceLocatorComponent(true, false)] protected PowerManager _powerManager;
    [ServiceLocatorComponent(true, false)] protected StatsManager _statsManager;
    [ServiceLocatorComponent(true, false)] protected TutorialManager _tutorialManager;
    [ServiceLocatorComponent(true, false)] protected ProgressionManager _progressionManager;
    [ServiceLocatorComponent(true, false)] protected MachinesManager _machinesManager;
    [ServiceLocatorComponent(true, false)] protected VisualsManager _visualsManager;
    [ServiceLocatorComponent(true, false)] protected AIUsableItemsManager _aiUsableItemsManager;

    #endregion

    public float MinMainControllerValue => _minMainControllerValue;
    public bool IsUnlocked { get; set; }
    public List<Unlockable> Unlockables => _unlockables;
    /// <summary>
    /// ToList builds a new list on each read, so callers get a snapshot and cannot change the
    /// internal set.
    /// </summary>
    public List<UnlockType> PossibleUpgrades => _possibleUpgrades.ToList();

    #region Power

    /// <summary>
    /// Public and exposed again through MinMainControllerValue, so other components can read the
    /// lower limit of the main controller.
    /// </summary>
    [SerializeField] [Range(0.01f, 0.9f)] public float _minMainControllerValue = 0.02f;
    /// <summary>
    /// Used only through MinPowerConsumption, which caps it at the Optimal value; a result of 0 or
    /// less turns off power checks and power notifications.
    /// </summary>
    [SerializeField] [Range(0f, 1f)] protected float _minPowerConsumption = .3f;

    /// <summary>
    /// Maps a normalized power-controller value to a status through GetKeyByRange, and gives the
    /// min..max band that CheckAvailablePower draws the machine's power usage from.
    /// </summary>
    [SerializeField]
    protected EnumValueList<PowerLevelStatus, float>
        _powerLevelRange = new EnumValueList<PowerLevelStatus, float>(0)
        {
            { PowerLevelStatus.Suboptimal, 0f, .00f, .16f, true },
            { PowerLevelStatus.Optimal, .33f, .16f, .49f, true },
            { PowerLevelStatus.Overload, .66f, .49f, .82f, true },
            { PowerLevelStatus.Critical, 1f, .82f, 1f, true },
        };

    /// <summary>
    /// Returned by GetPowerLevel whenever the power-level controller is missing, disabled or still
    /// locked.
    /// </summary>
    [SerializeField] protected PowerLevelStatus _defaultPowerLevel = PowerLevelStatus.Optimal;
    [SerializeField] [Range(.001f, 5f)] protected float _failChanceInterval = 1f;
    [SerializeField] [Range(.001f, 5f)] protected float _failChanceModifier = .1f;

    /// <summary>
    /// These chances are read as percent against a roll of 0..100 × modifier in CheckIfShouldFail;
    /// the min..max band is the range the percentage modifier is drawn from.
    /// </summary>
    [SerializeField]
    protected EnumValueList<PowerLevelStatus, int> _powerLevelFailChance = new EnumValueList<PowerLevelStatus, int>(0)
    {
        { PowerLevelStatus.Suboptimal, 20, 15, 30, false },
        { PowerLevelStatus.Overload, 30, 25, 40, false },
        { PowerLevelStatus.Critical, 50, 30, 50, false }
    };

    /// <summary>
    /// Starts empty, so steam intensity and work duration depend on values set in the inspector;
    /// both are read by CurrentPowerLevelStatus.
    /// </summary>
    [SerializeField]
    protected EnumValueList<PowerLevelStatus, float> _powerLevelModifiers = new EnumValueList<PowerLevelStatus, float>(0f);

    /// <summary>
    /// Looked up with the maintenance controller's TechnicalStatus; Operational has no entry, so an
    /// operational machine never fails through this table.
    /// </summary>
    [SerializeField]
    protected EnumValueList<TechnicalStatus, int> _technicalStatusFailChance = new EnumValueList<TechnicalStatus, int>(0)
    {
        { TechnicalStatus.Damaged, 15, 15, 30, true },
        { TechnicalStatus.Critical, 30, 25, 40, true },
        { TechnicalStatus.Broken, 90, 30, 50, true }
    };

    /// <summary>
    /// Includes Powerless, so losing power can still produce a warning even though the range table
    /// has no Powerless band.
    /// </summary>
    private Dictionary<PowerLevelStatus, (LocalizedString, NotificationType)> _powerLevelStatusNotifications =
        new Dictionary<PowerLevelStatus, (LocalizedString, NotificationType)>()
        {
            { PowerLevelStatus.Powerless, (TranslationKeys.MachinePowerLevelPowerless, NotificationType.Warning) },
            { PowerLevelStatus.Suboptimal, (TranslationKeys.MachinePowerLevelSuboptimal, NotificationType.Information) },
            { PowerLevelStatus.Optimal, (TranslationKeys.MachinePowerLevelOptimal, NotificationType.Information) },
            { PowerLevelStatus.Overload, (TranslationKeys.MachinePowerLevelOverloaded, NotificationType.Information) },
            { PowerLevelStatus.Critical, (TranslationKeys.MachinePowerLevelCritical, NotificationType.Warning) },
        };

    /// <summary>
    /// Worked example: with an Optimal value of 0.25 and _minPowerConsumption of 0.3, the result is
    /// 0.25; with _minPowerConsumption of 0.2, it stays 0.2. If Optimal is absent, the raw field is
    /// used.
    /// </summary>
    public float MinPowerConsumption =>
        _powerLevelRange.TryGetValue(PowerLevelStatus.Optimal, out var optimalPower)
            ? (_minPowerConsumption >= optimalPower ? optimalPower : _minPowerConsumption)
            : _minPowerConsumption;

    /// <summary>
    /// Changed only through TryUpdatePowerLevelStatus, so every change raises the event.
    /// </summary>
    public PowerLevelStatus CurrentPowerLevelStatus { get; private set; }

    /// <summary>
    /// Upgrade types listed here are left out of _possibleUpgrades and so are not shown in GetInfo.
    /// </summary>
    [SerializeField] protected List<UnlockType> _hiddenUpgrades = new List<UnlockType>();

    /// <summary>
    /// All four conditions must hold; otherwise the machine behaves as if it runs at
    /// _defaultPowerLevel.
    /// </summary>
    public bool IsPowerLevelControllerUnlocked => _powerController != null && _powerController.isActiveAndEnabled &&
                                                  _powerLevelUnlockable != null && _powerLevelUnlockable.IsUnlocked;

    [SerializeField] protected ActionStat _turningOnStat;
    [SerializeField] protected ActionStat _turningOffStat;
    [SerializeField] protected ActionStat _unlockAllUpgradesAchievementStat;

    #endregion

    #region Progress

    [SerializeField] protected int _defaultWorkDuration;
    /// <summary>
    /// A 0..1 bar driven by the progress coroutines and connected to _progressController. It is
    /// separate from the public 0..100 Progress value.
    /// </summary>
    ClampedValue _normalizedProgress = new ClampedValue(0, 1, 0);

    #region Info fields

    protected Color _warningColor = Color.yellow;
    protected Color _errorColor = Color.red;
    protected Color _defaultColor = Color.white;
    protected Color _successColor = Color.green;
    protected Color _parameterColor = Color.cyan;

    #endregion

    public ClampedValue Progress { get; set; } = new ClampedValue(0, 100, 0);
    /// <summary>
    /// Virtual and wrapped in a ReferenceValue, so other objects holding the reference see TurnOn
    /// and TurnOff changes.
    /// </summary>
    public virtual ReferenceValue<bool> IsWorking { get; set; } = new ReferenceValue<bool>(false);
    public ServiceLocator MyServiceLocator { get; set; }

    #endregion

    #endregion

    #region Control

    [field: SerializeField] public MachineElementController MainController { get; set; }
    string _machineName;
    Coroutine _workCoroutine;
    Coroutine _progressCoroutine;
    [SerializeField] protected UnlockType _progressUnlockType;
    [SerializeField] protected MachineElementController _progressController;

    #region Power

    [SerializeField] protected Unlockable _powerLevelUnlockable;
    [SerializeField] protected MachineElementController _powerController;

    /// <summary>
    /// The name is cached after the first non-empty lookup. Until then, each read calls GetName
    /// again.
    /// </summary>
    public string Name
    {
        get
        {
            if (string.IsNullOrEmpty(_machineName))
            {
                _machineName = GetName();
            }

            return _machineName;
        }
    }

    #endregion

    #endregion

    #region Utilities

    [SerializeField] private bool isControllableByAI;
    [field: SerializeField] public bool IsUsableByAI { get; set; } = false;
    [field: SerializeField] public bool IsControllableByAI { get; set; } = false;
    [field: SerializeField] public bool HasAdditionalOperations { get; set; } = false;
    [field: SerializeField] public bool ClampRangeToCurrentValue { get; set; } = false;
    [field: SerializeField] public List<AdditionalOperation> AdditionalOperations { get; set; }
    public ReferenceValue ValueForAI { get; set; }
    public Action OnDisconnectValue { get; set; }
    [field: SerializeField] public List<FailureReason> IgnoreReasons { get; set; }

    #endregion

    #region Logger

    [field: ServiceLocatorComponent(true, false)] public ObbeRelLogger.Logger Logger { get; set; }

    #endregion

    #region Maintenance

    [SerializeField] protected MaintenanceController _maintenanceController;

    #endregion

    #region Visuals

    [SerializeField] protected bool _showSteamFarts;
    [SerializeField] protected SteamFartGenerator _steamFartGenerator;
    [SerializeField] protected VfxPlayer _workVFXPlayer;
    private WorkProgressVisualizer _workProgressVisualizer;

    #endregion

    #region Info

    /// <summary>
    /// A set, so several child unlockables sharing one UnlockType produce a single upgrade entry.
    /// </summary>
    protected HashSet<UnlockType> _possibleUpgrades = new HashSet<UnlockType>();
    private ShowAdditionalInfo _showAdditionalInfo;

    #endregion

    #region Unlockable

    List<Unlockable> _unlockables;

    #endregion

    #endregion

    #region Initialization

    /// <summary>
    /// The order matters. Power is connected first so that CurrentPowerLevelStatus is set before
    /// anything reads it, and the colors are fetched before GetInfo can use them.
    /// </summary>
    public virtual void CustomAwake()
    {
        TryConnectPowerLevelController();

        // Forced with intensity 0, so the steam starts switched off even when _showSteamFarts is
        // false.
        UpdateSteamFartGenerator(0f, true);

        if (_maintenanceController != null)
        {
            _maintenanceController.RegisterMachine(this);
        }

        // The progress controller is bound to the normalized 0..1 value, and a
        // WorkProgressVisualizer on the same object receives the reached-max and reached-min
        // events. OnDestroy removes the same handlers.
        if (_progressController != null)
        {
            _progressController.TryConnectController(_normalizedProgress);
            _progressController.TryGetComponent(out _workProgressVisualizer);

            if (_workProgressVisualizer != null)
            {
                _normalizedProgress.OnReachedMaxValue += _workProgressVisualizer.OnEndProgress;
                _normalizedProgress.OnReachedMinValue += _workProgressVisualizer.OnStartProgress;
            }
        }

        // Optional; UpdateInfo does nothing without it.
        TryGetComponent(out _showAdditionalInfo);
        GetAllUnlockableComponents();
        InitializeColors();

        // Registers only machines flagged usable or controllable by AI.
        RegisterUsableItem();

        (this as ILogger).TryRegisterLogger();
    }

    /// <summary>
    /// Collects every Unlockable in this object and its children, including inactive-state ones as
    /// GetComponentsInChildren returns them, into _unlockables. It then derives the visible upgrade
    /// set from them.
    /// </summary>
    private void GetAllUnlockableComponents()
    {
        _unlockables ??= new List<Unlockable>();
        // Appends to the existing list rather than replacing it.
        _unlockables.AddRange(GetComponentsInChildren<Unlockable>().ToList());

        _possibleUpgrades ??= new HashSet<UnlockType>();

        foreach (var unlockable in _unlockables)
        {
            // Unlockables without a type, and those marked hidden, stay in _unlockables (which
            // still counts toward TryApplyStats) but are not offered as upgrades.
            if (unlockable.UnlockType == UnlockType.None)
                continue;
            
            if (_hiddenUpgrades.Contains(unlockable.UnlockType))
                continue;

            _possibleUpgrades.Add(unlockable.UnlockType);
        }
    }

    /// <summary>
    /// Uses when the shape of a producer is changed
    /// </summary>
    public virtual void RefreshAfterUpgrade()
    {
        // Re-running the connection picks up a power controller that an upgrade has just enabled
        // or unlocked.
        TryConnectPowerLevelController();
        Logger?.Log(LogType.Log, "Machine", this, $"Refresh machine after upgrade ({transform.name})");
        TryApplyStats();

        if (this._maintenanceController != null)
        {
            _maintenanceController.UpdateDamageLevel();
        }
    }

    /// <summary>
    /// Awards the unlock-all achievement stat once every collected unlockable is unlocked,
    /// including hidden and untyped ones.
    /// </summary>
    private void TryApplyStats()
    {
        if (_unlockAllUpgradesAchievementStat == null) return;
        
        // An empty or missing list awards nothing, so a machine without unlockables cannot earn
        // the stat.
        if ((_unlockables is not { Count: > 0 })) return;

        // Stops at the first locked unlockable; one locked entry is enough to withhold the stat.
        var isAllUpgradesUnlocked = true;
        foreach (var unlockable in _unlockables)
        {
            if (unlockable.IsUnlocked) continue;
            
            isAllUpgradesUnlocked = false;
            break;
        }

        if (isAllUpgradesUnlocked)
        {
            var itemDataStatData = new ItemDataActionStatData(GetItemData().Guid);
            ApplyStat(_unlockAllUpgradesAchievementStat, itemDataStatData);
        }
    }

    #endregion

    #region Destroyable

    /// <summary>
    /// Undoes the subscriptions made in TryConnectPowerLevelController and CustomAwake, and removes
    /// the machine from the AI registry.
    /// </summary>
    private void OnDestroy()
    {
        if (_powerController != null)
        {
            _powerController.OnControllingFinished -= UpdatePowerLevelStatus;
        }

        if (_workProgressVisualizer != null)
        {
            _normalizedProgress.OnReachedMaxValue -= _workProgressVisualizer.OnEndProgress;
            _normalizedProgress.OnReachedMinValue -= _workProgressVisualizer.OnStartProgress;
        }

        UnregisterUsableItem();
    }

    #endregion

    #region Power

    /// <summary>
    /// Uses if the shape of a producer is changed
    /// </summary>
    private void TryConnectPowerLevelController()
    {
        // Only an active, unlocked controller is hooked up. Otherwise the status falls back to
        // _defaultPowerLevel through GetPowerLevel.
        if (IsPowerLevelControllerUnlocked)
        {
            _powerController.RegisterMachine(this);
            // The handler is removed before it is added, so repeated calls from CustomAwake and
            // RefreshAfterUpgrade leave exactly one subscription.
            _powerController.OnControllingFinished -= UpdatePowerLevelStatus;
            _powerController.OnControllingFinished += UpdatePowerLevelStatus;
            // Snaps the controller to a step before its value is read just below.
            _powerController.MoveToClosestStep();
        }

        // Runs even when the controller is locked, so the status is reset to the default level.
        TryUpdatePowerLevelStatus(GetPowerLevel());
    }

    /// <summary>
    /// Handler for the end of controller input: maps the controller's current value through the
    /// range table to a status.
    /// </summary>
    private void UpdatePowerLevelStatus()
    {
        if (_powerLevelRange == null) return;

        // Reads _powerController without a null check, so this relies on being called only after
        // TryConnectPowerLevelController subscribed it.
        var powerLevelValue = _powerController.Value.Value;
        var powerLevelStatus = _powerLevelRange.GetKeyByRange(powerLevelValue);

        if (TryUpdatePowerLevelStatus(powerLevelStatus))
        {
            Logger?.Log(LogType.Log, "Machine", this,
                $"Power level status has been updated on {powerLevelStatus} ({transform.name})");
        }
    }

    /// <summary>
    /// Same mapping as UpdatePowerLevelStatus, but usable without a subscription; it returns the
    /// default level when the controller cannot be used.
    /// </summary>
    public PowerLevelStatus GetPowerLevel()
    {
        if (!IsPowerLevelControllerUnlocked)
        {
            return _defaultPowerLevel;
        }

        var controlValue = _powerController.Value.Value;
        return _powerLevelRange.GetKeyByRange(controlValue);
    }

    /// <summary>
    /// Returns false and stays silent when the status is unchanged, which keeps repeated controller
    /// releases on one band from spamming notifications.
    /// </summary>
    private bool TryUpdatePowerLevelStatus(PowerLevelStatus powerLevelStatus)
    {
        if (powerLevelStatus == CurrentPowerLevelStatus) return false;

        CurrentPowerLevelStatus = powerLevelStatus;
        OnPowerLevelStatusChanged?.Invoke(CurrentPowerLevelStatus);
        
        // The status notification is shown here only for player-adjustable power; TurnOn shows it
        // regardless.
        if(IsPowerLevelControllerUnlocked) ShowPowerLevelStatusNotification();

        return true;
    }
    
    #endregion

    #region Behaviour

    #region Use functions

    public virtual void PlayOptionalAnimation(Ingredient ingredient = null)
    {
    }

    public virtual bool UseIngredientOnMachine(Ingredient ingredient, ServiceLocator caller = null) => false;

    /// <summary>
    /// Builds the info panel rows: first one technical-status row, then a header and one row per
    /// visible upgrade.
    /// </summary>
    public virtual List<AdditionalInfoFieldContent> GetInfo()
    {
        var result = new List<AdditionalInfoFieldContent>();

        #region Technical status

        Color color;
        int percentage;

        // The colour follows the technical status: green-type success for Operational, then
        // default, warning and error as the status worsens.
        if (_maintenanceController != null)
        {
            switch (_maintenanceController.TechnicalStatus)
            {
                case TechnicalStatus.Operational:
                    color = _successColor;
                    break;
                case TechnicalStatus.Damaged:
                    color = _defaultColor;
                    break;
                case TechnicalStatus.Critical:
                    color = _warningColor;
                    break;
                case TechnicalStatus.Broken:
                    color = _errorColor;
                    break;
                default:
                    color = _defaultColor;
                    break;
            }

            // Shown as remaining health; for example, DamageLevel 25 gives 75%.
            percentage = Mathf.Abs(100 - _maintenanceController.DamageLevel);
            var optimalTechnicalStatusField = new AdditionalInfoFieldContent(TranslationKeys.Translate(TranslationKeys.TechnicalStatus),
            $"{TranslationKeys.GetTranslation(TranslationKeys.GeneralPrefix, _maintenanceController.TechnicalStatus.ToString())} ({percentage:F0}%)",
            valueColor: color);
            
            result.Add(optimalTechnicalStatusField);
        }
        else
        {
            // Without a maintenance controller, the machine always reports Operational at 100%.
            var defaultTechnicalStatusField = new AdditionalInfoFieldContent(TranslationKeys.Translate(TranslationKeys.TechnicalStatus),
            $"{TranslationKeys.GetTranslation(TranslationKeys.GeneralPrefix, TechnicalStatus.Operational.ToString())} ({100:F0}%)",
            valueColor: _successColor);
            
            result.Add(defaultTechnicalStatusField);
        }

        #endregion

        #region Upgrades

        // Upgrades are listed only when a progression manager exists and at least one non-hidden
        // upgrade was found.
        if (_progressionManager != null && _possibleUpgrades is { Count: > 0 } )
        {
            var upgradesHeaderField = new AdditionalInfoFieldContent(
                TranslationKeys.Translate(TranslationKeys.PossibleUpgrades) + ":",
                string.Empty);
            
            result.Add(upgradesHeaderField);
            
            foreach (var upgradeType in _possibleUpgrades)
            {
                // Types the progression manager cannot resolve are skipped, as are form shapes and
                // icing nozzles.
                if (!_progressionManager.TryGetUnlockable(upgradeType, out var unlockable)) continue;
                {
                    if (unlockable is UnlockableFormShape || unlockable is UnlockableIcingNozzle) continue;
                    {
                        // Installed or Missing comes from the progression manager's unlock state,
                        // not from the child Unlockable's IsUnlocked.
                        var upgradeField = new AdditionalInfoFieldContent(
                            TranslationKeys.GetTranslation(TranslationKeys.UnlocksPrefix, upgradeType.ToString()),
                            TranslationKeys.GetTranslation(TranslationKeys.GeneralPrefix, _progressionManager.IsUnlocked(upgradeType) ? "Installed" : "Missing"),
                            valueColor: _progressionManager.IsUnlocked(upgradeType) ? _successColor : _errorColor);
                    
                        result.Add(upgradeField);
                    }
                }
            }
        }

        #endregion

        return result;
    }

    public virtual bool CheckIngredientInMachine(Ingredient ingredient, ServiceLocator caller = null) => false;

    #region Maintenance

    /// <summary>
    /// Default for subclasses without per-controller info: there is no text and the result is
    /// false.
    /// </summary>
    public virtual bool TryGetControllerInfo(MachineElementController controller,
        out string controllerInfo)
    {
        controllerInfo = string.Empty;
        return false;
    }

    #endregion

    #endregion

    #region Work

    /// <summary>
    /// Uses for turning on a machine
    /// </summary>
    public virtual void TryToTurnOn()
    {
    }

    /// <summary>
    /// Default lets any caller turn the machine off.
    /// </summary>
    public virtual bool TryToTurnOff() => true;

    /// <summary>
    /// Uses to turning off a machine
    /// </summary>
    protected virtual void TurnOff()
    {
        // The stat is counted only when the machine was actually working, so it must be checked
        // before IsWorking is cleared below.
        if (this._turningOffStat != null && IsWorking.Value == true)
        {
            var stat = new ItemDataActionStatData(GetItemData().Guid);
            ApplyStat(this._turningOffStat, stat);
        }

        IsWorking.Value = false;

        // Stopping Work and clearing the handle is what lets a later TurnOn start a fresh Work
        // coroutine.
        if (_workCoroutine != null)
        {
            StopCoroutine(_workCoroutine);
            _workCoroutine = null;
        }

        if (_progressCoroutine != null)
        {
            StopCoroutine(_progressCoroutine);
            _progressCoroutine = null;
        }

        // Drains the bar at one unit per second instead of resetting it at once.
        StartCoroutine(DecreaseProgressVisualization());

        if (_powerManager != null)
        {
            // Releases the share of grid power that CheckAvailablePower reserved.
            _powerManager.SetPowerUsageForMachine(this, 0f);
        }

        Logger?.Log(LogType.Log, "Machine", this, $"The machine turn off ({transform.name})");
        // Not forced, so machines with _showSteamFarts off leave their steam untouched.
        UpdateSteamFartGenerator(0f, false);

        if (_workVFXPlayer != null)
        {
            _workVFXPlayer.StopAll();
        }
    }

    /// <summary>
    /// Uses to turning on a machine
    /// </summary>
    protected virtual bool TurnOn(bool checkPower = true, bool startWork = true, bool updateSteamEffect = true)
    {
        // Checks run in order: repair state, then power. Each failure has already sent its own
        // notification, and nothing is changed on failure.
        if (!IsOperational())
        {
            return false;
        }

        // With checkPower true, the successful path of CheckAvailablePower also sets this
        // machine's power usage.
        if (checkPower && !CheckAvailablePower())
        {
            return false;
        }

        ShowPowerLevelStatusNotification();

        IsWorking.Value = true;

        if (startWork)
        {
            // A running Work coroutine is kept, so calling TurnOn twice does not start two.
            if (_workCoroutine == null)
            {
                _workCoroutine = StartCoroutine(Work());
            }
        }

        // Unlike TurnOff, this stat is counted on every successful call, even if the machine was
        // already working.
        if (this._turningOnStat != null)
        {
            var stat = new ItemDataActionStatData(GetItemData().Guid);
            ApplyStat(this._turningOnStat, stat);
        }

        // Called with no arguments, so the intensity comes from _powerLevelModifiers for the
        // current status.
        if (updateSteamEffect)
        {
            UpdateSteamFartGenerator();
        }

        if (_workVFXPlayer != null)
        {
            _workVFXPlayer.PlayAll();
        }

        Logger?.Log(LogType.Log, "Machine", this, $"The machine turn on ({transform.name})");

        return true;
    }

    /// <summary>
    /// Has a side effect: each call on a machine that needs repair sends a side notification.
    /// CanBeInteractedWith calls it too.
    /// </summary>
    protected bool IsOperational()
    {
        if (_maintenanceController != null && !_maintenanceController.IsOperational)
        {
            if (_notificationsSystem != null)
            {
                _notificationsSystem.SendSideNotification(
                    TranslationKeys.Translate(TranslationKeys.MachineRequiresRepair,
                        new TranslationParameter(TranslationKeys.ItemKey, GetName())), NotificationType.Warning);
            }

            Logger?.Log(LogType.Log, "Machine", this,
                $"[Notification] The machine requires repair - item: {GetName()} ({transform.name})");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Warning that the machine has finished and should be turned off; subclasses decide when to
    /// send it.
    /// </summary>
    protected void ShowMachineShouldBeTurnedOffNotification()
    {
        if (_notificationsSystem == null) return;

        _notificationsSystem.SendSideNotification(
            TranslationKeys.Translate(TranslationKeys.MachineShouldBeTurnedOff,
                new TranslationParameter(TranslationKeys.ItemKey, GetName())), NotificationType.Warning);

        Logger?.Log(LogType.Log, "Machine", this,
            $"[Notification] The machine finished its work. Should be turn off ({transform.name})");
    }

    /// <summary>
    /// Sent when the grid cannot cover the lower bound of the current status band.
    /// </summary>
    private void ShowNotEnoughPowerForPowerLevelNotification()
    {
        if (_notificationsSystem == null) return;

        var itemNameParameter = new TranslationParameter(TranslationKeys.ValueKey, GetName());

        // The status is passed as its enum name, not as a translated string.
        var powerLevelStatusParameter =
            new TranslationParameter(TranslationKeys.Value2Key, CurrentPowerLevelStatus.ToString());

        var parameters = new List<TranslationParameter>() { itemNameParameter, powerLevelStatusParameter };

        _notificationsSystem.SendSideNotification(
            TranslationKeys.Translate(TranslationKeys.NotEnoughPowerForPowerLevel, parameters.ToArray()),
            NotificationType.Warning);

        Logger?.Log(LogType.Log, "Machine", this,
            $"[Notification] The machine has not enough power for power level - {CurrentPowerLevelStatus} ({transform.name})");
    }

    private void ShowNotEnoughPowerForMachineNotification()
    {
        if (_notificationsSystem == null) return;

        _notificationsSystem.SendSideNotification(
            TranslationKeys.Translate(TranslationKeys.MachinePowerLevelPowerless,
                new TranslationParameter(TranslationKeys.ValueKey, GetName())), NotificationType.Warning);
    }

    /// <summary>
    /// If the machine has no minimal power value - always returns true
    /// </summary>
    protected bool CheckAvailablePower()
    {
        // Machines whose minimum consumption is 0 or less skip every power check and reserve no
        // power.
        if (MinPowerConsumption <= 0) return true;

        // A machine that needs power but has no power manager cannot start.
        if (_powerManager == null) return false;

        if (!_powerManager.IsPowerAvailable)
        {
            ShowNotEnoughPowerForMachineNotification();
            return false;
        }

        // A status with no band (Powerless in the default table) passes unless it is Powerless
        // itself, and no usage is reserved.
        if (!_powerLevelRange.TryGetMinMax(CurrentPowerLevelStatus, out var minMax))
        {
            return CurrentPowerLevelStatus != PowerLevelStatus.Powerless;
        }

        // Example: with a band of 0.16..0.49 and 0.1 power in the grid, the machine refuses to
        // start.
        if (_powerManager.CurrentPowerAmount < minMax.min)
        {
            ShowNotEnoughPowerForPowerLevelNotification();
            return false;
        }

        // The reserved usage is a random point in the band (both ends inclusive for floats), so
        // two starts at the same level can draw different power.
        _powerManager.SetPowerUsageForMachine(this, UnityEngine.Random.Range(minMax.min, minMax.max));

        return CurrentPowerLevelStatus != PowerLevelStatus.Powerless;
    }

    /// <summary>
    /// Sends the localized message for the current status. Machines that need no power never get
    /// one.
    /// </summary>
    private void ShowPowerLevelStatusNotification()
    {
        if (MinPowerConsumption <= 0) return;

        // Statuses missing from the notification map are shown nothing. Nothing is shown without
        // a notifications system.
        if (_notificationsSystem == null) return;
        if (!_powerLevelStatusNotifications.TryGetValue(CurrentPowerLevelStatus, out var notification)) return;

        var itemNameParameter = new TranslationParameter(TranslationKeys.ValueKey, Name);
        _notificationsSystem.SendSideNotification(
            TranslationKeys.Translate(notification.Item1, itemNameParameter),
            notification.Item2);
    }

    /// <summary>
    /// Tries the power-level table first and the technical-status table second, each with modifier
    /// 1. The out values describe the failure that fired; they are -1 and 1 when none did.
    /// </summary>
    public bool CheckIfShouldFail(out int percentageModifier, out int signModifier)
    {
        percentageModifier = -1;
        signModifier = 1;

        // Failures are suppressed during the tutorial.
        if (_tutorialManager != null && _tutorialManager.IsTutorial)
        {
            return false;
        }

        // With the default tables, Optimal has no fail entry, so an optimal machine can only fail
        // through its technical status here.
        if (CheckIfShouldFail(_powerLevelFailChance, CurrentPowerLevelStatus, out percentageModifier,
                out signModifier))
        {
            return true;
        }

        // Technical status is only checked when a maintenance controller is present, as in
        // CheckIfShouldFailDueToTechnicalStatus.
        if (_maintenanceController != null && CheckIfShouldFail(_technicalStatusFailChance, _maintenanceController.TechnicalStatus,
                out percentageModifier, out signModifier))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Technical-status-only variant. failChanceModifier scales the roll as described in the
    /// generic overload.
    /// </summary>
    public bool CheckIfShouldFailDueToTechnicalStatus(out int percentageModifier, out int signModifier,
        float failChanceModifier = 1)
    {
        percentageModifier = -1;
        signModifier = 1;

        // A machine without maintenance has no technical status, so it cannot fail this way.
        if (_maintenanceController == null)
        {
            return false;
        }

        if (_tutorialManager != null && _tutorialManager.IsTutorial)
        {
            return false;
        }

        if (CheckIfShouldFail(_technicalStatusFailChance, _maintenanceController.TechnicalStatus,
                out percentageModifier, out signModifier, failChanceModifier))
        {
            Logger?.Log(LogType.Log, "Machine", this, $"The machine should fail due to technical status ({transform.name})");
            return true;
        }

        return false;
    }

    /// <summary>
    /// Power-level-only variant; Optimal is excluded explicitly, whatever the table holds.
    /// </summary>
    public bool CheckIfShouldFailDueToPowerLevel(out int percentageModifier, out int signModifier,
        float failChanceModifier = 1)
    {
        percentageModifier = -1;
        signModifier = 1;

        if (CurrentPowerLevelStatus == PowerLevelStatus.Optimal)
        {
            return false;
        }

        if (CheckIfShouldFail(_powerLevelFailChance, CurrentPowerLevelStatus, out percentageModifier,
                out signModifier, failChanceModifier))
        {
            Debug.Log($"Should fail is true due to power level: {CurrentPowerLevelStatus}");
            return true;
        }

        return false;
    }

    /// <summary>
    /// Uses to check a failing because of a status of some stat action (power or technical status)
    /// </summary>
    /// <returns>Returns true if failing must be</returns>
    private bool CheckIfShouldFail<T>(EnumValueList<T, int> failChance, T status, out int percentageModifier,
        out int signModifier, float failChanceModifier = 1) where T : Enum
    {
        // Two stages: the roll decides whether a failure happens, then GetModifiersForFail draws
        // its size and direction. A status missing from the table never fails.
        percentageModifier = -1;
        signModifier = 1;

        if (!failChance.TryGetValue(status, out var chance))
        {
            return false;
        }

        // A roll of 0..100 scaled by the modifier is compared against the stored chance, so with
        // the default modifier 1 a chance of 50 fails half the time; a modifier of 0.4 shrinks the
        // roll to 0..40, so a chance of 50 always fails.
        if (UnityEngine.Random.Range(0f, 100f) * failChanceModifier > chance)
        {
            return false;
        }

        return GetModifiersForFail(failChance, status, out percentageModifier, out signModifier);
    }

    /// <summary>
    /// Draws the failure's size from the status's min..max band and picks a random sign with equal
    /// odds.
    /// </summary>
    public bool GetModifiersForFail<T>(EnumValueList<T, int> failChance, T status, out int percentageModifier,
        out int signModifier) where T : Enum
    {
        percentageModifier = -1;
        signModifier = 1;

        // Returns false with the -1/1 defaults when the status has no band, even if the chance
        // roll has already passed.
        if (!failChance.TryGetMinMax(status, out var minMax))
        {
            return false;
        }

        // The integer Random.Range excludes max, so a band of 15..30 yields 15 to 29.
        percentageModifier = UnityEngine.Random.Range(minMax.min, minMax.max);
        // Range(0, 2) gives 0 or 1, so the result is -1 or +1 with equal odds.
        signModifier = UnityEngine.Random.Range(0, 2) == 0 ? -1 : 1;
        return true;
    }

    /// <summary>
    /// Implement work for product
    /// </summary>
    protected virtual IEnumerator Work()
    {
        // Base machines do no work; subclasses replace this, and TurnOn keeps its handle in
        // _workCoroutine.
        yield break;
    }

    /// <summary>
    /// Fills the bar from its current value to the maximum in about duration seconds.
    /// </summary>
    IEnumerator IncreaseProgressVisualization(float duration)
    {
        while (_normalizedProgress.Value < _normalizedProgress.MaxValue)
        {
            // With duration 4, each second adds 0.25, so an empty bar fills in four seconds.
            _normalizedProgress.Value = Mathf.MoveTowards(_normalizedProgress.Value, _normalizedProgress.MaxValue,
                Time.deltaTime / duration);
            yield return null;
        }

        // Snaps to the exact maximum so the reached-max event sees the final value.
        _normalizedProgress.Value = _normalizedProgress.MaxValue;
    }

    /// <summary>
    /// Empties the bar at a fixed rate of one unit per second, so a full 0..1 bar takes one second.
    /// </summary>
    IEnumerator DecreaseProgressVisualization()
    {
        while (_normalizedProgress.Value > _normalizedProgress.MinValue)
        {
            _normalizedProgress.Value =
                Mathf.MoveTowards(_normalizedProgress.Value, _normalizedProgress.MinValue, Time.deltaTime);
            yield return null;
        }

        _normalizedProgress.Value = _normalizedProgress.MinValue;
    }

    #region Visuals

    /// <summary>
    /// An intensity below 0 means "use the modifier for the current power status". force bypasses
    /// the _showSteamFarts setting.
    /// </summary>
    protected void UpdateSteamFartGenerator(float intensity = -1f, bool force = false)
    {
        if (_steamFartGenerator == null) return;

        // A generator that is present but disabled by _showSteamFarts still responds to forced
        // calls, such as the one made in CustomAwake.
        if (!_showSteamFarts && !force) return;

        // With no power in the grid the steam stops whatever intensity was asked for; this is
        // only read when there is a power manager.
        if (_powerManager != null && _powerManager.CurrentPowerAmount <= 0)
        {
            _steamFartGenerator.UpdateIntensity(0f);
            return;
        }

        // Example: UpdateSteamFartGenerator(0f, false) sets 0, while the default -1 reads
        // _powerLevelModifiers for CurrentPowerLevelStatus.
        _steamFartGenerator.UpdateIntensity(intensity >= 0f ? intensity : _powerLevelModifiers.GetValue(CurrentPowerLevelStatus));
    }

    #endregion
    #endregion

    #region Additional data
    
    /// <summary>
    /// Prefers the item-data name and falls back to the GameObject's name.
    /// </summary>
    private string GetName()
    {
        TryGetComponent(out ItemDataContainer itemData);
        if (itemData != null)
        {
            return itemData.ItemData.GetItemName();
        }
        // Reached when there is no ItemDataContainer on this object.
        return gameObject.name;
    }

    /// <returns>Returns item data of machine or null if it has no item data struct</returns>
    public ItemData GetItemData()
    {
        TryGetComponent(out ItemDataContainer itemData);
        if (itemData != null)
        {
            return itemData.ItemData;
        }

        return null;
    }

    /// <summary>
    /// Refreshes the info panel text when a ShowAdditionalInfo component was found in CustomAwake.
    /// </summary>
    public void UpdateInfo()
    {
        if (_showAdditionalInfo == null) return;

        _showAdditionalInfo.UpdateText();
    }

    /// <summary>
    /// Uses for start an increasing of a progress visualization
    /// </summary>
    protected void UpdateProgressVisualization()
    {
        // The earlier fill is stopped so that only one coroutine drives the bar. The new fill
        // continues from the current value, not from zero.
        if (_progressCoroutine != null)
        {
            StopCoroutine(_progressCoroutine);
        }

        _progressCoroutine = StartCoroutine(IncreaseProgressVisualization(CalculateWorkDuration()));
    }

    /// <summary>
    /// Uses to calculate work duration for work progress visualization
    /// </summary>
    protected virtual float CalculateWorkDuration()
    {
        // Example: a default duration of 10 with a modifier of 0.8 for the current status gives an
        // 8-second fill.
        return _defaultWorkDuration * _powerLevelModifiers.GetValue(CurrentPowerLevelStatus);
    }

    #endregion

    #region Stats

    /// <summary>
    /// A null stat is ignored. Without data, the stat is added in its plain form.
    /// </summary>
    protected void ApplyStat(ActionStat actionStat, AActionStatData statData = null)
    {
        if (actionStat == null)
        {
            return;
        }

        if (statData == null)
        {
            _statsManager.AddStat(actionStat);
            return;
        }

        _statsManager.AddStat(actionStat, statData);
    }

    #endregion

    #region Visuals

    /// <summary>
    /// Replaces the built-in fallback colors with the visual manager's palette. The fallbacks
    /// remain when the manager is missing.
    /// </summary>
    private void InitializeColors()
    {
        if (_visualsManager == null) return;

        _warningColor = _visualsManager.GetColor(ColorType.Warning);
        _errorColor = _visualsManager.GetColor(ColorType.Error);
        _defaultColor = _visualsManager.GetColor(ColorType.Info);
        _successColor = _visualsManager.GetColor(ColorType.Success);
        _parameterColor = _visualsManager.GetColor(ColorType.Parameter);
    }

    #endregion

    /// <summary>
    /// Collects every blocking reason instead of stopping at the first, and allows interaction only
    /// when the set is empty.
    /// </summary>
    public virtual bool CanBeInteractedWith(out HashSet<FailureReason> failureReasons, ServiceLocator caller = null,
        ServiceLocator itemInHand = null, ServiceLocator itemInInteraction = null)
    {
        failureReasons = new HashSet<FailureReason>();

        if (!IsOperational())
        {
            failureReasons.Add(FailureReason.Broken);
        }

        if (IsWorking.Value)
        {
            failureReasons.Add(FailureReason.IsWorking);
        }

        if (!IsUnlocked)
        {
            failureReasons.Add(FailureReason.NotUnlocked);
        }

        // An upgrade module in hand whose type is already unlocked blocks interaction with
        // AlreadyUnlocked.
        if (_progressionManager != null && itemInHand != null &&
            itemInHand.TryGetServiceLocatorComponent(out UpgradeModuleForMachine upgradeModuleForMachine, true, true) &&
            _progressionManager.IsUnlocked(upgradeModuleForMachine.UnlockType))
        {
            failureReasons.Add(FailureReason.AlreadyUnlocked);
        }

        return failureReasons.Count == 0;
    }

    /// <summary>
    /// Called from CustomAwake; machines flagged neither usable nor controllable by AI are not
    /// registered.
    /// </summary>
    public void RegisterUsableItem()
    {
        if (_aiUsableItemsManager == null) return;

        if (!IsUsableByAI && !IsControllableByAI) return;

        _aiUsableItemsManager.RegisterItem(this);
    }

    /// <summary>
    /// Unregisters without checking the AI flags, so it also runs for machines that were never
    /// registered.
    /// </summary>
    public void UnregisterUsableItem()
    {
        if (_aiUsableItemsManager == null) return;

        _aiUsableItemsManager.UnregisterItem(this);
    }

    #endregion
}
