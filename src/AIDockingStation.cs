/*
 * Links a docking station to the AI robot: CustomStart registers the station and subscribes to the
 * main controller's value events and the AI controller's energy and maintenance-mode events. When
 * the controller's value climbs to within MinMainControllerValue of its maximum while _available
 * is set, ToggleDockingStation releases the robot if it is in maintenance mode; otherwise it docks
 * it by distance when Movement is locked, or queues a call-to-station command when Movement is
 * unlocked. _available is cleared once a toggle passes its checks and set again only when the
 * controller value reaches its minimum, so one full push gives one toggle.
 */
using UnityEngine;

public class AIDockingStation : Machine, IStartable, IInteractable
{
    [ServiceLocatorComponent]
    protected AIUpgradeManager _aiUpgradeManager;
    [ServiceLocatorComponent]
    protected AIController _aiController;
    [SerializeField] private Transform _rotationPoint;
    [SerializeField] private Transform _spawnPoint;
    [SerializeField] private Transform _callPoint;
    [SerializeField] private ActionStat _onActionStat;
    [SerializeField] private ActionStat _offActionStat;
    [SerializeField] private BarometerController _batteryGauge;
    [SerializeField] private LightIndicator _lightIndicator;
    [SerializeField] private Animator _animator;
    
    private bool _available;
    
    public Transform RotationPoint => _rotationPoint;
    public Transform SpawnPoint => _spawnPoint;
    public Transform CallPoint => _callPoint;
        
    public void CustomStart()
    {
        if (_aiUpgradeManager != null)
        {
            _aiUpgradeManager.RegisterDockingStation(this);
        }
        if (MainController != null)
        {
            MainController.Value.OnValueChanged += TryToggleDockingStation;
            MainController.Value.OnReachedMinValue += ResetAvailability;
            // Starts available only below the trigger threshold; e.g. MaxValue 1 and
            // MinMainControllerValue 0.1 give 0.9, so a start at 0.95 waits for the minimum first.
            _available = MainController.Value.Value < MainController.Value.MaxValue - MinMainControllerValue;
        }
        if (_aiController != null)
        {
            _aiController.OnEnergyChanged += UpdateBatteryGauge;
        }
        
        if (_lightIndicator != null)
        {
            if (_aiController != null)
            {
                _aiController.OnMaintenanceModeChanged += (isInMaintenanceMode,_) => _lightIndicator.SetState(isInMaintenanceMode);
                // Sets the light now rather than waiting for the first mode change.
                _lightIndicator.SetState(_aiController.IsInMaintenanceMode);
            }
            else
            {
                _lightIndicator.SetState(false);
            }
        }
        
        // Maintenance-mode stats are tracked only when both stats and the AI controller are
        // assigned.
        if (_offActionStat != null && _onActionStat != null && _aiController != null)
        {
            _aiController.OnMaintenanceModeChanged += (isInMaintenanceMode,_) => AddMaintenanceModeStat(isInMaintenanceMode);
        }
    }
    
    private void UpdateBatteryGauge(float currentBatteryLevel)
    {
        if (_batteryGauge == null) return;
        
        // Scaled against the robot's MaxEnergy, not the gauge's default maximum.
        _batteryGauge.SetValue(currentBatteryLevel, _aiController.MaxEnergy);
    }
    
    private void ResetAvailability()
    {
        _available = true;
    }

    private void TryToggleDockingStation(float oldValue, float newValue)
    {
        if (MainController == null) return;
        if (!_available) return;
        if (MainController.Value.Value < MainController.Value.MaxValue - MinMainControllerValue) return;
        
        ToggleDockingStation();
    }
        
