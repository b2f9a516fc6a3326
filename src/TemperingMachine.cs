/*
 * Runs the tempering cycle from a lever. Pulling the lever near its top calls TurnOn, which checks
 * power and a non-empty bowl, starts the effects and launches the Work coroutine; lowering it past
 * the same threshold turns the machine off. Work counts Progress up through the bowl's
 * UpdateProgress until it reaches a target time built from a base duration, a crystal-funnel
 * factor and a power-level factor. It then keeps running until switched off, rolling a power-level
 * failure at intervals. After the run it turns off and, only if the target was reached, calls the
 * bowl's Transform with that failure result.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.VFX;

public class TemperingMachine : Machine, IPlayAudio
{
    [SerializeField]
    protected ActionStat _endWorkStat;
    /// <summary>
    /// Distance below the lever's maximum at which the lever stops counting as on; see TurnMachine.
    /// </summary>
    [SerializeField]
    [Range(0.05f, 0.85f)]
    private float _turnMachineLeverMargin = 0.1f;
    [SerializeField]
    private LeverController _leverController;
    /// <summary>
    /// Ingredient container of tempering machine
    /// </summary>
    [SerializeField]
    private TemperingBowl _temperingMachineBowl;
    [SerializeField]
    private Unlockable _funnelUnlockable;
    /// <summary>
    /// Additional container of tempering machine
    /// </summary>
    [SerializeField]
    private TemperingMachineFunnel _temperingMachineFunnel;
    [SerializeField]
    private Unlockable _temperatureUnlockable;
    /// <summary>
    /// Controller of temperature
    /// </summary>
    [SerializeField]
    private MachineElementController _temperatureController;
    /// <summary>
    /// Barometer of temperature
    /// </summary>
    [SerializeField]
    private BarometerController _temperatureBarometer;
    /// <summary>
    /// Work-time multiplier used when the funnel has enough crystals; 0.5 halves the run.
    /// </summary>
    [SerializeField]
    [Range(0, 1)]
    private float _reducedWorkTimeBy = 0.5f;
    [SerializeField]
    private float _defaultTemperature = 40f;
    private float _maxTemperature = 100f;
    private float _minTemperature = 20f;
    /// <summary>
    /// Degree range mapped onto the controller's normalized value: x at 0 and y at 1.
    /// </summary>
    [SerializeField]
    private Vector2 _temperatureRange = new Vector2(20f, 100f);

    [SerializeField]
    private AudioPlayer _audioPlayer;
    [SerializeField]
    private AudioSource _audioSource;
    [SerializeField]
    private AudioStorage _audioStorage;

    [SerializeField]
    private Animator _animator;
    [SerializeField]
    private string _workAnimation;
    [SerializeField]
    private string _idleAnimation;
    [SerializeField]
    private VisualEffect _steamEffect;
    [SerializeField]
    private VisualsController _steamController;

    [SerializeField]
    private bool _debugWorkTime;

    public UnityEvent OnEndWork;

    /// <summary>
    /// Last temperature pushed to the barometer by UpdateTemperatureBarometer.
    /// </summary>
    private float _currentTemperature;
    /// <summary>
    /// Handle of the running Work coroutine, kept so TurnOn can stop an earlier run before starting
    /// a new one.
    /// </summary>
    private Coroutine _temperingChocolateCoroutine;
    private bool _canStart = true;

    public bool IsCristalFunnelUnlocked => _temperingMachineFunnel != null && _temperingMachineFunnel.isActiveAndEnabled &&
                                           _funnelUnlockable != null && _funnelUnlockable.IsUnlocked;
    public bool IsTemperatureControllerUnlocked => _temperatureController != null && _temperatureController.isActiveAndEnabled &&
                                                   _temperatureUnlockable != null && _temperatureUnlockable.IsUnlocked;

    /// <summary>
    /// Factor chosen at the start of Work from the funnel's crystals; CalculateWorkDuration uses
    /// the value from the latest run.
    /// </summary>
    private float _workDurationModifier = 1f;

    /// <summary>
    /// Registers with the bowl so it can read temperature and Progress, and redraws the barometer
    /// whenever the temperature controller's value changes.
    /// </summary>
    private void Start()
    {
        if (_temperingMachineBowl != null)
            _temperingMachineBowl.RegisterTemperingMachine(this);
        else
        {
            Debug.LogWarning("Tempering machine bowl is not set");
            Logger?.Log(LogType.Warning, "Tempering Machine", this, "Tempering Machine Bowl is is not set in tempering machine");
        }

        if (_temperatureController != null)
            _temperatureController.Value.OnValueChanged += UpdateTemperatureBarometer;
    }

    public void StartUse() => TurnMachine();
    public void StopUse() => TurnOff();

    /// <summary>
    /// With MaxValue 1 and a margin of 0.1 the threshold is 0.9. A lever at 0.95 starts an idle
    /// machine, a lever at 0.5 stops a running one, and positions that already match the current
    /// state do nothing. A lever at exactly 0 sets _canStart.
    /// </summary>
    private void TurnMachine()
    {
        if (_leverController.Value >= _leverController.Value.MaxValue - _turnMachineLeverMargin && !IsWorking.Value)
        {
            TurnOn();
        }
        else if (_leverController.Value < _leverController.Value.MaxValue - _turnMachineLeverMargin && IsWorking.Value)
        {
            TurnOff();

            if (_leverController.Value == 0f)
                _canStart = true;
        }

        if (_leverController.Value == 0f)
            _canStart = true;

        // With the temperature controller locked, the barometer shows the default: InverseLerp
        // over 20 to 100 turns 40 into 0.25, which UpdateTemperatureBarometer maps back to 40.
        if (!IsTemperatureControllerUnlocked)
            UpdateTemperatureBarometer(Mathf.InverseLerp(_temperatureRange.x, _temperatureRange.y, _defaultTemperature), _maxTemperature);
    }

    /// <summary>
    /// Once an upgrade has unlocked the temperature controller, its current value is applied again
    /// and the barometer redrawn so the two agree.
    /// </summary>
    public override void RefreshAfterUpgrade()
    {
        base.RefreshAfterUpgrade();

        if (IsTemperatureControllerUnlocked)
        {
            _temperatureController.ChangeValue(_temperatureController.Value.Value, false);
            UpdateTemperatureBarometer(_temperatureController.Value.Value, -1);
        }
    }

    /// <summary>
    /// The bowl reads this for every ingredient. It returns the fixed default while the controller
    /// is locked, otherwise the barometer's reading.
    /// </summary>
    public float GetTemperature()
    {
        if (!IsTemperatureControllerUnlocked)
            return _defaultTemperature;

        return _temperatureBarometer.GetValue;
    }

    protected override bool TurnOn(bool checkPower = true, bool startWork = true, bool updateSteamEffect = true)
    {
        // Passes false for startWork and launches Work itself once the bowl checks pass. A refusal
        // from the base, such as missing power, drops the lever and clears IsWorking.
        if (!base.TurnOn(checkPower, false, updateSteamEffect))
        {
            _leverController.Emergency();

            if (IsWorking.Value)
                IsWorking.Value = false;

            Logger?.Log(LogType.Log, "Tempering Machine", this, $"No power for {transform.name}");
            return false;
        }

        // A missing or empty bowl refuses the start with a notice, so Work never runs without
        // ingredients.
        if (_temperingMachineBowl == null || _temperingMachineBowl.IngredientsParameters == null || _temperingMachineBowl.IngredientsParameters.Count <= 0)
        {
            _notificationsSystem.SendSideNotification(TranslationKeys.EmptyVessel, NotificationType.Warning);
            _leverController.Emergency();

            if (IsWorking.Value)
                IsWorking.Value = false;

            Logger?.Log(LogType.Log, "Tempering Machine", this, $"Tempering Machine Bowl is empty.");
            return false;
        }

        if (!_canStart)
        {
            _notificationsSystem.SendSideNotification(TranslationKeys.TemperingMachineStartWorking, NotificationType.Information);
            _canStart = true;
        }

        IsWorking.Value = true;

        _steamController.SetVisualParameter("Intensity", 2f, 5f);

        (this as IPlayAudio).PlayAudio(_audioPlayer, _audioSource, _audioStorage);

        SetAnimation(_workAnimation);

        // Stopping the old coroutine first keeps a single Work loop advancing Progress.
        if (_temperingChocolateCoroutine != null)
            StopCoroutine(_temperingChocolateCoroutine);

        _temperingChocolateCoroutine = StartCoroutine(Work());

        Logger?.Log(LogType.Log, "Tempering Machine", this, $"Tempering Machine is start working");

        return true;
    }

    /// <summary>
    /// Resets Progress to 0 and drops the lever, so the next start begins a fresh run. Work also
    /// calls this when it ends.
    /// </summary>
    protected override void TurnOff()
    {
        base.TurnOff();
        _notificationsSystem.SendSideNotification(TranslationKeys.TemperingMachineStopWorking, NotificationType.Information);

        IsWorking.Value = false;

        Progress.Value = 0;
        _leverController.Emergency();
        _steamController.SetVisualParameter("Intensity", 0f, 5f);
        (this as IPlayAudio).StopAudio(_audioPlayer, _audioSource);

        SetAnimation(_idleAnimation);
        Logger?.Log(LogType.Log, "Tempering Machine", this, $"Tempering Machine is stop working");
    }

    protected override IEnumerator Work()
    {
        if (_temperingMachineBowl == null)
        {
            yield break;
        }

        if (_powerManager == null)
        {
            Debug.LogError("Power manager is null");
            yield break;
        }

        var workStopwatch = new System.Diagnostics.Stopwatch();
        workStopwatch.Start();

        if (_debugWorkTime)
            Debug.Log("Tempering Machine work started");

        bool checkIfShouldFail = false;
        // A usable funnel holding enough crystals for the bowl's amount consumes them and
        // multiplies the work time by _reducedWorkTimeBy; otherwise the factor stays 1.
        if (_temperingMachineFunnel.isActiveAndEnabled)
        {
            if (!_temperingMachineFunnel.AreThereEnoughCrystals(_temperingMachineBowl.Amount.Value))
            {
                _workDurationModifier = 1f;
                Debug.Log("Insufficient amount of crystals");
            }
            else
            {
                _workDurationModifier = _reducedWorkTimeBy;
                Debug.Log($"The tempering machine's working time has been reduced by {_workDurationModifier}");
                _temperingMachineFunnel.UseCrystals(_temperingMachineBowl.Amount.Value);
            }

            Logger?.Log(LogType.Log, "Tempering Machine", this, $"Working time was multiplied by {_workDurationModifier} for ({transform.name})");
        }
        else
        {
            _workDurationModifier = 1;
        }

        // The target in seconds is base duration × funnel factor × power-level factor, recomputed
        // on every pass, so a power change moves the goal: 60 × 0.5 × 1 gives 30. Each pass waits
        // one consumption-rate tick, then advances Progress through the bowl.
        while (IsWorking.Value && Progress.Value < _defaultWorkDuration * _workDurationModifier * _powerLevelModifiers.GetValue(CurrentPowerLevelStatus))
        {
            if (_debugWorkTime)
                Debug.Log($"Tempering Machine work in progress. Time: {workStopwatch.ElapsedMilliseconds}ms, " +
                          $"Power level: {CurrentPowerLevelStatus}, Power level modifier: {_powerLevelModifiers.GetValue(CurrentPowerLevelStatus)}, " +
                          $"Expected work time: {_defaultWorkDuration * _workDurationModifier * _powerLevelModifiers.GetValue(CurrentPowerLevelStatus)}s");

            UpdateProgressVisualization();
            yield return new WaitForSeconds((float)_powerManager.ConsumptionRate);

            // Losing power drops the lever and ends the coroutine at once, skipping the stat,
            // OnEndWork, TurnOff and Transform.
            if (!CheckAvailablePower())
            {
                _leverController.Emergency();
                yield break;
            }

            ((ITransformable)_temperingMachineBowl).UpdateProgress();
        }

        bool hasMachineFinishedWorking = Progress.Value >= _defaultWorkDuration * _workDurationModifier * _powerLevelModifiers.GetValue(CurrentPowerLevelStatus);
        if (hasMachineFinishedWorking) // Progress value is equal to or greater than the duration of the work
        {
            ShowMachineShouldBeTurnedOffNotification();

            // Shrinks by _failChanceModifier on every tick and is passed to the power-level check:
            // with 0.1 it goes 1, 0.9, 0.81. Once a failure is recorded, no further checks run and
            // the loop just waits for the machine to be switched off.
            float interval = 1;
            while (IsWorking.Value)
            {
                yield return new WaitForSeconds(_failChanceInterval);

                if (!CheckAvailablePower())
                {
                    _leverController.Emergency();
                    yield break;
                }

                if (!checkIfShouldFail)
                {
                    interval = interval - interval * _failChanceModifier;
                    checkIfShouldFail = CheckIfShouldFailDueToPowerLevel(out _, out _, interval);

                    if (checkIfShouldFail)
                    {
                        Debug.LogWarning("Tempering Machine failed due to power level");
                        Logger?.Log(LogType.Log, "Tempering Machine", this, $"Tempering Machine failed due to power level");
                    }
                }
            }
        }

        if (_endWorkStat != null)
            ApplyStat(_endWorkStat);

        workStopwatch.Stop();
        if (_debugWorkTime)
            Debug.Log($"Tempering Machine  work ended. Work time: {workStopwatch.ElapsedMilliseconds}ms");

        OnEndWork?.Invoke();

        // TurnOff runs before Transform, so the bowl starts regulating with the machine already
        // off. A run stopped before reaching its target is not transformed.
        TurnOff();

        if (hasMachineFinishedWorking)
            _temperingMachineBowl.Transform(checkIfShouldFail);
    }

    /// <summary>
    /// Maps a normalized controller value into the degree range: over 20 to 100, 0.25 gives 40 and
    /// 1 gives 100. The barometer gets the top of the range as its maximum.
    /// </summary>
    private void UpdateTemperatureBarometer(float value, float a)
    {
        if (_temperatureBarometer == null)
            return;

        _currentTemperature = _temperatureRange.x + (_temperatureRange.y - _temperatureRange.x) * value;
        _temperatureBarometer.SetValue(_currentTemperature, _temperatureRange.y);
    }

    /// <summary>
    /// Saves only Progress and the working flag.
    /// </summary>
    public TemperingMachineSaveData CollectData(TemperingMachineSaveData data)
    {
        data.Progress = Progress.Value;
        data.IsWorking = IsWorking;
        return data;
    }

    /// <summary>
    /// Restores Progress first. TurnOn does not reset it, so a machine saved mid-run resumes from
    /// that progress after the end of the frame.
    /// </summary>
    public void Initialize(TemperingMachineSaveData save)
    {
        if (save == null)
            return;

        Progress.Value = save.Progress;

        if (save.IsWorking)
            StartCoroutine(DelayStartMachine());
    }

    private IEnumerator DelayStartMachine()
    {
        yield return new WaitForEndOfFrame();
        TurnOn();
    }

    private void SetAnimation(string animationName)
    {
        _animator.SetTrigger(animationName);
    }

    /// <summary>
    /// Same target that Work computes, using the funnel factor from the latest run.
    /// </summary>
    protected override float CalculateWorkDuration()
    {
        return _defaultWorkDuration * _workDurationModifier * _powerLevelModifiers.GetValue(CurrentPowerLevelStatus);
    }

    /// <summary>
    /// Appends the current power level and the temperature the bowl would receive from
    /// GetTemperature.
    /// </summary>
    public override List<AdditionalInfoFieldContent> GetInfo()
    {
        var info = base.GetInfo();
        info.Add(new AdditionalInfoFieldContent(
            TranslationKeys.Translate(TranslationKeys.CurrentPowerLevel),
            TranslationKeys.GetTranslation(TranslationKeys.PowerLevelPrefix, CurrentPowerLevelStatus.ToString())));

        info.Add(new AdditionalInfoFieldContent(
            TranslationKeys.Translate(TranslationKeys.CurrentTemperature),
            TextFormater.FormatTemperature(GetTemperature(), false)));

        return info;
    }
}
