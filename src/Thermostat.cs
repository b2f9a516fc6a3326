/*
 * Switches a heater on and off around a selected target temperature with hysteresis. The
 * selector's fraction maps into _temperatureRange to give the target, which a barometer shows. The
 * thermometer type picks how far below the target the heater starts and how far above it stops.
 * SetHeater must run first: it fetches the heater's unlocked thermometer and subscribes to its
 * temperature. Temperature and selector changes both lead to OnTemperatureChange, which turns the
 * heater on at or below the start temperature and off at or above the stop temperature.
 */
using UnityEngine;

public class Thermostat : MachinePart, ILogger
{
    [field: ServiceLocatorComponent] public ObbeRelLogger.Logger Logger { get; set; }

    [SerializeField]
    private MachineElementController _targetTemperatureSelector;
    [SerializeField]
    private Vector2 _temperatureRange = new(20, 100);

    /// <summary>
    /// Looked up by the thermometer's type through TryGetMinMax; the min is subtracted from the
    /// target to give the start temperature, and the max is added to give the stop temperature.
    /// </summary>
    [SerializeField]
    private EnumValueList<UnlockType, float> _startAndStopTemperatureDifferences = new(0f)
    {
        { UnlockType.HeaterDigitalThermometer, 1f, 0.5f, 0.1f, true },
        { UnlockType.HeaterAnalogThermometer, 2f, 2.5f, 2f, true },
    };

    [SerializeField]
    private BarometerController _temperatureBarometer;

    private Heater _heater;
    private Thermometer _thermometer;

    private float _targetTemperature = 20;
    /// <summary>
    /// Set by a successful turn-off and cleared at or below the start temperature; inside the band
    /// it tells HeaterShouldBeOff which way the temperature is heading.
    /// </summary>
    private bool _isCoolingDown;

    /// <summary>
    /// A missing dependency or missing thresholds yield false. E.g. target 50 with offsets 2 and
    /// 2.5 gives a band of 48 to 52.5: 47 yields false, 53 yields true, and 50 yields true only
    /// while cooling down.
    /// </summary>
    public bool HeaterShouldBeOff
    {
        get
        {
            if(_heater == null)
                return false;

            if(!_heater.IsThermometerUnlocked)
                return false;

            if(_thermometer == null)
                return false;

            float currentTemperature = _thermometer.CurrentTemperature.Value;

            var startStopTemperatures = TryToGetStartAndStopTemperatures(out var temperatures);
            if(!startStopTemperatures)
                return false;

            if(currentTemperature <= temperatures.startTemperature)
                return false;

            if(currentTemperature >= temperatures.stopTemperature)
                return true;

            if(currentTemperature < temperatures.stopTemperature && _isCoolingDown)
                return true;

            if(currentTemperature > temperatures.startTemperature && !_isCoolingDown)
                return false;

            return true;
        }
    }

    /// <summary>
    /// Selector values of 0.02 or lower count as off, so the lowest setting disables control.
    /// </summary>
    public bool IsOn
    {
        get
        {
            if(_targetTemperatureSelector != null)
            {
                return _targetTemperatureSelector.Value != null && _targetTemperatureSelector.Value.Value > .02f;
            }

            return false;
        }
    }

    private void Awake()
    {
        ((ILogger)this).TryRegisterLogger();

        if(_targetTemperatureSelector == null || _targetTemperatureSelector.Value == null)
        {
            Logger?.Log(LogType.Error, this, $"Target temperature selector is not set.");
            return;
        }

        // The target update is subscribed first so that, when handlers run in order,
        // OnTemperatureSelectionChange compares against the new target.
        _targetTemperatureSelector.Value.OnValueChanged += UpdateTargetTemperatureAndBarometer;
        _targetTemperatureSelector.Value.OnValueChanged += OnTemperatureSelectionChange;
    }

    public void SetHeater(Heater heater)
    {
        if(heater == null)
        {
            Logger?.Log(LogType.Error, this, $"Heater is not set.");
            return;
        }

        _heater = heater;

        Initialize();
    }

