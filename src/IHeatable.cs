using System.Collections;
using System.Collections.Generic;
using ObbeRelLogger;
using UnityEngine;
using LogType = ObbeRelLogger.LogType;

/// <summary>
/// Interface IHeatable: A heatable object.
/// </summary>
public interface IHeatable
{
    /// <summary>
    /// Gets or sets a value indicating whether this object keeps temperature mechanic.
    /// </summary>
    bool StirAndKeepTemperatureMechanic { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the ingredients can be burned.
    /// </summary>
    bool CanBurnIngredients { get; set; }

    /// <summary>
    /// Gets or sets the burn progress multiplier.
    /// </summary>
    float BurnProgressMultiplier { get; set; }

    /// <summary>
    /// Gets or sets the tutorial burn progress multiplier.
    /// </summary>
    float TutorialBurnProgressMultiplier { get; set; }

    /// <summary>
    /// Gets or sets the ingredients.
    /// </summary>
    ObservableList<IngredientParameters> IngredientsParameters { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is heating up.
    /// </summary>
    bool IsHeatingUp { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is clearing burn progress.
    /// </summary>
    bool IsClearingBurnProgress { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is cooling down before burning ingredients.
    /// </summary>
    bool IsCoolingDownBeforeBurningIngredients { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the temperature was changed for the first time.
    /// </summary>
    bool WasTemperatureChangedForTheFirstTime { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether to try to transform while cooling down.
    /// </summary>
    bool TryToTransformWhileCoolingDown { get; set; }

    /// <summary>
    /// Gets or sets the change interval.
    /// </summary>
    float ChangeInterval { get; set; }

    /// <summary>
    /// Gets or sets the change amount.
    /// </summary>
    float ChangeAmount { get; set; }

    /// <summary>
    /// Gets or sets the logger.
    /// </summary>
    ObbeRelLogger.Logger Logger { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is updating.
    /// </summary>
    bool IsUpdating { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is cooling down after transformation.
    /// </summary>
    bool IsCoolingDownAfterTransformation { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether to check before keeping temperature.
    /// </summary>
    bool CheckBeforeKeepingTemperature { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether to transform when in range.
    /// </summary>
    bool TransformOnlyWhenInRange { get; set; }
    
    /// <summary>
    /// Gets or sets a value indicating whether the progress is reset when temperature has changed mechanic.
    /// </summary>
    bool ChangeInHeatResetsProgress { get; set; }

    /// <summary>
    /// Gets or sets the show object info.
    /// </summary>
    ShowObjectInfo ShowObjectInfo { get; set; }

    /// <summary>
    /// Gets or sets the temperature coroutine.
    /// </summary>
    Coroutine TemperatureCoroutine { get; set; }

    /// <summary>
    /// Gets or sets the heating up coroutine.
    /// </summary>
    Coroutine HeatingUpCoroutine { get; set; }

    /// <summary>
    /// Gets or sets the heater.
    /// </summary>
    Heater Heater { get; set; }

    /// <summary>
    /// Gets or sets the burn progress curve.
    /// </summary>
    AnimationCurve BurnProgressCurve { get; set; }

    /// <summary>
    /// Gets or sets the heat accumulation rate.
    /// </summary>
    float HeatAccumulationRate { get; set; }

    /// <summary>
    /// Gets or sets the heat transfer rate.
    /// </summary>
    float HeatTransferRate { get; set; }

    /// <summary>
    /// Gets or sets the accumulated heat.
    /// </summary>
    float AccumulatedHeat { get; set; }

    /// <summary>
    /// Gets or sets the preheat threshold.
    /// </summary>
    float PreheatThreshold { get; set; }

    /// <summary>
    /// Gets or sets the max heat to accumulate.
    /// </summary>
    float MaxHeatToAccumulate { get; set; }

    /// <summary>
    /// Gets or sets the average temperature.
    /// </summary>
    ReferenceValue<float> AverageTemperature { get; set; }

    /// <summary>
    /// Gets or sets the transformation temperature range.
    /// </summary>
    ReferenceValue<float> TransformationTemperatureRange { get; set; }

    /// <summary>
    /// Occurs when heating starts.
    /// </summary>
    System.Action OnHeatingStarted { get; set; }

    /// <summary>
    /// Occurs when the first temperature change happens.
    /// </summary>
    System.Action OnFirstTemperatureChange { get; set; }

    /// <summary>
    /// Occurs when heating ends.
    /// </summary>
    System.Action<bool> OnHeatingEnded { get; set; }

    /// <summary>
    /// Occurs when the ingredients are burned.
    /// </summary>
    System.Action OnIngredientsBurned { get; set; }

    /// <summary>
    /// Occurs when the burn progress is cleared.
    /// </summary>
    System.Action OnBurnProgressCleared { get; set; }

    // Progress
    /// <summary>
    /// Gets or sets the progress.
    /// </summary>
    ClampedValue Progress { get; set; }

    // Drying
    /// <summary>
    /// Gets or sets the base average temperature when kept.
    /// </summary>
    float BaseAverageTemperature { get; set; }

    /// <summary>
    /// Gets or sets the keep temperature duration.
    /// </summary>
    float KeepTemperatureDuration { get; set; }

    /// <summary>
    /// Gets or sets the delay before keeping temperature.
    /// </summary>
    float DelayBeforeKeepTemperature { get; set; }

    /// <summary>
    /// Gets or sets the minimum temperature to transform and burn.
    /// </summary>
    float MinTemperatureToTransformAndBurn { get; set; }

    /// <summary>
    /// Gets or sets the cooldown duration before burning ingredients.
    /// </summary>
    float CooldownDurationBeforeBurningIngredients { get; set; }
    
    /// <summary>
    /// Gets or sets a value indicating whether to do the debug delay before keep temperature.
    /// </summary>
    bool DebugDelayBeforeKeepTemperature { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is keeping temperature.
    /// </summary>
    bool IsKeepingTemperature { get; set; }

    /// <summary>
    /// Gets or sets the keeping temperature start time.
    /// </summary>
    float KeepingTemperatureStartTime { get; set; }

    /// <summary>
    /// Gets or sets the keeping temperature margin.
    /// </summary>
    float KeepingTemperatureMargin { get; set; }

    /// <summary>
    /// Gets or sets the delay temperature margin.
    /// </summary>
    float DelayTemperatureMargin { get; set; }

    /// <summary>
    /// Gets or sets the minimum percentage to start burning.
    /// </summary>
    int MinPercentageToStartBurning { get; set; }

    /// <summary>
    /// Gets or sets the minimum pre burn progress threshold.
    /// </summary>
    float MinPreBurnProgressThreshold { get; set; }

    /// <summary>
    /// Gets or sets the pre burn progress.
    /// </summary>
    float PreBurnProgress { get; set; }

    /// <summary>
    /// Gets or sets the keeping temperature progress bar.
    /// </summary>
    WorldProgressBar KeepingTemperatureProgressBar { get; set; }

    /// <summary>
    /// Gets or sets the burning ingredients progress bar.
    /// </summary>
    WorldProgressBar BurningIngredientsProgressBar { get; set; }

    /// <summary>
    /// Gets or sets the debug progress bar.
    /// </summary>
    WorldProgressBar DebugProgressBar { get; set; }

    /// <summary>
    /// Gets or sets the keeping temperature progress.
    /// </summary>
    ClampedValue KeepingTemperatureProgress { get; set; }

    /// <summary>
    /// Gets or sets the delay before keeping temperature progress.
    /// </summary>
    ClampedValue DelayBeforeKeepingTemperatureProgress { get; set; }

    // Coroutines
    /// <summary>
    /// Gets or sets the keeping temperature coroutine.
    /// </summary>
    Coroutine KeepingTemperatureCoroutine { get; set; }

    /// <summary>
    /// Gets or sets the clear burning ingredients progress coroutine.
    /// </summary>
    Coroutine ClearBurningIngredientsProgressCoroutine { get; set; }

    /// <summary>
    /// Gets or sets the clear keeping temperature progress coroutine.
    /// </summary>
    Coroutine ClearKeepingTemperatureProgressCoroutine { get; set; }

    /// <summary>
    /// Gets or sets the cooldown before burning ingredients coroutine.
    /// </summary>
    Coroutine CooldownBeforeBurningIngredientsCoroutine { get; set; }

    // Events
    /// <summary>
    /// Occurs when the keeping temperature progress is about to start.
    /// </summary>
    System.Action<bool> OnKeepingTemperatureStarted { get; set; }

    /// <summary>
    /// Occurs when the keeping temperature ends successfully.
    /// </summary>
    System.Action<bool> OnKeepingTemperatureEnded { get; set; }

    /// <summary>
    /// Starts the heating up.
    /// </summary>
    void StartHeatingUp();

    /// <summary>
    /// Stops the heating up.
    /// </summary>
    /// <param name="regulateTemperature">if set to <c>true</c> [regulate temperature].</param>
    void StopHeatingUp(bool regulateTemperature = true);

    /// <summary>
    /// Pauses the heating up.
    /// </summary>
    void PauseHeatingUp();

    /// <summary>
    /// Resets this instance.
    /// </summary>
    void Reset();

    /// <summary>
    /// Gets the heater setting.
    /// </summary>
    /// <returns></returns>
    float GetHeaterSetting();

    /// <summary>
    /// Resets the keeping temperature.
    /// </summary>
    /// <param name="oldValue">The old value.</param>
    /// <param name="newValue">The new value.</param>
    void ResetKeepingTemperature(float oldValue, float newValue);

    /// <summary>
    /// Determines whether heating ingredients can be burned.
    /// </summary>
    /// <returns><c>true</c> if this heating ingredients can be burned; otherwise, <c>false</c>.</returns>
    bool CanIngredientsBeBurned();

    /// <summary>
    /// Starts the burn progress.
    /// </summary>
    void StartBurnProgress();

    /// <summary>
    /// Stops the burn progress.
    /// </summary>
    void StopBurnProgress();

    /// <summary>
    /// Starts the keeping temperature.
    /// </summary>
    /// <param name="isCheck">If the keeping temperature should happen.</param>
    void StartKeepingTemperature(bool isCheck);

    /// <summary>
    /// Stops the keeping temperature.
    /// </summary>
    /// <param name="startCooldown">if set to <c>true</c> [start cooldown].</param>
    void StopKeepingTemperature(bool startCooldown);

    /// <summary>
    /// Stops the cooldown after transformation.
    /// </summary>
    void StopCooldownAfterTransformation();

    /// <summary>
    /// Heat up function.
    /// </summary>
    /// <returns>IEnumerator</returns>
    IEnumerator HeatUp()
    {
        // This guard prevents a second concurrent run. IsUpdating is cleared only at the end of
        // the loop.
        if (IsUpdating) yield break;

        IsUpdating = true;

        OnHeatingStarted?.Invoke();
        
        if (StirAndKeepTemperatureMechanic && CanBurnIngredients)
        {
            Progress ??= new ClampedValue(0f, 100f);
            // Burn handlers are attached only for the lifetime of this loop and detached after it.
            // Any subscription added here must also be removed there.
            Progress.OnReachedMaxValue += OnIngredientsBurn;
            OnBurnProgressCleared += StopBurnProgress;
        }

        var isFirstUpdate = true;
        bool isHeatOn;

        // Heat is primed before the loop so the while condition can pass. If the heater is off at
        // this point, AccumulatedHeat stays at 0, the loop is skipped, and OnHeatingEnded(true)
        // still fires.
        var deltaTempSum = AccumulateHeat(out _);
        
        // Continue the loop while there's accumulated heat, implying a gradual cooling after heat source removal
        while (AccumulatedHeat > 0)
        {
            // Preheat until the threshold is reached on the first update
            while (deltaTempSum < PreheatThreshold && isFirstUpdate && GetHeaterSetting() > 0)
            {
                // This loop runs only on the first pass and only while the heater is set above
                // zero. With the heater at zero it falls straight through.
                deltaTempSum += AccumulateHeat(out _);
                yield return new WaitForSeconds(GetTemperatureChangeInterval());
            }

            // Pre heating up this ensures immediate heating effects without initial delays when activating the heat source
            if (isFirstUpdate)
            {
                // This replaces the preheat sum with one fresh tick of heat and also resets
                // AccumulatedHeat through the first-update flag.
                deltaTempSum = AccumulateHeat(out _, true);
                OnFirstTemperatureChange?.Invoke();
            }
            else
            {
                deltaTempSum += AccumulateHeat(out isHeatOn);

                // Reset sum when heating source is turned off
                if (!isHeatOn) deltaTempSum = 0;
            }

            // Apply temperature change when reaching a threshold
            if (deltaTempSum >= ChangeAmount)
            {
                deltaTempSum = 0;

                // Only if there are any ingredients
                if (IngredientsParameters is { Count: > 0 })
                    ChangeTemperatureOfIngredients();
            }

            // Handle dissipation of heat after reaching max accumulated heat even without adding new heat.
            else if (deltaTempSum == 0 && AccumulatedHeat > 0)
            {
                // Handle dissipation of heat after reaching max accumulated heat even without adding new heat.
                if (AccumulatedHeat > ChangeAmount)
                    ChangeTemperatureOfIngredients();
                else AccumulatedHeat = 0;
            }

            // Accumulated heat decays by a share set by HeatTransferRate on every tick, so heat
            // fades over several ticks instead of dropping to zero at once. The clamp bounds of 0
            // and AccumulatedHeat keep the subtraction from pushing the value below zero.
            AccumulatedHeat -= Utilities.GetValueFromPercentageClamped(AccumulatedHeat, HeatTransferRate, 0f, AccumulatedHeat);

            // Proportional decay only approaches zero and never reaches it, so tiny leftovers are
            // snapped to zero. Without this the cooling loop would keep running indefinitely.
            if (AccumulatedHeat < 0.005f) AccumulatedHeat = 0;

            isFirstUpdate = false;

            if (ShowObjectInfo)
                ShowObjectInfo.UpdateText();

            yield return new WaitForSeconds(GetTemperatureChangeInterval());
        }

        // This must mirror the condition used for subscribing, so handlers are removed only when
        // they were added.
        if (StirAndKeepTemperatureMechanic && CanBurnIngredients)
        {
            Progress.OnReachedMaxValue -= OnIngredientsBurn;
            OnBurnProgressCleared -= StopBurnProgress;
        }

        AccumulatedHeat = 0;

        IsUpdating = false;
        OnHeatingEnded?.Invoke(true);
    }

    /// <summary>
    /// Destroy this instance.
    /// </summary>
    public void Destroy()
    {
        // Progress may never have been created, while removing a delegate that was never added
        // from OnBurnProgressCleared has no effect.
        if (Progress != null)
            Progress.OnReachedMaxValue -= OnIngredientsBurn;
        OnBurnProgressCleared -= StopBurnProgress;
    }

    /// <summary>
    /// Initializes the keeping temperature progress bar.
    /// </summary>
    /// <param name="worldProgressBarPrefab">The world progress bar prefab.</param>
    /// <param name="target">The target.</param>
    /// <param name="progressBarYOffset">The progress bar y offset.</param>
    /// <param name="windowManager">The window manager.</param>
    public void InitializeKeepingTemperatureProgressBar(WorldProgressBar worldProgressBarPrefab,
        Transform target, float progressBarYOffset, WindowManager windowManager)
    {
        if (windowManager == null)
            return;
        if (worldProgressBarPrefab == null)
            return;
        if (target == null)
            return;

        KeepingTemperatureProgressBar = windowManager.CreateWindow(
            worldProgressBarPrefab
        ).GetComponent<WorldProgressBar>();

        KeepingTemperatureProgressBar.Target = target;
        KeepingTemperatureProgressBar.OffsetY = progressBarYOffset;
        
        // An existing progress value is reused, so the bar reflects progress already made.
        KeepingTemperatureProgressBar.SetProgressBar(
            KeepingTemperatureProgress ??= new ClampedValue(0, KeepTemperatureDuration)
        );
    }
    
    /// <summary>
    /// Initializes the burning ingredients progress bar.
    /// </summary>
    /// <param name="worldProgressBarPrefab">The world progress bar prefab.</param>
    /// <param name="target">The target.</param>
    /// <param name="progressBarYOffset">The progress bar y offset.</param>
    /// <param name="windowManager">The window manager.</param>
    public void InitializeBurningIngredientsProgressBar(WorldProgressBar worldProgressBarPrefab,
        Transform target, float progressBarYOffset, WindowManager windowManager)
    {
        if (windowManager == null)
            return;
        if (worldProgressBarPrefab == null)
            return;
        if (target == null)
            return;

        BurningIngredientsProgressBar = windowManager.CreateWindow(
            worldProgressBarPrefab
        ).GetComponent<WorldProgressBar>();

        BurningIngredientsProgressBar.Target = target;
        BurningIngredientsProgressBar.OffsetY = progressBarYOffset;
        
        BurningIngredientsProgressBar.SetProgressBar(
            Progress ??= new ClampedValue(0, 100)
        );
    }

    public void InitializeDebugBeforeKeepingTemperatureProgressBar(WorldProgressBar worldProgressBarPrefab,
        Transform target, float progressBarYOffset, WindowManager windowManager)
    {
        if (windowManager == null)
            return;
        if (worldProgressBarPrefab == null)
            return;
        if (target == null)
            return;

        DebugProgressBar = windowManager.CreateWindow(
            worldProgressBarPrefab
        ).GetComponent<WorldProgressBar>();

        DebugProgressBar.Target = target;
        DebugProgressBar.OffsetY = progressBarYOffset;
        
        DebugProgressBar.SetProgressBar(
            DelayBeforeKeepingTemperatureProgress ??
            (DelayBeforeKeepingTemperatureProgress = new ClampedValue(0, DelayBeforeKeepTemperature))
        );
    }

    /// <summary>
    /// Keeping temperature function.
    /// </summary>
    /// <param name="isCheck">If this should be a check for the keeping temperature mechanic.</param>
    /// <returns>IEnumerator</returns>
    public IEnumerator KeepingTemperature(bool isCheck)
    {
        // If the transformation options are not transformable yet
        // This works for the meals boards.
        // The meals board uses transformation options to determine if it can be transformed.
        // When the transformation options are not set yet, the board cannot be transformed.
        if (this is ITransformable { CanBeTransformed: false } transformable)
            yield break;

        // If trying to transform while cooling down is not allowed and the object is not heating up
        if (!TryToTransformWhileCoolingDown && !IsHeatingUp)
            yield break;

        // If the object is cooling down after transformation
        if (IsCoolingDownAfterTransformation)
            yield break;
        
        // These entry checks only gate the start. Leaving the range later is handled per frame by
        // TryToKeepTemperature.
        if (AverageTemperature.Value < MinTemperatureToTransformAndBurn)
            yield break;

        if (TransformOnlyWhenInRange)
        {
            if (TransformationTemperatureRange is null)
            {
                Logger?.Log(LogType.Error, nameof(IHeatable), this,
                    "Transformation should happen only when in range, but TransformationTemperatureRange is null.");
                yield break;
            }
            
            if (AverageTemperature.Value < TransformationTemperatureRange.Min)
                yield break;
            if (AverageTemperature.Value > TransformationTemperatureRange.Max)
                yield break;
        }

        // A keep-temperature coroutine is already tracked, so a second one is not started.
        if (KeepingTemperatureCoroutine != null)
            yield break;

        // This loop never exits by itself and only ends when the coroutine is stopped from
        // outside. Its per-frame checks live in TryToKeepTemperature.
        while (true)
        {
            TryToKeepTemperature(AverageTemperature.Value, isCheck);
            
            yield return null;
        }
    }

    /// <summary>
    /// Cooldown before burning ingredients function.
    /// </summary>
    /// <param name="cooldown">The cooldown amount.</param>
    /// <returns>IEnumerator</returns>
    public IEnumerator CooldownBeforeBurningIngredients(float cooldown)
    {
        // This guard prevents stacking cooldowns. The flag and the coroutine reference are cleared
        // together in ResetCooldownBeforeBurningIngredients.
        if (CooldownBeforeBurningIngredientsCoroutine != null)
            yield break; // If the coroutine is already running, do not start a new one

        if (IsCoolingDownBeforeBurningIngredients)
            yield break;

        IsCoolingDownBeforeBurningIngredients = true;

        // For the whole wait, IsCoolingDownBeforeBurningIngredients stays true.
        yield return new WaitForSeconds(cooldown);

        ResetCooldownBeforeBurningIngredients();
    }

    /// <summary>
    /// Resets the cooldown before burning ingredients.
    /// </summary>
    public void ResetCooldownBeforeBurningIngredients()
    {
        IsCoolingDownBeforeBurningIngredients = false;
        CooldownBeforeBurningIngredientsCoroutine = null;
    }

    /// <summary>
    /// Trys to keep temperature.
    /// </summary>
    /// <param name="newAverageTemperature">The new average temperature.</param>
    /// <param name="isCheck">If this should be a check for the keeping temperature mechanic.</param>
    public void TryToKeepTemperature(float newAverageTemperature, bool isCheck)
    {
        // The cast throws if the implementing type is not ITransformable, so this method requires
        // that interface.
        if (!((ITransformable)this).CanBeTransformed)
            return;

        // If trying to transform while cooling down is not allowed and the object is not heating up
        if (!TryToTransformWhileCoolingDown && !IsHeatingUp)
            return;

        // If the object is cooling down after transformation
        if (IsCoolingDownAfterTransformation)
            return;

        if (TransformOnlyWhenInRange && TransformationTemperatureRange is null)
            return;
        
        // If the temperature falls below the minimum or outside the range, any running hold is
        // cancelled. Both the progress value and the delay value are reset, and the outcome is
        // reported as a failure.
        if (AverageTemperature.Value < MinTemperatureToTransformAndBurn ||
            (TransformOnlyWhenInRange && TransformationTemperatureRange is null) ||
            (TransformOnlyWhenInRange && TransformationTemperatureRange is not null &&
             (AverageTemperature.Value < TransformationTemperatureRange.Min ||
              AverageTemperature.Value > TransformationTemperatureRange.Max)))
        {
            if (IsKeepingTemperature)
            {
                IsKeepingTemperature = false;
                KeepingTemperatureStartTime = 0f;
                KeepingTemperatureProgress.Value = 0f;
                DelayBeforeKeepingTemperatureProgress.Value = 0f;
                OnKeepingTemperatureEnded?.Invoke(false);
            }

            return;
        }

        if (IngredientsParameters is not { Count: > 0 })
        {
            Logger?.Log(LogType.Error, nameof(IHeatable), this, "Ingredients parameters are null or empty.");
            OnKeepingTemperatureEnded?.Invoke(false);
            return;
        }

        DebugProgressBar?.SetVisibility(DebugDelayBeforeKeepTemperature && isCheck);
        
        // A check run measures the delay phase with its own duration and margin. A normal run
        // measures the actual hold.
        float progressDuration = isCheck ? DelayBeforeKeepTemperature : KeepTemperatureDuration;
        // In range mode the allowed drift is the full width of the range, measured from the
        // temperature captured at the start of the hold.
        float temperatureMargin = isCheck
            ? DelayTemperatureMargin
            : TransformOnlyWhenInRange
                ? TransformationTemperatureRange != null
                    ? Mathf.Abs(TransformationTemperatureRange.Max - TransformationTemperatureRange.Min)
                    : 100
                : KeepingTemperatureMargin;

        // The first call only records the base temperature and start time. Progress starts being
        // measured on the next call.
        if (!IsKeepingTemperature)
        {
            Logger?.Log(LogType.Error, nameof(IHeatable), this, "Keeping temperature not started. Initiating...");
            if (isCheck)
            {
                DelayBeforeKeepingTemperatureProgress ??= new ClampedValue(0, DelayBeforeKeepTemperature);
                IsKeepingTemperature = true;
                KeepingTemperatureStartTime = Time.time;
                BaseAverageTemperature = newAverageTemperature;
            }
            else
            {
                KeepingTemperatureProgress ??= new ClampedValue(0, KeepTemperatureDuration);

                IsKeepingTemperature = true;
                KeepingTemperatureStartTime = Time.time;
                BaseAverageTemperature = newAverageTemperature;
            }
        }
        else
        {
            // Drift is measured against the temperature captured at the start of the hold, not
            // against the previous frame, and a drift equal to the margin counts as failure.
            if (Mathf.Abs(newAverageTemperature - BaseAverageTemperature) < temperatureMargin)
            {
                if (Time.time - KeepingTemperatureStartTime < progressDuration)
                {
                    if (isCheck)
                    {
                        DelayBeforeKeepingTemperatureProgress.Value = Time.time -
                                                                      KeepingTemperatureStartTime;
                    }
                    else
                    {
                        KeepingTemperatureProgress.Value = Time.time - KeepingTemperatureStartTime;
                    }
                }
                else if (Time.time - KeepingTemperatureStartTime >= progressDuration)
                {
                    IsKeepingTemperature = false;
                    KeepingTemperatureStartTime = 0f;
                    KeepingTemperatureProgress.Value = 0f;
                    DelayBeforeKeepingTemperatureProgress.Value = 0f;

                    Logger?.Log(LogType.Log, nameof(IHeatable), this,
                        "Keeping temperature ended with success!");

                    // A successful check phase reports through OnKeepingTemperatureStarted(false)
                    // so the real hold can follow. Only the real hold reports
                    // OnKeepingTemperatureEnded(true).
                    if (isCheck)
                        OnKeepingTemperatureStarted?.Invoke(false);
                    else
                        OnKeepingTemperatureEnded?.Invoke(true);
                }
            }
            else
            {
                IsKeepingTemperature = false;
                KeepingTemperatureStartTime = 0f;
                DelayBeforeKeepingTemperatureProgress.Value = 0f;
                // In range mode hold progress survives drifting out of the margin, and only the
                // timing restarts.
                if (!TransformOnlyWhenInRange)
                    KeepingTemperatureProgress.Value = 0f;
                Logger?.Log(LogType.Error, nameof(IHeatable), this, "Keeping temperature ended with failure.");
                // A failed check phase is silent. Only a failed real hold raises the failure
                // event.
                if (!isCheck)
                    OnKeepingTemperatureEnded?.Invoke(false);
            }
        }
    }

    /// <summary>
    /// Changes the temperature of ingredients.
    /// </summary>
    private void ChangeTemperatureOfIngredients()
    {
        if (IngredientsParameters is not { Count: > 0 })
            return;

        foreach (var ingredientParameters in IngredientsParameters)
        {
            // Every ingredient rises by the same ChangeAmount, so differences between ingredients
            // are kept.
            var temperature = ingredientParameters.Temperature.Value + ChangeAmount;
            ingredientParameters.SetTemperature(temperature);
        }

        // Average temperature of all of the ingredients
        if (AverageTemperature == null)
            AverageTemperature = new ReferenceValue<float>(IngredientUtilities.GetAverageTemperature(IngredientsParameters));
        else
            AverageTemperature.Value = IngredientUtilities.GetAverageTemperature(IngredientsParameters);

        if (StirAndKeepTemperatureMechanic && CanBurnIngredients)
        {
            if (CanIngredientsBeBurned() && 
                Progress is not null && AverageTemperature is not null &&
                AverageTemperature.Value >= MinTemperatureToTransformAndBurn)
            {
                // This is the base burn step before the heater curve is applied. For example,
                // ChangeAmount 1 × BurnProgressMultiplier 2 × TutorialBurnProgressMultiplier 0.5
                // gives 1.
                float progressChange = ChangeAmount * BurnProgressMultiplier * TutorialBurnProgressMultiplier;
                
                if (Heater != null && Heater.IsWorking && Heater.MainController != null)
                {
                    // The step is scaled by the heater's current setting through
                    // BurnProgressCurve, so higher settings can burn faster.
                    progressChange *= BurnProgressCurve.Evaluate(Heater.MainController.Value.Value);
                }
            
                if (CheckIfShouldIncreaseBurnProgress(progressChange))
                    Progress.Value += progressChange;

                // The burn bar is revealed the first time progress rises above its minimum and is
                // never hidden here.
                if (BurningIngredientsProgressBar != null && 
                    !BurningIngredientsProgressBar.IsVisible &&
                    Progress.Value > Progress.MinValue)
                {
                    BurningIngredientsProgressBar.SetVisibility(true);
                }
            }
        }
    }

    /// <summary>
    /// Checks if the burn progress should increase.
    /// </summary>
    /// <param name="progressChange">The progress change.</param>
    /// <returns>If the burn progress should increase.</returns>
    private bool CheckIfShouldIncreaseBurnProgress(float progressChange)
    {
        if (Progress is null)
            return false;
        if (AverageTemperature is null)
            return false;
        if (AverageTemperature.Value < MinTemperatureToTransformAndBurn)
            return false;
        // Once Progress is at its maximum no further increase is made. OnReachedMaxValue handles
        // the burn.
        if (Progress.Value >= Progress.MaxValue)
            return false;
        
        if (MinPercentageToStartBurning <= 0)
            return true;
        
        // The pre-burn threshold is computed lazily and cached. For example, MaxValue 100 with
        // MinPercentageToStartBurning 20 gives 20.
        if (MinPreBurnProgressThreshold <= 0)
            MinPreBurnProgressThreshold = Progress.MaxValue * (MinPercentageToStartBurning / 100f);
        
        // If the threshold is still zero or negative, for example because MaxValue is 0, burning
        // starts immediately.
        if (MinPreBurnProgressThreshold <= 0)
            return true;

        if (PreBurnProgress >= MinPreBurnProgressThreshold)
            return true;
        
        // Until the threshold is crossed, burn steps feed PreBurnProgress instead of Progress. The
        // step that crosses the threshold is also applied to Progress.
        PreBurnProgress += progressChange;
        
        return PreBurnProgress >= MinPreBurnProgressThreshold;
    }

    /// <summary>
    /// Accumulates the heat.
    /// </summary>
    /// <param name="isHeatOn">If the heat source is on.</param>
    /// <param name="firstUpdate">If this is the first update.</param>
    /// <returns>The delta temperature.</returns>
    private float AccumulateHeat(out bool isHeatOn, bool firstUpdate = false)
    {
        isHeatOn = Heater != null && Heater.IsWorking.Value;
        // Heat per tick is scaled by the fixed time step, not by the actual wait between ticks.
        // The amount added per tick therefore does not depend on how long the interval currently
        // is.
        var deltaTemp = isHeatOn ? GetHeaterSetting() * HeatAccumulationRate * Time.fixedDeltaTime : 0;

        // On the first update any accumulated heat is discarded, so heating starts from this
        // single tick's contribution.
        if (firstUpdate) AccumulatedHeat = 0;

        AccumulatedHeat += deltaTemp;
        AccumulatedHeat = Mathf.Clamp(AccumulatedHeat, 0, MaxHeatToAccumulate);

        return deltaTemp;
    }

    /// <summary>
    /// Checks if should start heating up after transformation.
    /// </summary>
    /// <returns>The true status.</returns>
    public bool CheckIfShouldStartHeatingUpAfterTransformation()
    {
        if (IngredientsParameters is not { Count: > 0 })
            return false;
        if (Heater == null || !Heater.IsWorking)
            return false;
        if (HeatingUpCoroutine != null)
            return false;

        // Any other running temperature coroutine also blocks the restart.
        if (HeatingUpCoroutine == null && TemperatureCoroutine != null)
            return false;

        StartHeatingUp();

        return true;
    }

    /// <summary>
    /// Checks if should stop heating up.
    /// </summary>
    public void CheckIfShouldStopHeatingUp()
    {
        if (IngredientsParameters is { Count: > 0 })
            return;

        if (IsHeatingUp)
            IsHeatingUp = false;

        // With no ingredients left, the container is reset fully.
        Reset();
    }

    /// <summary>
    /// Checks the if the object is heating up.
    /// </summary>
    /// <returns>The true status.</returns>
    public bool CheckIfIsHeatingUp()
    {
        if (IngredientsParameters is not { Count: > 0 })
            return false;
        
        // Heating counts only when the active temperature coroutine is the heating coroutine
        // itself.
        if (IsHeatingUp && HeatingUpCoroutine != null && TemperatureCoroutine == HeatingUpCoroutine)
            return true;
        
        return false;
    }

    public bool CheckIfShouldStartHeatingUp()
    {
        if (IngredientsParameters is not { Count: > 0 })
            return false;
        if (!IsHeatingUp)
            return false;
        if (HeatingUpCoroutine == null)
            return false;
        // Heating is restarted only when a heating coroutine exists but is not the active
        // temperature coroutine.
        if (TemperatureCoroutine == HeatingUpCoroutine)
            return false;
            
        StartHeatingUp();

        return true;
    }
    
    public float GetTemperatureChangeInterval()
    {
        var percent = Utilities.GetPercentageOf(AccumulatedHeat, MaxHeatToAccumulate);
        // The tick interval shrinks as heat builds up, so a hotter container changes temperature
        // more often. For example, with ChangeInterval 1 and heat at half of MaxHeatToAccumulate
        // the wait is about 0.5 seconds; at full heat it is about zero.
        return ChangeInterval - Utilities.GetValueFromPercentageClamped(ChangeInterval, percent, 0f, ChangeInterval);
    }
    
    /// <summary>
    /// Checks if should stop keeping temperature.
    /// </summary>
    public void CheckIfShouldStopKeepingTemperature(float temperature = -1)
    {
        if (!IsKeepingTemperature)
            return;

        // A negative argument means the current average temperature is used instead. Because of
        // this, a real negative temperature cannot be passed in.
        if (temperature < 0)
            temperature = AverageTemperature?.Value ?? 0;

        if (TransformOnlyWhenInRange)
        {
            if (TransformationTemperatureRange is null)
            {
                Logger?.Log(LogType.Error, nameof(IHeatable), this,
                    "Transformation should happen only when in range, but TransformationTemperatureRange is null.");
                return;
            }

            // While the temperature is inside the range the hold continues. Outside it, or when
            // range mode is off, the hold is stopped.
            if (temperature >= TransformationTemperatureRange.Min && temperature <= TransformationTemperatureRange.Max)
                return;
        }

        StopKeepingTemperature(false);
    }
    
    /// <summary>
    /// Checks if should start keeping temperature.
    /// </summary>
    public void CheckIfShouldStartKeepingTemperature(float temperature = -1)
    {
        if (IsKeepingTemperature)
            return;
        
        if (IsCoolingDownAfterTransformation)
            return;

        if (temperature < 0)
            temperature = AverageTemperature?.Value ?? 0;
        
        // A temperature exactly equal to the minimum does not start a hold here, while the other
        // checks accept it.
        if (temperature <= MinTemperatureToTransformAndBurn)
            return;

        if (TransformOnlyWhenInRange)
        {
            if (TransformationTemperatureRange is null)
            {
                Logger?.Log(LogType.Error, nameof(IHeatable), this,
                    "Transformation should happen only when in range, but TransformationTemperatureRange is null.");
                return;
            }

            if (temperature < TransformationTemperatureRange.Min)
                return;
            if (temperature > TransformationTemperatureRange.Max)
                return;
        }

        // A coroutine that exists without an active hold is treated as still busy.
        if (Heater == null || (!IsKeepingTemperature && KeepingTemperatureCoroutine != null))
            return;

        // If trying to transform while cooling down is not allowed and the heater is not working
        if (!TryToTransformWhileCoolingDown && !Heater.IsWorking)
            return;

        // CheckBeforeKeepingTemperature decides whether the delay check runs before the real hold.
        StartKeepingTemperature(CheckBeforeKeepingTemperature);
    }

    /// <summary>
    /// Sets the heater.
    /// </summary>
    /// <param name="heater">The machine.</param>
    public void SetHeater(Heater heater)
    {
        if (heater == null)
        {
            Logger?.Log(LogType.Error, nameof(IHeatable), this, "Heater is null.");
            return;
        }

        Heater = heater;

        Logger?.Log(LogType.Log, nameof(IHeatable), this, "Heater set.");

        if (!StirAndKeepTemperatureMechanic) return;
        if (Heater.MainController == null)
            return;
        if (Heater.MainController.Value is null)
            return;

        // Changing the heater setting resets hold progress only when this option is on.
        // ClearHeater removes the handler regardless, and removing a handler that was never added
        // has no effect.
        if (ChangeInHeatResetsProgress)
            Heater.MainController.Value.OnValueChanged += ResetKeepingTemperature;

        // The average must exist before handlers are attached to it.
        AverageTemperature ??= new ReferenceValue<float>(IngredientUtilities.GetAverageTemperature(IngredientsParameters));

        AverageTemperature.OnValueChanged += CheckIfShouldStartKeepingTemperature;
        if (TransformOnlyWhenInRange)
            AverageTemperature.OnValueChanged += CheckIfShouldStopKeepingTemperature;
        // The current state is evaluated at once, since no value change may follow.
        CheckIfShouldStartKeepingTemperature();
    }

    /// <summary>
    /// Clears the heater.
    /// </summary>
    public void ClearHeater()
    {
        if (Heater != null && Heater.MainController != null && Heater.MainController.Value != null)
            Heater.MainController.Value.OnValueChanged -= ResetKeepingTemperature;
        // These unsubscribes run only when AverageTemperature was created, as SetHeater does when the
        // keep-temperature mechanic is on.
        if (AverageTemperature != null)
        {
            AverageTemperature.OnValueChanged -= CheckIfShouldStartKeepingTemperature;
            AverageTemperature.OnValueChanged -= CheckIfShouldStopKeepingTemperature;
        }
        StopKeepingTemperature(false);
        StopCooldownAfterTransformation();
        Heater = null;

        Logger?.Log(LogType.Log, nameof(IHeatable), this, "Heater cleared.");
    }

    /// <summary>
    /// Called when ingredients are burned.
    /// </summary>
    public void OnIngredientsBurn()
    {
        if (!CanBurnIngredients) return;
        // Both flags must allow burning, since the max-value event alone does not check them.
        if (!CanIngredientsBeBurned()) return;

        Logger?.Log(LogType.Log, nameof(IHeatable), this, "Ingredients burned!");

        OnIngredientsBurned?.Invoke();
    }

    /// <summary>
    /// Clear keeping temperature progress function.
    /// </summary>
    /// <returns>IEnumerator</returns>
    public IEnumerator ClearKeepingTemperatureProgress()
    {
        // Draining happens only while no hold is active and some progress remains.
        if (IsKeepingTemperature) yield break;
        if (KeepingTemperatureProgress is null) yield break;
        if (KeepingTemperatureProgress.Value <= KeepingTemperatureProgress.MinValue)
            yield break;

        Logger?.Log(LogType.Log, nameof(IHeatable), this,
            "Starting to clear keeping temperature progress...");

        IsKeepingTemperature = false;

        while (KeepingTemperatureProgress.Value > KeepingTemperatureProgress.MinValue)
        {
            // Hold progress is measured in seconds, so it drains at one unit per second, matching
            // how it was filled.
            KeepingTemperatureProgress.Value -= Time.deltaTime;
            yield return null;
        }

        KeepingTemperatureProgress.Value = KeepingTemperatureProgress.MinValue;

        Logger?.Log(LogType.Log, nameof(IHeatable), this,
            "Keeping temperature progress cleared!");
    }

    /// <summary>
    /// Clear burn progress coroutine function.
    /// </summary>
    /// <returns>IEnumerator</returns>
    public IEnumerator ClearBurnProgress()
    {
        if (Progress is null)
            yield break;

        Logger?.Log(LogType.Log, nameof(IHeatable), this, "Starting to clear burn progress...");

        IsClearingBurnProgress = true;
        BurningIngredientsProgressBar?.SetVisibility(true);

        while (Progress.Value > Progress.MinValue)
        {
            // Burn progress drains at BurnProgressMultiplier units per second.
            Progress.Value -= BurnProgressMultiplier * Time.deltaTime;

            yield return null;
        }

        Progress.Value = Progress.MinValue;

        Logger?.Log(LogType.Log, nameof(IHeatable), this, "Burn progress cleared!");
        
        // Clear pre burn progress if any
        while (PreBurnProgress > 0)
        {
            PreBurnProgress -= BurnProgressMultiplier * Time.deltaTime;

            yield return null;
        }

        PreBurnProgress = 0;
        
        Logger?.Log(LogType.Log, nameof(IHeatable), this, "Pre burn progress cleared!");

        // While HeatUp is running, this event calls StopBurnProgress through the subscription
        // added there.
        OnBurnProgressCleared?.Invoke();
    }
}
