/*
 * Heats a connected heatable machine while a steam valve, read through MainController, is at or
 * above _minMainControllerValue. Start subscribes OnSteamValveValueChanged to the valve value, and
 * that handler turns the heater on or off and adjusts audio and steam. Work then polls available
 * power every ConsumptionRate seconds until the heater stops or power runs short. SetHeatable and
 * ClearHeatable bind one IHeatable in both directions and attach the unlocked thermometers to its
 * AverageTemperature, while RefreshAfterUpgrade re-attaches them after upgrades.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A type of machine used to heat up other machines.
/// </summary>
public class Heater : Machine
{
    [SerializeField] private VisualsController _visualsController;
    [SerializeField] private AudioPlayer _audioPlayer;
    [SerializeField] private AudioSource _audioSource;
    [SerializeField] private AudioStorage _audioStorage;
    /// <summary>
    /// Seconds over which the Intensity visual parameter moves to its new value.
    /// </summary>
    [SerializeField, Range(0.1f, 5f)] private float _visualsChangeDuration = 2f;
    [SerializeField] protected Thermometer _digitalThermometer;
    [SerializeField] protected Thermometer _analogThermometer;
    [SerializeField] protected Thermostat _thermostat;
    [SerializeField] protected UnlockType _digitalThermometerUnlockType = UnlockType.HeaterDigitalThermometer;
    [SerializeField] protected UnlockType _analogThermometerUnlockType = UnlockType.HeaterAnalogThermometer;
    [SerializeField] protected UnlockType _thermostatUnlockType = UnlockType.HeaterThermostat;
    
    [field: SerializeField] public float SteamValveDeadZone { get; set; }

    /// <summary>
    /// Needs all four: the component, it being active and enabled, its own unlock flag, and the
    /// progression unlock; the analog and thermostat checks follow the same pattern.
    /// </summary>
    public bool IsDigitalThermometerUnlocked => 
        _digitalThermometer != null && _digitalThermometer.isActiveAndEnabled && _digitalThermometer.IsUnlocked
        && _progressionManager != null && _progressionManager.IsUnlocked(_digitalThermometerUnlockType);
    public bool IsAnalogThermometerUnlocked => 
        _analogThermometer != null && _analogThermometer.isActiveAndEnabled && _analogThermometer.IsUnlocked 
        && _progressionManager != null && _progressionManager.IsUnlocked(_analogThermometerUnlockType);
    public bool IsThermometerUnlocked => IsDigitalThermometerUnlocked || IsAnalogThermometerUnlocked;
    public bool IsThermostatUnlocked => 
        _thermostat != null && _thermostat.isActiveAndEnabled && _thermostat.IsUnlocked 
        && _progressionManager != null && _progressionManager.IsUnlocked(_thermostatUnlockType);
    
    public bool IsHeatableConnected => _heatable != null;
    public IHeatable Heatable => _heatable;
    /// <summary>
    /// The single connected machine, set and cleared only through SetHeatable and ClearHeatable,
    /// which also keep thermometer subscriptions in step.
    /// </summary>
    private IHeatable _heatable;
    
    private void Start()
    {
        // Without a valve the heater never subscribes, so valve changes never turn it on.
        if (MainController == null)
        {
            Debug.LogError("Steam valve is not set on " + gameObject.name);
            
            return;
        }
        
        MainController.Value.OnValueChanged += OnSteamValveValueChanged;
        // Calling the handler once, with NaN as the unused old value, applies the valve's current
        // setting at start.
        OnSteamValveValueChanged(float.NaN, MainController.Value.Value);
    }

    public override void RefreshAfterUpgrade()
    {
        base.RefreshAfterUpgrade();
        
        // Removing before adding keeps a thermometer from being subscribed twice when it was
        // already attached before the upgrade.
        UnsubscribeThermometerListeners();
        SubscribeThermometerListeners();
        
        if (IsThermostatUnlocked)
        {
            // Hands this heater to the thermostat once it is unlocked.
            _thermostat.SetHeater(this);
        }
    }

    private void OnSteamValveValueChanged(float a, float value)
    {
        // At or above the threshold the heater turns on, or, if already running, replays audio
        // with the valve value as volume; below it the heater stops and goes silent.
        if (value >= _minMainControllerValue)
        {
            if (!IsWorking)
            {
                TurnOn(updateSteamEffect: true);
            }
            else
            {
                PlayAudio(value);
            }
        }
        else
        {
            if (IsWorking) TurnOff();

            StopAudio();
        }
        
        if (!IsWorking) return;

        // Also runs right after a fresh TurnOn, so the steam value TurnOn set is replaced by the
        // valve value clamped to 0–1, e.g. 1.3 gives 1.
        UpdateSteamFartGenerator(Mathf.Clamp(value, 0f, 1f));
    }
    
    public override void TryToTurnOn()
    {
        if (IsWorking) return;
        if (MainController == null || MainController.Value == null) return;
        if (MainController.Value.Value < _minMainControllerValue) return;
        // An active unlocked thermostat that wants the heater off blocks this start.
        if (IsThermostatUnlocked && _thermostat.IsOn && _thermostat.HeaterShouldBeOff) return;

        // Power is not checked at start; Work turns the heater off once power runs short.
        TurnOn(checkPower: false);
    }

    protected override bool TurnOn(bool checkPower = true, bool startWork = true, bool updateSteamEffect = true)
    {
        // Steam is updated below instead; the base call always gets false whatever
        // updateSteamEffect says.
        if (!base.TurnOn(checkPower, startWork, false)) return false;

        _heatable?.StartHeatingUp();
        PlayAudio(MainController.Value.Value);
        // Steam starts from the inverse of the valve value, e.g. 0.8 gives 0.2.
        UpdateSteamFartGenerator(Mathf.Abs(1f - MainController.Value.Value));
        Logger?.Log(LogType.Log, "Heater", this, "Heater is start working");

        return true;
    }
    
    protected override System.Collections.IEnumerator Work()
    {
        // Without a power manager the loop never starts, so nothing here checks power or turns the
        // heater off.
        if (!_powerManager) yield break;
        
        while (IsWorking.Value)
        {
            ControlVisuals(true);
            if (!CheckAvailablePower())
            {
                TurnOff();
                
                yield break;
            }

            // Visuals and power are rechecked once per ConsumptionRate seconds; leaving the loop
            // because IsWorking became false also ends in TurnOff.
            yield return new WaitForSeconds((float)_powerManager.ConsumptionRate);
        }
        
        TurnOff();
    }

    private void ControlVisuals(bool isOn)
    {
        if (_visualsController == null || MainController == null || MainController.Value == null) return;
        _visualsController.SetVisualParameter("Intensity",  isOn ? MainController.Value.Value : 0f, _visualsChangeDuration);
    }
    
    public override bool TryToTurnOff()
    {
        if (!base.TryToTurnOff()) return false;

        // Returns false when the base allows it but the heater is already off.
        if (!IsWorking) return false;
        
        TurnOff();

        return true;
    }

    protected override void TurnOff()
    {
        base.TurnOff();
        StopAudio();
        ControlVisuals(false);
        
        Logger?.Log(LogType.Log, "Heater", this, "Heater is stop working");
    }
    
    public void SetHeatable(IHeatable heatable)
    {
        if (heatable == null)
        {
            Logger?.Log(LogType.Warning, "Heater", this, "heatable is null");
            
            return;
        }
          
        _heatable = heatable;
        _heatable.SetHeater(this);
        // Thermometers attach only if the heatable already has an AverageTemperature;
        // ClearHeatable is what detaches them.
        SubscribeThermometerListeners();
        Logger?.Log(LogType.Log, "Heater", this, $"{heatable} is set as _heatable");
        
        // Heating starts right away only when the heater is already working with the valve open
        // far enough; otherwise TurnOn starts it later.
        if (MainController == null || MainController.Value.Value < _minMainControllerValue || !IsWorking) return;
            
        _heatable.StartHeatingUp();
        Logger?.Log(LogType.Log, "Heater", this, "_heatable started heating");
    }
    
    public void ClearHeatable()
    {
        if (_heatable == null) return;
        
        // Listeners are removed while _heatable is still set, since the removal reads its
        // AverageTemperature.
        UnsubscribeThermometerListeners();
        _heatable.ClearHeater();
        _heatable = null;
        Logger?.Log(LogType.Log, "Heater", this, "_heatable is cleared");
    }

    public bool TryGetUnlockedThermometer(out Thermometer thermometer)
    {
        thermometer = null;

        if (!IsThermometerUnlocked) return false;
        
        // The digital thermometer wins when both are unlocked.
        if (IsDigitalThermometerUnlocked)
        {
            thermometer = _digitalThermometer;
            
            return true;
        }

        if (IsAnalogThermometerUnlocked)
        {
            thermometer = _analogThermometer;
            
            return true;
        }
        
        return false;
    }
    
    private void PlayAudio(float value)
    {
        if (_audioPlayer == null || _audioSource == null || _audioStorage == null) return;

        _audioPlayer.Volume = value;
        _audioPlayer.PlayEvent(_audioStorage.GetRandomAudioEventVariant(), _audioSource);
    }
    
    private void StopAudio()
    {
        if (_audioPlayer == null || _audioSource == null || _audioStorage == null) return;

        _audioPlayer.StopAudio(_audioSource);
    }
    
    private void SubscribeThermometerListeners()
    {
        if (!IsThermometerUnlocked) return;
        if (_heatable?.AverageTemperature == null) return;
        
        Thermometer thermometerToChangeValuesMemory;
        if (!TryGetUnlockedThermometer(out thermometerToChangeValuesMemory)) return;
        
        // Both thermometers are attached when both are unlocked, each seeded with the current
        // temperature.
        if (IsDigitalThermometerUnlocked)
        {
            _heatable.AverageTemperature.OnValueChanged += _digitalThermometer.SetTemperature;
            _digitalThermometer.Initialize(_heatable.AverageTemperature.Value);
        }
        
        if (IsAnalogThermometerUnlocked)
        {
            _heatable.AverageTemperature.OnValueChanged += _analogThermometer.SetTemperature;
            _analogThermometer.Initialize(_heatable.AverageTemperature.Value);
        }
    }
    
    private void UnsubscribeThermometerListeners()
    {
        if (_heatable?.AverageTemperature == null) return;

        // Removal follows the unlock state at the time of the call and resets each thermometer it
        // detaches.
        if (IsDigitalThermometerUnlocked)
        {
            _heatable.AverageTemperature.OnValueChanged -= _digitalThermometer.SetTemperature;
            _digitalThermometer.Reset();
        }

        if (IsAnalogThermometerUnlocked)
        {
            _heatable.AverageTemperature.OnValueChanged -= _analogThermometer.SetTemperature;
            _analogThermometer.Reset();
        }
    }
    
    public override bool CanBeInteractedWith(out HashSet<FailureReason> failureReasons, ServiceLocator caller = null, ServiceLocator itemInHand = null, ServiceLocator itemInInteraction = null)
    {
        // The base result is discarded; only the collected reasons decide the answer.
        base.CanBeInteractedWith(out failureReasons, caller, itemInHand, itemInInteraction);

        // A thermostat upgrade in hand is refused with MissingUpgrade until a thermometer is
        // unlocked.
        if (itemInHand != null && itemInHand.TryGetServiceLocatorComponent(out UpgradeModuleForMachine upgrade, true) &&
            upgrade.UnlockType == UnlockType.HeaterThermostat && !IsThermometerUnlocked)
        {
            failureReasons.Add(FailureReason.MissingUpgrade);
        }
        
        return failureReasons.Count == 0;
    }
}