    /// <summary>
    /// Without an unlocked thermometer nothing is subscribed and the heater is never switched. The
    /// call with -1 as old value computes the target from the selector's current position.
    /// </summary>
    private void Initialize()
    {
        if(_heater == null)
            return;

        if(!_heater.TryGetUnlockedThermometer(out _thermometer))
        {
            Logger?.Log(LogType.Error, this, $"Thermometer is not set.");
            return;
        }

        _thermometer.CurrentTemperature.OnValueChanged += OnTemperatureChange;

        UpdateTargetTemperatureAndBarometer(-1, _targetTemperatureSelector.Value.Value);
    }

    private void UpdateTargetTemperatureAndBarometer(float oldValue, float newValue)
    {
        // Without a barometer the target is not recomputed and keeps its last value, 20 at first.
        if(_temperatureBarometer == null)
            return;

        // E.g. range (20, 100) and selector 0.25 give 20 + 80 × 0.25 = 40.
        _targetTemperature = _temperatureRange.x + ((_temperatureRange.y - _temperatureRange.x) * newValue);

        _temperatureBarometer.SetValue(_targetTemperature, _temperatureRange.y);
    }

    /// <summary>
    /// Re-checks the heater against the current reading when the target moves, under the same
    /// guards as a temperature change.
    /// </summary>
    private void OnTemperatureSelectionChange(float oldValue, float value)
    {
        if(_heater == null)
            return;

        if(_thermometer == null)
            return;

        if(!_heater.IsThermometerUnlocked)
            return;

        if(!_heater.IsHeatableConnected)
            return;

        OnTemperatureChange(_thermometer.CurrentTemperature.Value);
    }

    private void OnTemperatureChange(float temperature)
    {
        if(_heater == null)
            return;

        if(_thermometer == null)
            return;

        if(!_heater.IsThermometerUnlocked)
            return;

        if(!_heater.IsHeatableConnected)
            return;

        if(!IsOn)
            return;

        var startStopTemperatures = TryToGetStartAndStopTemperatures(out var temperatures);
        if(!startStopTemperatures)
            return;

        if(temperature <= temperatures.startTemperature)
        {
            _isCoolingDown = false;

            // Skips a repeated turn-on while the heater works and its heatable is already heating
            // up.
            if(_heater.IsWorking.Value && _heater.IsHeatableConnected && _heater.Heatable.IsHeatingUp)
                return;

            Logger?.Log(LogType.Log, this, $"Trying to turn ON heater. Temperature: {temperature}, Start: {temperatures.startTemperature}, Stop: {temperatures.stopTemperature}");
            _heater.TryToTurnOn();
        }
        else if(temperature >= temperatures.stopTemperature)
        {
            if(!_heater.IsWorking.Value)
                return;

            Logger?.Log(LogType.Log, this, $"Trying to turn OFF heater. Temperature: {temperature}, Start: {temperatures.startTemperature}, Stop: {temperatures.stopTemperature}");
            // Only a successful turn-off sets cooling down; a failed attempt is tried again on the
            // next reading at or above the stop temperature.
            _isCoolingDown = _heater.TryToTurnOff();
        }
    }

    /// <summary>
    /// Fails with (0, 0) when there is no thermometer or no offsets for its type. E.g. target 40
    /// with offsets 1 and 0.5 gives start 39 and stop 40.5.
    /// </summary>
    private bool TryToGetStartAndStopTemperatures(out (float startTemperature, float stopTemperature) startStop)
    {
        startStop = (0f, 0f);

        if(_thermometer == null)
            return false;

        if(!_startAndStopTemperatureDifferences.TryGetMinMax(_thermometer.ThermometerType, out (float min, float max) temperatureDifference))
            return false;

        startStop.startTemperature = _targetTemperature - temperatureDifference.min;
        startStop.stopTemperature = _targetTemperature + temperatureDifference.max;

        // A threshold of exactly 0 counts as unavailable, e.g. target 2 with a min offset of 2.
        if(startStop.startTemperature == 0 || startStop.stopTemperature == 0)
            return false;

        return true;
    }
}
