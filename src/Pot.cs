/*
 * Runs a cooking pot built on Bowl: it heats its contents, keeps them at a held temperature to
 * transform them, and builds up a burn progress that can turn the contents into a burnt
 * ingredient. Start wires the handlers onto list-change, regulation and heating events; before
 * Start runs, none of these reactions happen. Heating and regulation share TemperatureCoroutine,
 * and HeatingUpCoroutine holds the same handle while heating, so the methods can tell a heating
 * coroutine from a regulating one. With StirAndKeepTemperatureMechanic on, the heating start
 * begins a keeping-temperature coroutine. A true result transforms the contents, raises their
 * quality and starts a cooldown. A false result resets or gradually clears the progress. OnDisable
 * pauses or stops every coroutine, and OnEnable resumes burn clearing and the progress bars from
 * the flags that were left set.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Represents a pot that can temporarily store ingredients, also can transform them using a Heater.
/// </summary>
public class Pot : Bowl, IHeatable, IPlayAudio
{
    /// <summary>
    /// Marked for the service locator. It is only passed on to the progress bar initializers in
    /// InitializeProgressBars.
    /// </summary>
    [ServiceLocatorComponent]
    private WindowManager _windowManager;
    /// <summary>
    /// Read only by TutorialBurnProgressMultiplier. When it is null, that multiplier is 1.
    /// </summary>
    [ServiceLocatorComponent]
    private TutorialManager _tutorialManager; // for separate tutorial burn progress multiplier

    /// <summary>
    /// Delay in seconds passed to Invoke in StopKeepingTemperature.
    /// IsCoolingDownAfterTransformation stays true until StopCooldownAfterTransformation runs at
    /// the end of this delay.
    /// </summary>
    [SerializeField]
    [Range(0.5f, 20f)]
    [Tooltip("The time after the transformation before the content can be transformed again.")]
    public float _cooldownAfterTransformation = 5f;

    [field: SerializeField]
    public float ChangeInterval { get; set; }

    [field: SerializeField]
    public float AccumulatedHeat { get; set; }

    /// <summary>
    /// This and the three heat settings that follow are not read directly in this class; they are
    /// the IHeatable heating parameters.
    /// </summary>
    [field: SerializeField] // HEATING
    public float HeatAccumulationRate { get; set; } = 1f;

    [field: SerializeField]
    public float HeatTransferRate { get; set; } = 0.1f;

    [field: SerializeField]
    public float MaxHeatToAccumulate { get; set; } = 10f;

    [field: SerializeField]
    public float PreheatThreshold { get; set; } = 2f;

    /// <summary>
    /// Read in ResetKeepingTemperature. When it is false, a change of heater setting leaves the
    /// keeping-temperature and delay progress untouched.
    /// </summary>
    [field: SerializeField]
    [field: Tooltip("If enabled any change in heat amount (operating Heater's Main Controller Valve) will reset the" +
        " progress bar for Delay Before Keeping Temperature and Keeping Temperature." +
        " If disabled, the progress bar will not reset.")]
    public bool ChangeInHeatResetsProgress { get; set; } = true;

    // STIR AND KEEP TEMPERATURE MECHANIC
    [field: SerializeField]
    [field: Space(10f)]
    public bool StirAndKeepTemperatureMechanic { get; set; }

    /// <summary>
    /// HeatingStarted passes this as the isCheck argument of StartKeepingTemperature, so it decides
    /// whether the delay phase runs before the keeping phase.
    /// </summary>
    [field: SerializeField]
    [field: Tooltip("If enabled, the content will need to be kept at a stable temperature for a certain amount of time before the transformation (\"Keeping Temperature\") will begin." +
        " The invisible timer will start when the temperature is being kept stable for a certain amount of time," +
        " and if it succeeds, the \"Keeping Temperature\" progress bar will start.")]
    public bool CheckBeforeKeepingTemperature { get; set; } = true;

    /// <summary>
    /// This delay, the keeping duration and both temperature margins are consumed by the IHeatable
    /// keeping-temperature coroutine, not by methods in this class.
    /// </summary>
    [field: SerializeField]
    [field: Space(10f)]
    [field: Range(0.5f, 20f)]
    [field: Tooltip("The time the content must be kept at a stable temperature before the progress bar for Keeping Temperature appears and the timer for Keeping Temperature starts.")]
    public float DelayBeforeKeepTemperature { get; set; } = 8f;

    [field: SerializeField]
    [field: Range(0.5f, 20f)]
    [field: Tooltip("This is how much the temperature can fluctuate before the progress bar for Delay Before Keeping Temperature resets.")]
    public float DelayTemperatureMargin { get; set; } = 0.5f;

    [field: SerializeField]
    [field: Range(0.5f, 20f)]
    [field: Tooltip("The time the content must be kept at a stable temperature before it transforms.")]
    public float KeepTemperatureDuration { get; set; } = 8f;

    [field: SerializeField]
    [field: Range(0.5f, 20f)]
    [field: Tooltip("This is how much the temperature can fluctuate before the progress bar for Keeping Temperature resets.")]
    public float KeepingTemperatureMargin { get; set; } = 2f;

    /// <summary>
    /// Gates StartBurnProgress, StopBurnProgress and the burn resume in OnEnable. When it is true,
    /// Start also overwrites _warningTemperatureThreshold with MinTemperatureToTransformAndBurn.
    /// </summary>
    [field: SerializeField]
    [field: Space(10f)]
    public bool CanBurnIngredients { get; set; } = true;

    /// <summary>
    /// Resolved through _recipeManager at the first burn, and the result is cached in
    /// _burntIngredient.
    /// </summary>
    [SerializeField]
    [Tooltip("The ingredient that will be created when the ingredients burn. If null, the ingredients will be destroyed.")]
    private IngredientType _burntIngredientType = IngredientType.BurntIngredient;

    /// <summary>
    /// Stays null until a lookup in BurnIngredients succeeds. While it is null, each burn repeats
    /// the lookup, and if the lookup finds nothing the contents are cleared instead of transformed.
    /// </summary>
    private IngredientParameters _burntIngredient;

    /// <summary>
    /// Compared against the burn Progress, not the temperature. For example, a value of 5 with
    /// Progress.MaxValue 100 lets quality rise only while the burn progress is at most 5.
    /// </summary>
    [SerializeField]
    [Range(0f, 100f)]
    [Tooltip("Max percentage to quality increase after the transformation is over and the ingredients are not burnt.")]
    private int _maxPercentageToQualityIncrease = 5;

    [Tooltip("The multiplier for the progress bar for burning ingredients. The higher the value, the faster the progress bar will fill up.")]
    [field: SerializeField]
    [field: Range(0.1f, 20f)]
    public float BurnProgressMultiplier { get; set; } = 10f;

    [Tooltip("The curve for the progress bar for burning ingredients. The curve will modify how fast the progress bar will fill up based on the Heater Main Valve Controller value.")]
    [field: SerializeField]
    public UnityEngine.AnimationCurve BurnProgressCurve { get; set; } = new UnityEngine.AnimationCurve(new UnityEngine.Keyframe(0f, 1f), new UnityEngine.Keyframe(1f, 2f));

    /// <summary>
    /// Only takes effect through the property below, and only while the tutorial manager reports a
    /// tutorial.
    /// </summary>
    [Tooltip("The multiplier for the progress bar for burning ingredients ONLY FOR TUTORIAL. The higher the value, the faster the progress bar will fill up.")]
    [SerializeField]
    [Range(0.001f, 1f)]
    private float _tutorialBurnProgressMultiplier = 0.2f; // for tutorial, the burn progress multiplier will be lower
    public float TutorialBurnProgressMultiplier
    {
        get
        {
            // The stored value applies only during the tutorial. Otherwise the result is 1, so
            // multiplying by it leaves the burn speed unchanged. With 0.2, the tutorial burn fills
            // at one fifth of its normal rate.
            if (_tutorialManager != null && _tutorialManager.IsTutorial) { return _tutorialBurnProgressMultiplier; }
            else { return 1f; }
        }
        // The setter stores the value unconditionally, even though the getter ignores it outside
        // the tutorial.
        set => _tutorialBurnProgressMultiplier = value;
    }

    [Tooltip("The minimum temperature the content must be at to start trying to burn the ingredients.")]
    [field: SerializeField]
    [field: Range(20f, 100f)]
    public float MinTemperatureToTransformAndBurn { get; set; } = 35f;

    /// <summary>
    /// Duration handed to the cooldown coroutine that StopBurnProgress starts each time it resets
    /// the progress.
    /// </summary>
    [Tooltip("Cooldown duration before the ingredients start burning. This is to prevent the ingredients from burning immediately after the temperature reaches the minimum temperature to burn. Cooldown is reset every time the burn progress reaches 0.")]
    [field: SerializeField]
    [field: Range(0.1f, 10f)]
    public float CooldownDurationBeforeBurningIngredients { get; set; } = 5f;

    [SerializeField]
    private float _burningIngredientsProgressBarYOffset = 0.5f;
    /// <summary>
    /// Both thresholds only choose the temperature colour in GetInfo. This one is replaced in Start
    /// when burning is enabled.
    /// </summary>
    [SerializeField]
    private float _warningTemperatureThreshold = 35f;
    [SerializeField]
    private float _errorTemperatureThreshold = 70f;


    /// <summary>
    /// Not read in this class itself.
    /// </summary>
    [field: SerializeField]
    [field: Tooltip("The minimum percentage the progress bar must reach before the ingredients start burning. If the value is 0, the ingredients will start burning immediately.")]
    [field: Range(0f, 100f)]
    public int MinPercentageToStartBurning { get; set; } = 0; // percentage of the progress bar that must be filled before the ingredients start burning

    [field: SerializeField]
    [field: Tooltip("If enabled the Keeping Temperature progress bar will appear also when the content is being cooled down. If disabled, the progress bar will appear only when the content is being heated up.")]
    public bool TryToTransformWhileCoolingDown { get; set; } = false; // if true, the pot will try to transform ingredients also when the temperature is dropping

    /// <summary>
    /// Changes StopKeepingTemperature: when it is true, the keeping progress is not zeroed at once
    /// but handed to a clearing coroutine.
    /// </summary>
    [field: SerializeField]
    [field: Tooltip("If enabled, the content will transform only if the temperature is within the specified range. If disabled, the content will transform regardless of the temperature.")]
    public bool TransformOnlyWhenInRange { get; set; } = false; // if true, the pot will transform ingredients only when the temperature is within the specified range

    [field: Space(10f)]
    [field: SerializeField]
    public bool DebugDelayBeforeKeepTemperature { get; set; } = false;

    /// <summary>
    /// Each prefab is optional. A null prefab skips creating that bar, and the later ?. calls on
    /// the bar properties then do nothing.
    /// </summary>
    [SerializeField]
    private WorldProgressBar _keepingTemperatureProgressBarPrefab;

    [SerializeField]
    private float _keepingTemperatureProgressBarYOffset;

    [SerializeField]
    private WorldProgressBar _burningIngredientsProgressBarPrefab;

    [SerializeField]
    private WorldProgressBar _debugProgressBarPrefab;

    [SerializeField]
    private AudioPlayer _audioPlayer;

    [SerializeField]
    private AudioSource _audioSourceHeating;

    [SerializeField]
    private AudioStorage _audioStorageHeating;

    /// <summary>
    /// When it is true, GetInfo colours the temperature row using the warning and error thresholds.
    /// </summary>
    [SerializeField]
    private bool _changeTemperatureColor = false;
    /// <summary>
    /// Unchecks fields that are not used when the stir and keep temperature mechanic is disabled.
    /// </summary>
    private void UncheckFields()
    {
        // With the mechanic enabled, the burn, debug and pre-check options keep their inspector
        // values.
        if (StirAndKeepTemperatureMechanic) { return; }

        CanBurnIngredients = false;
        DebugDelayBeforeKeepTemperature = false;
        CheckBeforeKeepingTemperature = false;
    }

    /// <summary>
    /// Start subscribes BurnIngredients here only when the mechanic is enabled.
    /// </summary>
    public System.Action OnIngredientsBurned { get; set; }
    /// <summary>
    /// Assigned by StopBurnProgress each time it starts a new cooldown before burning.
    /// </summary>
    public UnityEngine.Coroutine CooldownBeforeBurningIngredientsCoroutine { get; set; }
    public System.Action<bool> OnKeepingTemperatureStarted { get; set; }
    public System.Action<bool> OnKeepingTemperatureEnded { get; set; }
    public System.Action OnHeatingStarted { get; set; }
    public System.Action OnFirstTemperatureChange { get; set; }
    public System.Action OnBurnProgressCleared { get; set; }
    public System.Action<bool> OnHeatingEnded { get; set; }
    /// <summary>
    /// The three bar properties are filled by the IHeatable initializers called from
    /// InitializeProgressBars.
    /// </summary>
    public WorldProgressBar KeepingTemperatureProgressBar { get; set; }
    public WorldProgressBar BurningIngredientsProgressBar { get; set; }
    public WorldProgressBar DebugProgressBar { get; set; }
    /// <summary>
    /// Keeping and delay progress are both zeroed in StopKeepingTemperature, except that keeping
    /// progress is kept when TransformOnlyWhenInRange is true.
    /// </summary>
    public ClampedValue KeepingTemperatureProgress { get; set; }
    public ClampedValue DelayBeforeKeepingTemperatureProgress { get; set; }
    public UnityEngine.Coroutine KeepingTemperatureCoroutine { get; set; }
    /// <summary>
    /// Non-null only while a burn-clearing coroutine runs. StartClearingBurningIngredientProgress
    /// and StopClearingBurnProgress keep it in step with IsClearingBurnProgress.
    /// </summary>
    public UnityEngine.Coroutine ClearBurningIngredientsProgressCoroutine { get; set; }
    public UnityEngine.Coroutine ClearKeepingTemperatureProgressCoroutine { get; set; }
    /// <summary>
    /// Holds the same handle as TemperatureCoroutine while heating. That equality is what
    /// StartHeatingUp and StopHeatingUp compare to recognise their own coroutine.
    /// </summary>
    public UnityEngine.Coroutine HeatingUpCoroutine { get; set; }

    /// <summary>
    /// When it is null, GetHeaterSetting returns 0.
    /// </summary>
    public Heater Heater { get; set; }
    public float BaseAverageTemperature { get; set; }
    public float KeepingTemperatureStartTime { get; set; }
    public float MinPreBurnProgressThreshold { get; set; }
    public float PreBurnProgress { get; set; }
    /// <summary>
    /// Survives a paused stop, so OnEnable can tell that clearing was interrupted and resume it.
    /// </summary>
    public bool IsClearingBurnProgress { get; set; }
    public bool IsCoolingDownBeforeBurningIngredients { get; set; }
    public bool WasTemperatureChangedForTheFirstTime { get; set; }
    /// <summary>
    /// Set from the coroutine handle in StartKeepingTemperature and cleared in
    /// StopKeepingTemperature.
    /// </summary>
    public bool IsKeepingTemperature { get; set; }
    /// <summary>
    /// Toggled by StartHeatingUp and StopHeatingUp. ShouldRegulateToDefault and PlayHeatingAudio
    /// read it.
    /// </summary>
    public bool IsHeatingUp { get; set; } = false;
    /// <summary>
    /// True between a successful keeping cycle and StopCooldownAfterTransformation.
    /// </summary>
    public bool IsCoolingDownAfterTransformation { get; set; } = false;




    #region ON START ON ENABLE ON DISABLE

    /// <summary>
    /// Handlers are only subscribed here, never removed in this class, so each Start call adds one
    /// more set.
    /// </summary>
    protected override void Start()
    {
        // base.Start runs first. The next subscriptions dereference IngredientsParameters, which
        // would throw if it were still null.
        base.Start();

        // if ingredients temperature changes, try to transform ingredients
        OnRegulatingTemperatureEnded += () => ((IHeatable)this).CheckIfShouldStartHeatingUp();

        // if ingredients temperatures are equal, start heating up, if not pause the heating up
        IngredientsParameters.OnListChanged += CheckForNextTemperatureUpdate;

        // OnHeatingEnded passes its bool to StopHeatingUp as regulateTemperature. StopHeatingUp is
        // subscribed before HeatingEnded, so it runs first.
        OnHeatingEnded += StopHeatingUp;

        // An emptied pot resets its burn progress through StopBurnProgressWhenEmpty.
        IngredientsParameters.OnListChanged += StopBurnProgressWhenEmpty;

        // With checkHeating set, a list change restarts the heating audio only while IsHeatingUp
        // is true.
        IngredientsParameters.OnListChanged += () => PlayHeatingAudio(true, false);

        // STIR AND KEEP TEMPERATURE MECHANIC
        if (StirAndKeepTemperatureMechanic)
        {
            // Created only if base setup did not provide one, clamped between 0 and
            // float.MaxValue.
            if (AverageTemperature == null)
            {
                AverageTemperature = new ReferenceValue<float>(IngredientUtilities.GetAverageTemperature(IngredientsParameters), true, 0f, float.MaxValue);
            }

            // burn the ingredients when the burn progress triggers it
            OnIngredientsBurned += BurnIngredients;

            // Bars exist only with the mechanic enabled; otherwise the bar properties stay unset.
            InitializeProgressBars();

            OnFirstTemperatureChange += FirstTemperatureChange;

            OnHeatingStarted += HeatingStarted;

            // (DELAY BEFORE KEEPING TEMPERATURE)

            OnKeepingTemperatureStarted += StartKeepingTemperature; // start keeping temperature when heating up is over and (DELAY BEFORE KEEPING TEMPERATURE) progress reaches max,  or if CHECK BEFORE KEEPING TEMPERATURE is false also after the temperature changes in other cases (content not in a heater or the temperature is not changing)

            OnKeepingTemperatureEnded += KeepingTemperatureEnded; // if all conditions are met, transform the ingredients, if not start clearing (DELAY BEFORE KEEPING TEMPERATURE) progress

            OnHeatingEnded += HeatingEnded; // if heating is over even before (DELAY BEFORE KEEPING TEMPERATURE) reaches max, start clearing (DELAY BEFORE KEEPING TEMPERATURE) progress

            // Any start of temperature regulation cancels the keeping cycle without starting the
            // post-transformation cooldown.
            OnRegulatingTemperatureStarted += () => StopKeepingTemperature(false);

            if (CanBurnIngredients)
            {
                // The warning colour in GetInfo then begins exactly where transformation and
                // burning become possible.
                _warningTemperatureThreshold = MinTemperatureToTransformAndBurn;
            }
        }
    }

    /// <summary>
    /// Resumes what OnDisable paused, using the progress values and the IsClearingBurnProgress flag
    /// that OnDisable left in place.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();

        // The keeping bar is shown again only if some progress remains, which mirrors the hiding
        // in OnDisable.
        if (KeepingTemperatureProgress?.Value > 0) { KeepingTemperatureProgressBar?.SetVisibility(true); }

        // because ontemperaturechange doesnt change the temp for the first time, start burning if the temp is above the threshold
        if (Progress == null) { return; }

        // burning progress bar

        if (!CanBurnIngredients) { return; }

        if (!IsClearingBurnProgress && Progress.Value <= 0) { return; } // if the progress bar is not clearing and the progress is 0, the burning will not start

        ((IHeatable)this).ResetCooldownBeforeBurningIngredients();

        // For example, an average of 40 with a minimum of 35 resumes clearing with a visible bar.
        // Below 35, clearing stops fully and its flag is cleared.
        if (AverageTemperature.Value >= MinTemperatureToTransformAndBurn)
        { StartClearingBurningIngredientProgress(true); }
        else
        {
            StopClearingBurnProgress();
        }
    }

    protected override void OnDisable()
    {
        // simulate heating up end event to prevent bugs
        base.OnDisable();

        // Passing false stops heating without starting regulation while the pot is being disabled.
        StopHeatingUp(false);

        // The false argument means no cooldown, and because enabled or activeInHierarchy is false
        // here, no clearing coroutine is started either.
        StopKeepingTemperature(false); // keeping temperature doesnt work when hes not working

        // burn progress will work also when the pot is disabled
        StopClearingBurnProgress(true); // doesnt fully stop the ingredients from burning, just pauses it

        StopClearingKeepingTemperatureProgress();

        // Clears the cooldown flag now rather than waiting for the pending Invoke.
        StopCooldownAfterTransformation();

        ((IHeatable)this).ResetCooldownBeforeBurningIngredients();

        // Hidden only when there is progress to show, matching the condition in OnEnable.
        if (KeepingTemperatureProgress?.Value > 0) { KeepingTemperatureProgressBar?.SetVisibility(false); } // hide progress bar
    }

    #endregion

    /// <summary>
    /// Decides whether the contents can be heated together. An empty pot stops heating. If any
    /// neighbouring pair of ingredients differs in temperature, heating pauses and regulation
    /// starts. If every temperature is equal, heating may start.
    /// </summary>
    private void CheckForNextTemperatureUpdate()
    {
        if (IngredientsParameters == null || IngredientsParameters.Count <= 0)
        {
            ((IHeatable)this).CheckIfShouldStopHeatingUp();
        }
        else
        {
            // With a single ingredient, the comparison loop is skipped and heating may start
            // directly.
            if (IngredientsParameters != null && IngredientsParameters.Count > 1)
            {
                for (int i = 1; i < IngredientsParameters.Count; i++)
                {
                    // Compares exact float values, so 20 and 20.01 count as different. For
                    // temperatures 20, 20, 25, the second pair triggers pause and regulation.
                    if (IngredientsParameters[i].Temperature.Value != IngredientsParameters[i - 1].Temperature.Value)
                    {
                        PauseHeatingUp();
                        ((ITemperatureRegulator)this).StartRegulatingTemperature();

                        return;
                    }
                }
            }

            ((IHeatable)this).CheckIfShouldStartHeatingUp();
        }
    }

    /// <summary>
    /// Starts the HeatUp coroutine unless a heating coroutine is already updating.
    /// </summary>
    public void StartHeatingUp()
    {
        if (!IsHeatingUp)
        {
            IsHeatingUp = true;
        }

        // After PauseHeatingUp, the handles still match but IsUpdating is false, so the method
        // falls through and starts a fresh HeatUp coroutine.
        if (IsUpdating && TemperatureCoroutine != null && TemperatureCoroutine == HeatingUpCoroutine) { return; }

        // A different coroutine, such as regulation, owns TemperatureCoroutine. Reset stops it so
        // the two do not update the temperature at once.
        if (TemperatureCoroutine != null && TemperatureCoroutine != HeatingUpCoroutine)
        {
            Reset();
        }

        // checkIngredients keeps an empty pot silent.
        PlayHeatingAudio(false, true);

        // Both handles get the same coroutine, which is what later equality checks rely on.
        TemperatureCoroutine = StartCoroutine(((IHeatable)this).HeatUp());
        HeatingUpCoroutine = TemperatureCoroutine;

        Logger?.Log(LogType.Log, nameof(Pot), this, $"{this.gameObject.transform.name} is start heating");
    }

    /// <summary>
    /// Ends heating and, by default, hands the temperature over to regulation.
    /// </summary>
    public void StopHeatingUp(bool regulateTemperature = true)
    {
        if (IsHeatingUp)
        {
            IsHeatingUp = false;
        }

        // If regulation is the coroutine currently updating, it is left running and only the flag
        // changes.
        if (IsUpdating && TemperatureCoroutine != HeatingUpCoroutine) { return; } // dont stop if updating with another coroutine

        Reset();

        // IsHeatingUp is already false here, so ShouldRegulateToDefault reports true to the
        // regulation that follows.
        if (regulateTemperature)
        { StartRegulatingTemperature(); }

        Logger?.Log(LogType.Log, nameof(Pot), this, $"{this.gameObject.transform.name} is stop heating");
    }

    /// <summary>
    /// Stops the heating coroutine but keeps the handles, so a later StartHeatingUp recognises it
    /// as its own and restarts it.
    /// </summary>
    public void PauseHeatingUp()
    {
        if (HeatingUpCoroutine != null)
        {
            StopCoroutine(HeatingUpCoroutine);
        }

        IsUpdating = false;

        Logger?.Log(LogType.Log, nameof(Pot), this, $"{this.gameObject.transform.name} is pause heating");
    }

    /// <summary>
    /// Resets the heating up process.
    /// </summary>
    public void Reset()
    {
        if (TemperatureCoroutine != null) { StopCoroutine(TemperatureCoroutine); }  // if heating up is not null, stop it
        if (HeatingUpCoroutine != null) { StopCoroutine(HeatingUpCoroutine); }  // if heating up is not null, stop it

        if (RegulatingCoroutine != null) { StopCoroutine(RegulatingCoroutine); } // if regulating is not null, stop it

        RegulatingCoroutine = null;
        TemperatureCoroutine = null;
        HeatingUpCoroutine = null;

        IsUpdating = false;

        // While the pot still has ingredients, the heating audio keeps playing and nothing is
        // logged.
        if (IngredientsParameters != null && IngredientsParameters.Count > 0)
        { return; }

        ((IPlayAudio)this).StopAudio(_audioPlayer, _audioSourceHeating); // stop heating audio if there are no ingredients in the pot
        Logger?.Log(LogType.Log, nameof(Pot), this, $"{this.gameObject.transform.name} is reset heating");
    }

    // STIR AND KEEP TEMPERATURE MECHANIC

    private void TryToTransform()
    {
        // Without the mechanic, nothing transforms through this path.
        if (!StirAndKeepTemperatureMechanic) { return; }

        if (IngredientsParameters == null || IngredientsParameters.Count <= 0) { return; }

        // The quality step runs after Transform, on whatever ingredients the transform left.
        Transform(false);

        TryIncreaseQualityAfterTransformation();
    }

    /// <summary>
    /// Tries to increase the quality of the ingredients after the transformation is over and only if the burn progress has not exceeded the given percentage.
    /// If ingredients are burnt, the quality will not be increased.
    /// </summary>
    private void TryIncreaseQualityAfterTransformation()
    {
        if (IngredientsParameters == null || IngredientsParameters.Count <= 0) { return; }

        // The limit is a percentage of the burn progress maximum. For example, 5 percent of a
        // maximum of 200 gives 10.
        float maxValueToIncreaseQuality = Utilities.GetPercentageOf(_maxPercentageToQualityIncrease, Progress.MaxValue);

        // Any burn progress above the limit blocks the quality raise for every ingredient.
        if (Progress.Value > maxValueToIncreaseQuality) { return; }

        // Each ingredient below the highest IngredientQuality value moves up one enum step. Those
        // already at the top are skipped, so quality never goes past the maximum.
        foreach (IngredientParameters ingredient in IngredientsParameters.Where(ingredient => ingredient.Quality != System.Enum.GetValues(typeof(IngredientQuality)).Cast<IngredientQuality>().Max()))
            ingredient.Quality++;
    }

    #region CALLBACKS

    /// <summary>
    /// Runs when heating starts and when a keeping cycle is restarted.
    /// </summary>
    private void HeatingStarted()
    {
        if (!StirAndKeepTemperatureMechanic) { return; }

        // Stops burn clearing with pause set to false, so the flag is cleared, while the burn bar
        // stays visible.
        StopClearingBurnProgress(false, false);

        StartKeepingTemperature(CheckBeforeKeepingTemperature);
    }

    /// <summary>
    /// Marks the first temperature change and starts showing burn progress.
    /// </summary>
    private void FirstTemperatureChange()
    {
        if (!StirAndKeepTemperatureMechanic) { return; }

        WasTemperatureChangedForTheFirstTime = true;

        StartBurnProgress();
    }

    #endregion

    // BURNING PROGRESS BAR

    private void StartClearingBurningIngredientProgress(bool showProgressBar = false)
    {
        if (!StirAndKeepTemperatureMechanic) { return; }

        // stop coroutine if it's already running
        if (ClearBurningIngredientsProgressCoroutine != null) { StopClearingBurnProgress(); }

        IsClearingBurnProgress = true;

        ClearBurningIngredientsProgressCoroutine = StartCoroutine(((IHeatable)this).ClearBurnProgress());

        if (!showProgressBar) { return; }

        BurningIngredientsProgressBar?.SetVisibility(true);
    }

    /// <summary>
    /// With pause set, IsClearingBurnProgress stays true so OnEnable can resume clearing.
    /// hideProgressBar chooses whether the bar disappears.
    /// </summary>
    private void StopClearingBurnProgress(bool pause = false, bool hideProgressBar = true)
    {
        if (!StirAndKeepTemperatureMechanic) { return; }

        if (ClearBurningIngredientsProgressCoroutine != null)
        {
            StopCoroutine(ClearBurningIngredientsProgressCoroutine);
            ClearBurningIngredientsProgressCoroutine = null;
        }

        if (!pause)
            IsClearingBurnProgress = false;

        if (!hideProgressBar) { return; }

        BurningIngredientsProgressBar?.SetVisibility(false);
    }

    /// <summary>
    /// Stops only the keeping-progress clearing coroutine and nulls its handle.
    /// </summary>
    private void StopClearingKeepingTemperatureProgress()
    {
        if (!StirAndKeepTemperatureMechanic) { return; }

        if (ClearKeepingTemperatureProgressCoroutine == null) { return; }

        StopCoroutine(ClearKeepingTemperatureProgressCoroutine);
        ClearKeepingTemperatureProgressCoroutine = null;
    }

    /// <summary>
    /// Zeroes burn and pre-burn progress, then starts a fresh cooldown coroutine before burning can
    /// begin again.
    /// </summary>
    public void StopBurnProgress()
    {
        if (!CanBurnIngredients) { return; }

        StopClearingBurnProgress();

        Progress.Value = Progress.MinValue; // reset the progress bar to 0

        PreBurnProgress = Progress.MinValue;

        CooldownBeforeBurningIngredientsCoroutine = StartCoroutine(((IHeatable)this).CooldownBeforeBurningIngredients(CooldownDurationBeforeBurningIngredients));

        BurningIngredientsProgressBar?.SetVisibility(false);
    }

    /// <summary>
    /// Does not start a coroutine. It stops any clearing, which also zeroes progress through
    /// StopBurnProgress, clears the flag and shows the bar.
    /// </summary>
    public void StartBurnProgress()
    {
        if (!CanBurnIngredients) { return; }

        if (ClearBurningIngredientsProgressCoroutine != null)
        {
            StopBurnProgress();
        }

        IsClearingBurnProgress = false;
        ClearBurningIngredientsProgressCoroutine = null;

        BurningIngredientsProgressBar?.SetVisibility(true);
    }

    // STIR AND KEEP TEMPERATURE MECHANIC

    #region CALLBACKS

    /// <summary>
    /// Callback for the keeping temperature progress bar. If result is true, the ingredients will be transformed. If false, the progress bar will be reset.
    /// </summary>
    private void KeepingTemperatureEnded(bool result)
    {
        if (!StirAndKeepTemperatureMechanic) { return; }

        StopKeepingTemperature(result);

        if (!result) { return; } // if result is false, stop the keeping temperature process

        TryToTransform();
    }

    /// <summary>
    /// Callback for the keeping temperature progress bar. If heating is over eve before (DELAY BEFORE KEEPING TEMPERATURE) reached max, ingredients will not be transformed.
    /// </summary>
    private void HeatingEnded(bool result)
    {
        if (!StirAndKeepTemperatureMechanic) { return; }

        ((IPlayAudio)this).StopAudio(_audioPlayer, _audioSourceHeating);

        StopKeepingTemperature(false);

        // start clearing only if the burning is started
        StartClearingBurningIngredientProgress(true);
    }

    /// <summary>
    /// Cancels the current keeping cycle and restarts it through HeatingStarted, which also stops
    /// burn clearing.
    /// </summary>
    public void ResetKeepingTemperature(float oldValue, float newValue)
    {
        if (!StirAndKeepTemperatureMechanic) { return; }

        if (!ChangeInHeatResetsProgress) { return; } // dont reset the progress bar if false

        StopKeepingTemperature(false);
        HeatingStarted();
    }
    #endregion
    /// <summary>
    /// Only one keeping coroutine runs at a time, because any previous one is stopped first.
    /// </summary>
    public void StartKeepingTemperature(bool isCheck)
    {
        if (!StirAndKeepTemperatureMechanic) { return; }

        StopKeepingTemperature(false); // stop the previous one if it's still running

        KeepingTemperatureCoroutine = StartCoroutine(((IHeatable)this).KeepingTemperature(isCheck));

        // stop clearing the progress bars, they are mutually exclusive
        StopClearingKeepingTemperatureProgress();

        // IsKeepingTemperature mirrors whether a coroutine handle was obtained.
        IsKeepingTemperature = KeepingTemperatureCoroutine != null;
    }

    public void StopKeepingTemperature(bool startCooldown)
    {
        if (!StirAndKeepTemperatureMechanic) { return; }

        if (KeepingTemperatureCoroutine != null) { StopCoroutine(KeepingTemperatureCoroutine); }

        // With TransformOnlyWhenInRange, the keeping progress is not zeroed here but cleared
        // gradually by the coroutine started at the end of this method.
        if (KeepingTemperatureProgress != null && !TransformOnlyWhenInRange)
        {
            KeepingTemperatureProgress.Value = KeepingTemperatureProgress.MinValue;
        }

        // The delay progress is always zeroed, whatever the mode.
        if (DelayBeforeKeepingTemperatureProgress != null) { DelayBeforeKeepingTemperatureProgress.Value = DelayBeforeKeepingTemperatureProgress.MinValue; }

        // Only a successful cycle starts the cooldown. StopCooldownAfterTransformation clears it
        // after _cooldownAfterTransformation seconds.
        if (startCooldown) 
        { 
            IsCoolingDownAfterTransformation = true;
            Invoke(nameof(StopCooldownAfterTransformation), _cooldownAfterTransformation); 
        }
        
        IsKeepingTemperature = false;
        KeepingTemperatureCoroutine = null;

        // if the transformation does not start, clear the progress bars if enabled is true
        if (gameObject.activeInHierarchy && enabled && !startCooldown && TransformOnlyWhenInRange)
        {
            StopClearingKeepingTemperatureProgress();
            ClearKeepingTemperatureProgressCoroutine = StartCoroutine(((IHeatable)this).ClearKeepingTemperatureProgress());
        }
    }

    /// <summary>
    /// Ends the post-transformation cooldown and, if heating is still running, starts the next
    /// keeping cycle.
    /// </summary>
    public void StopCooldownAfterTransformation()
    {
        // The guard makes extra calls harmless, for example both the Invoke and OnDisable reaching
        // this method.
        if (!IsCoolingDownAfterTransformation) { return; }

        IsCoolingDownAfterTransformation = false;

        if (((IHeatable)this).CheckIfIsHeatingUp()) { HeatingStarted(); }       
    }

    // COMMON

    private void InitializeProgressBars()
    {
        // The delay debug bar uses the same vertical offset as the keeping bar.
        if (_keepingTemperatureProgressBarPrefab != null) { ((IHeatable)this).InitializeKeepingTemperatureProgressBar(_keepingTemperatureProgressBarPrefab, transform, _keepingTemperatureProgressBarYOffset, _windowManager); }

        if (_burningIngredientsProgressBarPrefab != null) { ((IHeatable)this).InitializeBurningIngredientsProgressBar(_burningIngredientsProgressBarPrefab, transform, _burningIngredientsProgressBarYOffset, _windowManager); }

        // DEBUG
        if (_debugProgressBarPrefab != null) { ((IHeatable)this).InitializeDebugBeforeKeepingTemperatureProgressBar(_debugProgressBarPrefab, transform, _keepingTemperatureProgressBarYOffset, _windowManager); }
    }

    /// <summary>
    /// Overrides the base hook with an empty body and does not call base, so nothing runs when use
    /// stops.
    /// </summary>
    public override void AdditionalOperationsOnStopUsing()
    {
    }

    /// <summary>
    /// Turns burnable contents into the burnt ingredient, or clears them if no burnt ingredient can
    /// be found, then refreshes the visuals.
    /// </summary>
    private void BurnIngredients()
    {
        if (!CanIngredientsBeBurned()) { return; }

        Logger?.Log(LogType.Log, nameof(Pot), this, $"Ingredients burned in Pot.");

        // Resetting first zeroes the burn progress and starts the cooldown before any new burn.
        StopBurnProgress();

        _popUpManager.AddPopUpToBlockingQueue(PopupType.BurntIngredient);

        // The lookup runs only while the cache is empty and a recipe manager is present.
        if (_burntIngredient == null && _recipeManager != null)
            _recipeManager.TryGetIngredientParameterForType(_burntIngredientType, out _burntIngredient);

        if (_burntIngredient != null)
        {
            ((ITransformable)this).TransformIngredients(_burntIngredient, true, true, false, false, true, true);

            Logger?.Log(LogType.Log, nameof(Pot), this, $"Ingredients in Pot transformed into burnt ingredient.");
        }
        else
        {
            ((ITransformable)this).ClearIngredients();

            Logger?.Log(LogType.Log, nameof(Pot), this, $"Ingredients in Pot destroyed.");
        }

        ((IContainerContent)this).UpdateContentVisuals();
    }

    /// <summary>
    /// Returns true if the ingredients are not waste and are valid for burning.
    /// </summary>
    public bool CanIngredientsBeBurned()
    {
        if (IngredientsParameters == null || IngredientsParameters.Count <= 0)
        { return false; }

        if (IsCoolingDownBeforeBurningIngredients) { return false; }

        // Returns true if at least one ingredient is not defective waste. A pot holding only
        // defective waste cannot burn.
        return IngredientsParameters.Any(ingredient =>
            !(ingredient.UseType == IngredientUseType.Waste && ingredient.Quality == IngredientQuality.Defective));
    }

    // HEATER

    public float GetHeaterSetting()
    {
        // Reads the heater main controller value; with no heater attached, the setting is 0.
        if (Heater != null)
            return Heater.MainController.Value.Value;

        return 0f;
    }

    /// <summary>
    /// Default regulation is wanted only while the pot is not heating up.
    /// </summary>
    public override bool ShouldRegulateToDefault()
    {
        return !IsHeatingUp;
    }

    // EXTRA

    public override void AdditionalOperationsOnStopFilling()
    {
        base.AdditionalOperationsOnStopFilling();

        SetTransformationTemperatureRange();
    }

    /// <summary>
    /// Pouring out can change the matching recipe in the same way as filling.
    /// </summary>
    public override void AdditionalOperationsOnStopPouring()
    {
        base.AdditionalOperationsOnStopPouring();

        SetTransformationTemperatureRange();
    }

    /// <summary>
    /// Without a recipe temperature, the range falls back to bounds of 40 and 50 with value 0. The
    /// arguments follow the same order as the AverageTemperature construction in Start.
    /// </summary>
    private void SetTransformationTemperatureRange()
    {
        if (_availableRecipe?.Temperature == null)
            TransformationTemperatureRange = new ReferenceValue<float>(0, true, 40, 50);
        else
            TransformationTemperatureRange = _availableRecipe.Temperature;
    }

    /// <summary>
    /// Base cleanup runs before the IHeatable teardown.
    /// </summary>
    public override void OnDestroy()
    {
        base.OnDestroy();

        ((IHeatable)this).Destroy();
    }

    /// <summary>
    /// Subscribed to list changes. An empty list always resets burn progress and restarts the
    /// cooldown.
    /// </summary>
    private void StopBurnProgressWhenEmpty()
    {
        if (IngredientsParameters == null || IngredientsParameters.Count <= 0) { StopBurnProgress(); }
    }

    /// <summary>
    /// checkHeating skips playback while not heating, and checkIngredients skips it for an empty
    /// pot.
    /// </summary>
    private void PlayHeatingAudio(bool checkHeating = false, bool checkIngredients = false)
    {
        if (checkHeating && !IsHeatingUp) { return; }

        if (checkIngredients && IsEmpty) { return; }

        ((IPlayAudio)this).PlayAudio(_audioPlayer, _audioSourceHeating, _audioStorageHeating);
    }

    /// <summary>
    /// Builds the info rows. An empty pot shows a single Empty row, and any other pot shows
    /// per-ingredient rows, total weight, temperature and recipe match.
    /// </summary>
    public override List<AdditionalInfoFieldContent> GetInfo()
    {
        List<AdditionalInfoFieldContent> fields = new();

        if (IngredientsParameters == null || IngredientsParameters.Count <= 0)
        {
            fields.Add(
                new AdditionalInfoFieldContent(TranslationKeys.Empty, string.Empty)
                );
        }

        else
        {
            foreach (var ingredient in IngredientsParameters)
                fields.AddRange(ingredient.ToContent());

            // The total weight row appears only for two or more ingredients, since one ingredient
            // already shows its own weight.
            if (IngredientsParameters.Count > 1)
                fields.Add(
                    new AdditionalInfoFieldContent(TranslationKeys.IngredientsTotalWeight, TextFormater.FormatWeight(Amount.Value))
                    );

            // The average is recomputed from the list here, not read from AverageTemperature.
            var avgTemp = IngredientUtilities.GetAverageTemperature(IngredientsParameters);

            // With thresholds 35 and 70, an average of 20 uses the default colour, 50 the warning
            // colour and 75 the error colour.
            if (_changeTemperatureColor) // change color of the temperature depending on the value
            {
                fields.Add(
                new AdditionalInfoFieldContent(TranslationKeys.IngredientsTemperature,
                                               TextFormater.FormatTemperature(avgTemp),
                                               valueColor: avgTemp >= _errorTemperatureThreshold ? _errorColor : (avgTemp >= _warningTemperatureThreshold ? _warningColor : _defaultColor)));
            }
                
            else
            {
                fields.Add(
                new AdditionalInfoFieldContent(TranslationKeys.IngredientsTemperature,
                                               TextFormater.FormatTemperature(avgTemp)));
            }

            // && binds tighter than ||, so the row needs the check to be enabled and then either
            // more than one ingredient or a valid recipe.
            if (_checkForAvailableTransformation
                && (IngredientsParameters != null && IngredientsParameters.Count > 1 || IsValidRecipeAvailable))
                fields.Add(
                    new AdditionalInfoFieldContent(
                        TranslationKeys.MatchingRecipeFound,
                        IsValidRecipeAvailable
                            ? TranslationKeys.Yes
                            : TranslationKeys.No,
                        valueColor: IsValidRecipeAvailable
                            ? _successColor
                            : _errorColor
                        )
                );
        }

        // The capacity row is added for clamped amounts, even when the pot is empty.
        if (Amount.IsClamped)
            fields.Add(
                    new AdditionalInfoFieldContent(TranslationKeys.Capacity,
                                                   TextFormater.FormatWeight(Amount.Max),
                                                   _parameterColor)
                    );

        return fields;
    }

    protected override void AdditionalOperationsOnInitialization()
    {
        base.AdditionalOperationsOnInitialization();

        // Without a recipe at initialization, TransformationTemperatureRange is left as it is
        // until the next fill or pour.
        if (_availableRecipe == null) { return; }

        SetTransformationTemperatureRange();
    }
}