    private void ToggleDockingStation()
    {
        if (_aiUpgradeManager == null) return;
        if (_aiController == null) return;
        if (_aiUpgradeManager.DockingStation == null) return;
        
        // Cleared only after all three guards pass; the next toggle waits for ResetAvailability.
        _available = false;
            
        if (_aiController.IsInMaintenanceMode)
        {
            _aiController.Actions.ReleaseRobotFromDockingStation();
        }
        else
        {
            // Without Movement no command is queued: maintenance mode is set from whether the
            // robot stands within 0.5 units of the station, and the event fires, with true as its
            // second argument, only if the flag flipped.
            if (!_aiUpgradeManager.IsFunctionUnlocked(AIFunctionType.Movement))
            {
                var anchor = _aiController.IsInMaintenanceMode;
                _aiController.IsInMaintenanceMode = _aiUpgradeManager.DockingStation != null && Vector3.Distance(_aiUpgradeManager.DockingStation.transform.position, _aiController.RichAI.transform.position) < 0.5f;
                if (_aiController.IsInMaintenanceMode != anchor)
                {
                    _aiController.OnMaintenanceModeChanged?.Invoke(_aiController.IsInMaintenanceMode, true);
                    return;
                }
            }
            else
            {
                // Passed as a lambda, so AddCreateCommandAction decides when
                // CallRobotToDockingStation runs.
                _aiController.AddCreateCommandAction(() =>
                {
                    return _aiController.Actions.CallRobotToDockingStation();
                });
            }
        }
    }

    private void AddMaintenanceModeStat(bool status)
    {
        _statsManager.AddStat(status ? _onActionStat : _offActionStat);
    }

    public void SetAnimation(bool status)
    {
        // Plays only when Movement is unlocked; true fires In, false fires Out.
        if (!_aiController.AreFunctionsUnlocked(AIFunctionType.Movement)) return;
        
        _animator.SetTrigger(status ? "In" : "Out");
    }

    public override System.Collections.Generic.List<AdditionalInfoFieldContent> GetInfo()
    {
        var additionList = new System.Collections.Generic.List<AdditionalInfoFieldContent>();
            
        // Without the visuals manager no colours can be resolved, so an error is logged and an
        // empty list returned.
        if (_visualsManager == null)
        {
            Logger?.Log(LogType.Error, "Nougat", this, "VisualsManager is missing");
            return additionList;
        }

        if (_aiController != null)
        {
            string mntModeInfo = TranslationKeys.GetTranslation(TranslationKeys.AIPrefix, "Maintenance mode");
            string mntModeInfoValue = TranslationKeys.GetTranslation(TranslationKeys.GeneralPrefix, _aiController.IsInMaintenanceMode ? "On" : "Off");
            var mntModeContent = new AdditionalInfoFieldContent(mntModeInfo, mntModeInfoValue, 
                valueColor: _aiController.IsInMaintenanceMode ? _visualsManager.GetColor(ColorType.Success) : _visualsManager.GetColor(ColorType.Error));
            additionList.Add(mntModeContent);
                
            string energyInfo = TranslationKeys.GetTranslation(TranslationKeys.AIPrefix, "Battery status");
            // F0 rounds to a whole percent, so 57.6 shows as 58%; the colour is success above 20,
            // warning above 10, else error, so exactly 20 is warning and exactly 10 is error.
            var energyValue = string.Format("{0:F0}%", _aiController.EnergyPercentage);
            var energyContent = new AdditionalInfoFieldContent(energyInfo, energyValue, 
                valueColor: _aiController.EnergyPercentage > 20 ? _visualsManager.GetColor(ColorType.Success) 
                    : _aiController.EnergyPercentage > 10 ? _visualsManager.GetColor(ColorType.Warning) 
                    : _visualsManager.GetColor(ColorType.Error));
            additionList.Add(energyContent);
        }

        return additionList;
    }
    
    public override bool CanBeInteractedWith(out System.Collections.Generic.HashSet<FailureReason> failureReasons, ServiceLocator caller = null, ServiceLocator itemInHand = null, ServiceLocator itemInInteraction = null)
    {
        failureReasons = new System.Collections.Generic.HashSet<FailureReason>();
        
        // Blocks only while the station is unavailable and its controller is not in use; a running
        // robot animation blocks too, and the set holds Unavailable once even if both checks add
        // it.
        if (!_available && (MainController == null || !MainController.InUsing))
        {
            failureReasons.Add(FailureReason.Unavailable);
            
        }
        if (_aiController != null && _aiController.AnimatedNow)
        {
            failureReasons.Add(FailureReason.Unavailable);
        }

        return failureReasons.Count == 0;
    }
}
