/*
 * Runs a melanger machine. A lever starts and stops it, and each start is checked against bowl
 * tilt, bowl contents and available power. While the machine is on, the Work coroutine advances
 * the bowl's progress until the work duration is reached. After that the machine keeps running,
 * with a decaying chance of a power-level failure, until it is switched off; the bowl is then
 * transformed using that failure result. Temperature and consistency are read from controllers
 * that must be unlocked, fall back to serialized defaults otherwise, and are reported through
 * action delegates. Start subscribes to controller events and OnDestroy removes them, while saved
 * data can restart a running machine at the end of the frame.
 */
using DG.Tweening;
using Sirenix.OdinInspector;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.Events;
using Debug = UnityEngine.Debug;
using Manufacture;

public class Melanger : MachineTriggerable
{
    [ServiceLocatorComponent]
    private RecipeManager _recipeManager;

    /// <summary>
    /// The lever counts as "on" when its value is at least MaxValue minus this margin; with
    /// MaxValue 1 and margin 0.1, any value from 0.9 upward starts the machine.
    /// </summary>
    [Range(0.05f, 0.85f)]
    [SerializeField] private float _turnMachineLeverMargin = 0.1f;

    [field: Range(0.01f, 10f)]
    [field: SerializeField] public float ContentUpdateIntervalModifier { get; set; } = 1f;
    [field: Range(0.01f, 1f)]
    [field: SerializeField] public float MinContentScale { get; set; } = 0.05f;
    [field: Range(0.01f, 1f)]
    [field: SerializeField] public float MaxContentScale { get; set; } = 1f;
    [field: Range(0.01f, 1f)]
    [field: SerializeField] public float MinSizeDifference { get; set; } = 0.04f;
    [field: SerializeField] public AnimationCurve ContentScaleCurve { get; set; } = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));

    [SerializeField] private float _defaultTemperature = 50;
    private float _minTemperature = 20;
    private float _maxTemperature = 100;
    /// <summary>
    /// x is the temperature at controller value 0 and y at value 1; both GetTemperature and
    /// UpdateTemperatureBarometer interpolate linearly between them.
    /// </summary>
    [SerializeField] private Vector2 _temperatureRange = new Vector2(20, 100);
    [SerializeField] private Consistency _defaultCosistency = Consistency.VeryFine;

    /// <summary>
    /// Each row holds a consistency, its value, and a lower and upper bound on the 0..1 consistency
    /// controller value; GetConsistency looks the key up by where the controller value falls, so
    /// 0.5 lies in 0.37–0.62 and gives Medium.
    /// </summary>
    [SerializeField]
    private EnumValueList<Consistency, float> _consistencies = new EnumValueList<Consistency, float>(0)
    {
        {Consistency.Whole, 0f, 0f, 0.12f},
        {Consistency.Coarse, 0.25f, 0.12f, 0.37f},
        {Consistency.Medium, 0.5f, 0.37f, 0.62f},
        {Consistency.Fine, 0.75f, 0.62f, 0.87f},
        {Consistency.VeryFine, 1f, 0.87f, 1f}
    };

    /// <summary>
    /// OnTemperatureChanged is raised on every controller value change with the mapped temperature,
    /// while OnTemperatureSet is raised once the player finishes adjusting the controller.
    /// </summary>
    public Action<float> OnTemperatureChanged;
    public Action<float> OnTemperatureSet;

    /// <summary>
    /// OnConsistencySet is raised from OnUpdateConsistency when the consistency controller finishes
    /// being adjusted.
    /// </summary>
    public Action<Consistency> OnConsistencyChanged;
    public Action<Consistency> OnConsistencySet;

    [SerializeField] private MelangerBowl _melangerBowl;

    [SerializeField] private int _maxBowlAngle;

    [SerializeField] private ActionStat _pourCocoaStat;
    [SerializeField] private ActionStat _fillTankFromMelangerStat;

    [SerializeField] private Animator _animator;

    [SerializeField] private UnityEngine.VFX.VisualEffect _steamEffect;
    [SerializeField] private VisualsController _steamController;
    [SerializeField] private TweenAnimationsContainer _valveAnimation;
    [SerializeField] private Animator _animatorIdleWork;
    [SerializeField] private string _workAnimation;
    [SerializeField] private string _idleAnimation;

    [SerializeField] private ParticleController _particleController;

    [SerializeField] private LeverController _bowlController;
    [SerializeField] private LeverController _turnMachineLeverController;

    [SerializeField] private Transform _bowlTransform;

    [SerializeField] private Unlockable _temperatureUnlockable;
    [SerializeField] private MachineElementController _temperatureController;
    [SerializeField] private BarometerController _temperatureBarometer;

    [SerializeField] private Unlockable _consistencyUnlockable;
    [SerializeField] private MachineElementController _consistencyController;
    [SerializeField] private MachineElementController _consistencyBarometer;

    [Space(10)]
    [SerializeField] private AudioPlayer _audioPlayerEngine;
    [SerializeField] private AudioSource _audioSourceEngine;
    [SerializeField] private AudioStorage _audioStorageEngine;

    [Space(10)]
    [SerializeField] private AudioPlayer _audioPlayerWorkingMachine;
    [SerializeField] private AudioSource _audioSourceWorkingMachine;
    [SerializeField] private AudioStorage _audioStorageWorkingMachine;

    [Space(10)]
    [SerializeField] private AudioPlayer _audioPlayerHeating;
    [SerializeField] private AudioSource _audioSourceHeating;
    [SerializeField] private AudioStorage _audioStorageHeating;

    [Space(10)]
    [SerializeField] private bool _debugWorkTime;

    public bool IsUpdating { get; set; }
    public bool UpdateContentShape { get; set; }
    public Coroutine TemperatureCoroutine { get; set; }
    
    public float DefaultTemperature => _defaultTemperature;

    [field: ServiceLocatorComponent]
    public VisualsManager VisualsManager { get; set; }
    [field: SerializeField] public ContentVisualizer ContentVisualizer { get; set; }
    [field: SerializeField] public AnimationsContainer AnimationsContainer { get; set; }

    [field: SerializeField] public PouringController PouringController { get; set; }
    [field: SerializeField] public ShowPouringInfo ShowPouringInfo { get; set; }
    [field: SerializeField] public ShowObjectInfo ShowObjectInfo { get; set; }
    [field: SerializeField] public Rigidbody Rigidbody { get; set; }

    /// <summary>
    /// A controller only counts as unlocked when it exists, is active and enabled, and its
    /// Unlockable reports unlocked; otherwise GetConsistency and GetTemperature return the
    /// serialized defaults.
    /// </summary>
    public bool IsConsistencyControllerUnlocked => 
        _consistencyController != null && _consistencyController.isActiveAndEnabled && _consistencyUnlockable != null && _consistencyUnlockable.IsUnlocked;
    public bool IsTemperatureControllerUnlocked =>
        _temperatureController != null && _temperatureController.isActiveAndEnabled && _temperatureUnlockable != null && _temperatureUnlockable.IsUnlocked;

    public Action<IngredientParameters> NewIngredientAdded { get; set; }

    public Action OnRegulationEnded { get; set; }

    public Coroutine ContentValueCoroutine { get; set; }
    
    public UnityEvent OnEndedChocolateMake;

    /// <summary>
    /// Last temperature computed by UpdateTemperatureBarometer, in degrees within
    /// _temperatureRange.
    /// </summary>
    private float _currentTemperature;
    /// <summary>
    /// Handle of the running Work coroutine, kept so a repeated TurnOn can stop the previous loop
    /// before starting a new one.
    /// </summary>
    private Coroutine _makeChocolateCoroutine;

    /// <summary>
    /// Stays false until the first successful start, so the "start working" notification is shown
    /// only once; pulling the lever fully back to 0 while working also sets it.
    /// </summary>
    private bool _canStart;

    /// <summary>
    /// Links the bowl back to this machine and hooks the controller events; the warning path reads
    /// transform.parent, so the machine is expected to sit under a parent object.
    /// </summary>
    private void Start()
    {
        if (_melangerBowl != null)
        {
            _melangerBowl.RegisterMelanger(this);
        }
        else
        {
            Debug.LogWarning("Melanger bowl is not set");
            Logger?.Log(LogType.Warning, "Melanger", this, "Melanger Bowl is is not set in (" + transform.parent.name + ")", "", "Start");
        }

        if (_temperatureController != null)
        {
            // Value changes stream to the barometer continuously, while the finished event only
            // fires at the end of an adjustment.
            _temperatureController.Value.OnValueChanged += UpdateTemperatureBarometer;
            _temperatureController.OnControllingFinished += OnUpdateTemperature;
        }

        if (_consistencyController != null)
        {
            _consistencyController.OnControllingFinished += OnUpdateConsistency;
        }
    }

    /// <summary>
    /// value is the normalized controller value and the second argument is not used; with range
    /// (20, 100) and value 0.5 the temperature is 20 + 80 * 0.5 = 60. The barometer is scaled
    /// against the upper bound of the range.
    /// </summary>
    private void UpdateTemperatureBarometer(float value, float a)
    {
        if (_temperatureBarometer == null)
            return;

        _currentTemperature = _temperatureRange.x + (_temperatureRange.y - _temperatureRange.x) * value;
        _temperatureBarometer.SetValue(_currentTemperature, _temperatureRange.y);

        OnTemperatureChanged?.Invoke(_currentTemperature);
    }

    /// <summary>
    /// Removes exactly the handlers added in Start so controllers that outlive this object stop
    /// calling into it.
    /// </summary>
    private void OnDestroy()
    {
        if (_temperatureController != null)
        {
            _temperatureController.Value.OnValueChanged -= UpdateTemperatureBarometer;
            _temperatureController.OnControllingFinished -= OnUpdateTemperature;
        }

        if (_consistencyController != null)
        {
            _consistencyController.OnControllingFinished -= OnUpdateConsistency;
        }
    }

    /// <summary>
    /// Starts the machine only when the lever crosses the on threshold while idle, and stops it
    /// only when the lever is below the threshold while working; when the state already matches the
    /// lever, nothing happens.
    /// </summary>
    public void OnTurningMachine()
    {
        if (_turnMachineLeverController.Value >= _turnMachineLeverController.Value.MaxValue - _turnMachineLeverMargin
            && !IsWorking.Value)
        {
            TurnOn(true, true);
        }
        else if (_turnMachineLeverController.Value < _turnMachineLeverController.Value.MaxValue - _turnMachineLeverMargin
            && IsWorking.Value)
        {
            TurnOff();

            // An exact 0 means the lever was pulled all the way back, not just below the
            // threshold.
            if (_turnMachineLeverController.Value == 0)
            {
                _canStart = true;
            }
        }
    }

    /// <summary>
    /// Checks run in a fixed order: bowl tilt, then bowl contents, then the base power check; each
    /// failure sends the lever to Emergency, clears IsWorking and returns false before any audio,
    /// animation or coroutine starts. The base is called with startWork false, and Work is started
    /// here regardless of the startWork argument.
    /// </summary>
    protected override bool TurnOn(bool checkPower = true, bool startWork = true, bool updateSteamEffect = true)
    {
        if (!BowlVertically())
        {
            _notificationsSystem.SendSideNotification(TranslationKeys.MelangerBowlNotVertically, NotificationType.Warning);
            _turnMachineLeverController.Emergency();

            if (IsWorking.Value)
            {
                IsWorking.Value = false;
            }

            Logger?.Log(LogType.Log, "Melanger", this, "Melanger bowl is not vertically " + transform.parent.name, "", "TurnOn");

            return false;
        }

        // A missing bowl, a null ingredient list or an empty one are all treated as an empty
        // vessel.
        if (_melangerBowl == null || 
            _melangerBowl.IngredientsParameters == null || 
            _melangerBowl.IngredientsParameters.Count <= 0)
        {
            _notificationsSystem.SendSideNotification(TranslationKeys.EmptyVessel, NotificationType.Warning);
            _turnMachineLeverController.Emergency();

            if (IsWorking.Value)
            {
                IsWorking.Value = false;
            }

            Logger?.Log(LogType.Log, "Melanger", this, "Melanger bowl is empty " + transform.parent.name, "", "TurnOn");

            return false;
        }

        if (!base.TurnOn(checkPower, false, updateSteamEffect))
        {
            _turnMachineLeverController.Emergency();

            if (IsWorking.Value)
            {
                IsWorking.Value = false;
            }

            Logger?.Log(LogType.Log, "Melanger", this, "Melanger has no power " + transform.parent.name, "", "TurnOn");

            return false;
        }

        if (!_canStart)
        {
            _notificationsSystem.SendSideNotification(TranslationKeys.MelangerStartWorking, NotificationType.Information);
            _canStart = true;
        }

        _steamController.SetVisualParameter("Intensity", 2, 5);
        
        PlayAudio();
        _particleController?.PlayMixingParticles(_melangerBowl.IngredientsParameters);
        SetAnimation(_workAnimation);

        IsWorking.Value = true;

        // Stopping the old coroutine first prevents two Work loops from advancing the bowl at the
        // same time.
        if (_makeChocolateCoroutine != null)
        {
            StopCoroutine(_makeChocolateCoroutine);
        }

        _makeChocolateCoroutine = StartCoroutine(Work());

        Logger?.Log(LogType.Log, "Melanger", this, "Melanger is start working " + transform.parent.name, "", "TurnOn");

        return true;
    }

    /// <summary>
    /// Besides stopping effects and audio, this resets Progress to 0 and calls Emergency on the
    /// lever, so a stopped machine always starts over from zero progress.
    /// </summary>
    protected override void TurnOff()
    {
        base.TurnOff();
        _notificationsSystem.SendSideNotification(TranslationKeys.MelangerStopWorking, NotificationType.Information);

        _steamController.SetVisualParameter("Intensity", 0, 5);

        SetAnimation(_idleAnimation);
        _particleController?.StopPlayingMixingParticles();

        StopAudio();
        StopAudioHeating();

        Progress.Value = 0;
        _turnMachineLeverController.Emergency();
        Logger?.Log(LogType.Log, "Melanger", this, "Melanger is stop working " + transform.parent.name, "", "TurnOff");
    }

    /// <summary>
    /// Has two phases. First it ticks every ConsumptionRate seconds until Progress reaches the work
    /// duration. Then it waits in _failChanceInterval steps until IsWorking turns false, rolling
    /// for a power-level failure. Losing power in either phase exits immediately, which skips
    /// OnEndedChocolateMake, TurnOff and the bowl transform.
    /// </summary>
    protected override IEnumerator Work()
    {
        // A missing bowl or power manager ends the coroutine at once, leaving IsWorking as TurnOn
        // set it.
        if (_melangerBowl == null)
        {
            yield break;
        }

        if (_powerManager == null)
        {
            yield break;
        }

        var stopwatch = new Stopwatch();
        stopwatch.Start();

        if (_debugWorkTime)
        {
            Debug.Log($"Melanger work started");
        }

        PlayAudioHeating();

        bool shouldFail = false;

        while (IsWorking.Value && (Progress.Value < CalculateWorkDuration()))
        {
            if (_debugWorkTime)
            {
                Debug.Log($"Melanger work in progress. Time: {stopwatch.ElapsedMilliseconds}ms, " +
                    $"Power level: {CurrentPowerLevelStatus}, Power level modifier: {_powerLevelModifiers.GetValue(CurrentPowerLevelStatus)}, " +
                    $"Expected work time: {_defaultWorkDuration * _powerLevelModifiers.GetValue(CurrentPowerLevelStatus)}s");
            }

            UpdateProgressVisualization();

            // The tick length is taken from the power manager's consumption rate, so the real work
            // time depends on that rate as well as on CalculateWorkDuration.
            yield return new WaitForSeconds((float)_powerManager.ConsumptionRate);

            if (!CheckAvailablePower())
            {
                _turnMachineLeverController.Emergency();
                yield break;
            }

            // A tilted bowl sends the lever to Emergency; unlike power loss, the coroutine does
            // not break here and keeps looping while IsWorking remains true.
            if (!BowlVertically())
            {
                _turnMachineLeverController.Emergency();
            }

            ((ITransformable)_melangerBowl).UpdateProgress();
        }

        // Computed before the failure phase, so a run stopped by the lever before finishing ends
        // without transforming the bowl.
        bool processEnded = Progress.Value >= CalculateWorkDuration();

        if (processEnded)
        {
            Debug.Log($"Checking if melanger should fail due to power level");
            ShowMachineShouldBeTurnedOffNotification();
            float chanceToFailModifier = 1f;

            while (IsWorking.Value)
            {
                yield return new WaitForSeconds(_failChanceInterval);

                if (!CheckAvailablePower())
                {
                    _turnMachineLeverController.Emergency();
                    yield break;
                }

                if (!BowlVertically())
                {
                    _turnMachineLeverController.Emergency();
                }

                // Once a failure has been rolled it stays set, and the loop only keeps waiting for
                // the machine to be switched off.
                if (!shouldFail)
                {
                    // The modifier shrinks geometrically on each roll; with _failChanceModifier
                    // 0.2 it goes 1, 0.8, 0.64, 0.512, so later rolls are less likely to fail.
                    chanceToFailModifier -= chanceToFailModifier * _failChanceModifier;
                    shouldFail = CheckIfShouldFailDueToPowerLevel(out _, out _, chanceToFailModifier);

                    if (shouldFail)
                    {
                        Debug.LogWarning($"Melanger failed due to power level");
                        Logger?.Log(LogType.Log, "Melanger", this, $"Melanger failed due to power level {transform.parent.name}", "", "Work");
                    }
                }
            }
        }

        stopwatch.Stop();

        if (_debugWorkTime)
        {
            Debug.Log($"Melanger work ended. Work time: {stopwatch.ElapsedMilliseconds}ms");
        }

        // The end event fires before TurnOff resets Progress, and the bowl is transformed only
        // after the machine has stopped.
        OnEndedChocolateMake?.Invoke();
        TurnOff();
        
        if (processEnded)
        {
            _melangerBowl.Transform(shouldFail);
        }
    }

    /// <summary>
    /// Only chocolate ingredients trigger the valve tween; each call creates a new sequence player.
    /// </summary>
    public override void PlayOptionalAnimation(Ingredient ingredient)
    {
        if (ingredient as IngredientChocolate == null)
        {
            return;
        }

        var player = new TweenAnimationSequencePlayer();
        player.PlaySequence(_valveAnimation.TweenAnimations);
    }

    /// <summary>
    /// Re-applies the current controller values after an upgrade so a newly unlocked controller
    /// pushes its state out; the barometer refresh passes -1 for its unused second parameter.
    /// </summary>
    public override void RefreshAfterUpgrade()
    {
        base.RefreshAfterUpgrade();

        if (IsTemperatureControllerUnlocked)
        {
            _temperatureController.ChangeValue(_temperatureController.Value.Value, false, false);
            UpdateTemperatureBarometer(_temperatureController.Value.Value, -1);
        }

        if (IsConsistencyControllerUnlocked)
        {
            _consistencyController.ChangeValue(_consistencyController.Value.Value, false, false);
        }
    }

    /// <summary>
    /// The bowl's z angle is -_maxBowlAngle times the lever value, tweened over 0.1 s while keeping
    /// the current x and y euler angles; with _maxBowlAngle 90 and lever 0.5 the bowl goes to -45
    /// degrees.
    /// </summary>
    public void RotateBowl()
    {
        var currentRotation = _bowlTransform.rotation;
        _bowlTransform.DOLocalRotate(new Vector3(currentRotation.eulerAngles.x, currentRotation.eulerAngles.y, -_maxBowlAngle * (float)_bowlController.Value), 0.1f);
    }

    /// <summary>
    /// The bowl counts as upright only when the tilt lever's normalized value is exactly 0; any
    /// tilt at all blocks TurnOn and triggers Emergency inside Work.
    /// </summary>
    private bool BowlVertically()
    {
        return _bowlController.Value.NormalizedValue() == 0;
    }

    /// <summary>
    /// Each channel plays a random variant of its storage, and only when its player, storage and
    /// source are all assigned; a missing piece silences just that channel.
    /// </summary>
    private void PlayAudio()
    {
        if (_audioPlayerWorkingMachine != null && _audioStorageWorkingMachine != null && _audioSourceWorkingMachine != null)
        {
            _audioPlayerWorkingMachine.PlayEvent(_audioStorageWorkingMachine.GetRandomAudioEventVariant(), _audioSourceWorkingMachine);
        }

        if (_audioPlayerEngine != null && _audioStorageEngine != null && _audioSourceEngine != null)
        {
            _audioPlayerEngine.PlayEvent(_audioStorageEngine.GetRandomAudioEventVariant(), _audioSourceEngine);
        }
    }

    private void StopAudio()
    {
        if (_audioPlayerEngine != null && _audioSourceEngine != null)
        {
            _audioPlayerEngine.StopAudio(_audioSourceEngine);
        }

        if (_audioPlayerWorkingMachine != null && _audioSourceWorkingMachine != null)
        {
            _audioPlayerWorkingMachine.StopAudio(_audioSourceWorkingMachine);
        }
    }

    private void PlayAudioHeating()
    {
        if (_audioPlayerHeating != null && _audioSourceHeating != null && _audioStorageHeating != null)
        {
            _audioPlayerHeating.PlayEvent(_audioStorageHeating.GetRandomAudioEventVariant(), _audioSourceHeating);
        }
    }

    /// <summary>
    /// Requires the storage as well as the player and source, matching the condition in
    /// PlayAudioHeating.
    /// </summary>
    private void StopAudioHeating()
    {
        if (_audioPlayerHeating != null && _audioSourceHeating != null && _audioStorageHeating != null)
        {
            _audioPlayerHeating.StopAudio(_audioSourceHeating);
        }
    }

    /// <summary>
    /// When the controller is locked the serialized default is returned without logging; otherwise
    /// the controller value is mapped through _consistencies, so 0.9 gives VeryFine.
    /// </summary>
    public Consistency GetConsistency(bool log = true)
    {
        if (!IsConsistencyControllerUnlocked)
        {
            return _defaultCosistency;
        }

        if (log)
        {
            Logger?.Log(LogType.Log, "Melanger", this, $"Melanger set consistency on {_consistencies.GetKeyByRange(_consistencyController.Value.Value)} ({transform.parent.name})", "", "GetConsistency");
        }

        return _consistencies.GetKeyByRange(_consistencyController.Value.Value);
    }

    /// <summary>
    /// Uses the same linear mapping as UpdateTemperatureBarometer, so the info panel and the
    /// barometer show the same value; a locked controller yields _defaultTemperature.
    /// </summary>
    public float GetTemperature(bool log = true)
    {
        if (!IsTemperatureControllerUnlocked)
        {
            return _defaultTemperature;
        }

        return (_temperatureRange.y - _temperatureRange.x) * _temperatureController.Value.Value + _temperatureRange.x;
    }

    /// <summary>
    /// Adds power level, temperature and consistency rows to the base info list, passing false so
    /// that building the info does not write consistency log entries.
    /// </summary>
    public override List<AdditionalInfoFieldContent> GetInfo()
    {
        var additionalInfo = base.GetInfo();

        additionalInfo.Add(new AdditionalInfoFieldContent(
            TranslationKeys.Translate(TranslationKeys.CurrentPowerLevel),
            TranslationKeys.GetTranslation(TranslationKeys.PowerLevelPrefix, CurrentPowerLevelStatus.ToString())
        ));

        additionalInfo.Add(new AdditionalInfoFieldContent(
            TranslationKeys.Translate(TranslationKeys.CurrentTemperature),
            TextFormater.FormatTemperature(GetTemperature(false))
        ));

        additionalInfo.Add(new AdditionalInfoFieldContent(
            TranslationKeys.Translate(TranslationKeys.CurrentConsistency),
            TranslationKeys.GetTranslation(TranslationKeys.IngredientsConsistencyPrefix, GetConsistency(false).ToString())
        ));

        return additionalInfo;
    }

    /// <summary>
    /// Virtual hooks that return true in this class; subclasses can override them to return false.
    /// </summary>
    public virtual bool ShouldRegulateToAverage()
    {
        return true;
    }

    public virtual bool ShouldRegulateToDefault()
    {
        return true;
    }

    /// <summary>
    /// Calls GetConsistency with logging on, so each finished adjustment also writes a log entry.
    /// </summary>
    private void OnUpdateConsistency()
    {
        OnConsistencySet?.Invoke(GetConsistency());
    }

    private void OnUpdateTemperature()
    {
        OnTemperatureSet?.Invoke(GetTemperature());
    }

    /// <summary>
    /// The serialized work and idle names are used directly as Animator trigger names.
    /// </summary>
    private void SetAnimation(string animationName)
    {
        _animatorIdleWork.SetTrigger(animationName);
    }

    #region Save system
    /// <summary>
    /// Stores whether the machine is running into the given save object and returns that same
    /// instance.
    /// </summary>
    public MelangerSaveData CollectData(MelangerSaveData data)
    {
        data.IsWorking = IsWorking;
        return data;
    }

    /// <summary>
    /// A null save returns right away, which also skips the bowl registration below; Start
    /// registers the bowl as well.
    /// </summary>
    public void Initialize(MelangerSaveData save)
    {
        if (save == null)
        {
            return;
        }

        if (save.IsWorking)
        {
            StartCoroutine(DelayStartMachine());
        }

        if (_melangerBowl != null)
        {
            _melangerBowl.RegisterMelanger(this);
        }
    }

    /// <summary>
    /// Runs TurnOn at the end of the current frame instead of inside Initialize; TurnOn still
    /// performs all of its checks, so a restored machine with a tilted or empty bowl or no power
    /// will not start.
    /// </summary>
    private IEnumerator DelayStartMachine()
    {
        yield return new WaitForEndOfFrame();
        TurnOn(true, true);
    }

    #endregion
}
