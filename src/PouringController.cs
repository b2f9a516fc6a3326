/*
 * Moves product from an IPourable into an IFillable while a lever is held past a dead zone. With
 * continuous pouring on, OnEnable hooks CheckControllerValue to the lever value's change event.
 * Each change re-checks whether pouring is allowed and, if so, starts PouringCoroutine, which
 * calls Pour at an interval derived from the lever position. StartUse and StopUse bracket a use
 * session through _isInUse. Every run that ends starts a cooldown that holds the next run in its
 * wait loop. The target arrives through SetFillable, and SetupFillable flags it while a run is
 * active.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PouringController : LeverController
{
    /// <summary>
    /// Receives one stat entry per ingredient on each Pour tick, when _pouringStat is assigned.
    /// </summary>
    [ServiceLocatorComponent]
    private StatsManager _statsManager;

    [Space(10)]
    [SerializeField] private bool _continuousPouring = true;
    /// <summary>
    /// When true, StopUse halts pouring and CheckIfCanPour refuses to pour while the lever is not
    /// in use; when false, a run can outlive the player's release.
    /// </summary>
    [SerializeField] private bool _shouldStopOnStopUse = true;
    /// <summary>
    /// Selects FlowRateWithCurve (true) or FlowRateBasic (false) in CalculateFlowRate.
    /// </summary>
    [SerializeField] private bool _dependsOnFillPercentage = true;
    /// <summary>
    /// When true, StartUse takes the lever axis from the player's VerticalPouring setting instead
    /// of the configured one.
    /// </summary>
    [SerializeField] private bool _canBeInvertFromSettings = true;

    [SerializeField] private GameObject _objectWithPouringCapabilities;
    [SerializeField] private PourableDropItemTarget _pourableSpot;

    /// <summary>
    /// Base number of seconds between pours, scaled down by the curve or by (1 - value).
    /// </summary>
    [SerializeField, Range(0, 1)] private float _defaultInterval = 1f;
    /// <summary>
    /// Lever percentage at or below which pouring is refused and any running pour is stopped.
    /// </summary>
    [SerializeField, Range(0, 100)] private int _deadZone = 30;
    /// <summary>
    /// Seconds after a run ends before PouringCoroutine may get past its wait loop.
    /// </summary>
    [SerializeField, Range(0.01f, 10f)] private float _cooldown = 1.5f;
    [SerializeField] private ActionStat _pouringStat;
    /// <summary>
    /// Multiplier applied to _defaultInterval for a given lever value; the default falls from 1 at
    /// 0 to 0 at 1, so a higher value gives a shorter interval.
    /// </summary>
    [SerializeField] private AnimationCurve _flowModifierCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0));
    [SerializeField] protected ShowPouringInfo _showPouringInfo;
    [SerializeField] protected ShowObjectInfo _showObjectInfo;
    [SerializeField] private bool _constantStartRotation;
    [SerializeField] private ParticleController _particleController;
    [SerializeField] private AudioPouringController _audioPouringController;
    [SerializeField] private AudioSource _audioSourcePouringController;

    protected IPourable _pourable;
    protected IFillable _fillable;

    /// <summary>
    /// Counts successful Pour transfers shown by GetControllerInfo; StartUse resets it only when no
    /// run is active.
    /// </summary>
    protected int _pouredAmount = 0;
    protected bool _canPour;
    /// <summary>
    /// Looked up in StartUse from _objectWithPouringCapabilities and used to name the source
    /// container in the info text.
    /// </summary>
    protected ItemDataContainer _pourableDataContainer;

    /// <summary>
    /// True only between a run passing its start checks and that run ending; it blocks a second run
    /// from starting.
    /// </summary>
    private bool _isPouring;
    private bool _canUpdateText;
    private PlayerInputReader _playerInputReader;
    /// <summary>
    /// Set by StartCooldown and cleared by EndCooldown through a delayed Invoke.
    /// </summary>
    private bool _onCooldown;
    /// <summary>
    /// Handle of the active run; null means none, and CheckControllerValue starts a new run only
    /// when it is null.
    /// </summary>
    private Coroutine _pouringCoroutine;

    /// <summary>
    /// Lever position as a percentage of its maximum, used for the dead-zone test.
    /// </summary>
    private float PercentageOfMaxValue
    {
        get
        {
            return Utilities.GetPercentageOf(Value.Value, Value.MaxValue);
        }
    }
    private int CurrentFillPercentage
    {
        get
        {
            // Reports 0 when no pourable has been resolved, instead of reading Amount.
            if (_pourable == null) return 0;
            return Utilities.GetPercentageOf(_pourable.Amount.Value, _pourable.Amount.Max);
        }
    }

    /// <summary>
    /// Looks for the pourable on this object's own service locator first and falls back to a
    /// component on _objectWithPouringCapabilities; if neither yields one, it only logs a warning.
    /// </summary>
    protected virtual void Start()
    {
        if (MyServiceLocator.TryGetServiceLocatorComponent(out _pourable, true, true)) return;

        if (_objectWithPouringCapabilities == null)
        {
            Debug.LogWarning($"Object with pouring capabilities is not set in {gameObject.name}");
            Logger?.Log(LogType.Warning, "Pouring Controller", this, $"Object with pouring capabilities is not set in {gameObject.name}");
            return;
        }
        if (_objectWithPouringCapabilities.TryGetComponent(out _pourable)) return;

        Debug.LogWarning($"Could not find IPourable in {_objectWithPouringCapabilities.name}");
        Logger?.Log(LogType.Warning, "Pouring Controller", this, $"Could not find IPourable in {_objectWithPouringCapabilities.name}");
    }
    protected override void OnEnable()
    {
        base.OnEnable();
        if (!_continuousPouring) return;
        // The handler is combined in here and removed in OnDisable through a fresh delegate to the
        // same method, which Delegate.Remove matches by target and method.
        Value.OnValueChanged = (Action<float, float>)Delegate.Combine(Value.OnValueChanged, new Action<float, float>(CheckControllerValue));
    }
    protected override void OnDisable()
    {
        base.OnDisable();
        if (!_continuousPouring) return;
        Value.OnValueChanged = (Action<float, float>)Delegate.Remove(Value.OnValueChanged, new Action<float, float>(CheckControllerValue));
    }
    public override void StartUse()
    {
        base.StartUse();

        _isInUse = true;

        // The input reader is looked up on the local player on first use and cached for later
        // sessions.
        if (_playerInputReader == null) _playerManager.LocalPlayer.TryGetServiceLocatorComponent(out _playerInputReader, false, true);

        // Overrides the axis from the player's setting; the arrows are disabled first and then
        // re-shown for the chosen axis.
        if (_playerInputReader != null && _canBeInvertFromSettings)
        {
            _crosshairManager.DisableArrows();
            if (_playerInputReader.VerticalPouring)
            {
                _vertical = true;
                _horizontal = false;
            }
            else
            {
                _vertical = false;
                _horizontal = true;
            }
            SetCrosshairArrows();
        }

        if (_objectWithPouringCapabilities != null) _objectWithPouringCapabilities.TryGetComponent(out _pourableDataContainer);

        // Unless a constant start rotation is configured, the controller's current rotation
        // becomes the reference for this session.
        if (!_constantStartRotation && _controllerTransform != null)
            _startRotation = _controllerTransform.localRotation.eulerAngles;

        _canUpdateText = true;

        // Keeps the running count when a run is still active, for example one that continued after
        // StopUse with stop-on-release off.
        if (!_isPouring && _pouringCoroutine == null)
            _pouredAmount = 0;

        ResetPouringState();

        _pourable?.AdditionalOperationsOnStartPouring();
        _fillable?.AdditionalOperationsOnStartFilling();
    }

    /// <summary>
    /// Shows no arrows when the axis is inverted by player angle; otherwise it shows one arrow for
    /// the active axis.
    /// </summary>
    protected override void SetCrosshairArrows()
    {
        if (_invertAxisBasedOnPlayerAngle) return;

        if (_horizontal)
        {
            _crosshairManager.ActiveCrosshairArrow(CrosshairArrowType.Horizontal);
        }
        else if (_vertical)
        {
            _crosshairManager.ActiveCrosshairArrow(CrosshairArrowType.Vertical);
        }
    }

    public override void StopUse()
    {
        base.StopUse();

        _isInUse = false;

        _showPouringInfo.HideInfo();

        // The player's selector re-detects items once the lever is released.
        if (_playerManager.LocalPlayer.TryGetServiceLocatorComponent<InteractableSelector>(out var interactableSelector, false, true))
            interactableSelector.DetectItems(true);

        // Full stop: it clears every pouring flag, silences effects, ends the run with a cooldown
        // and notifies both containers. Without it, state is reset only when the lever value is
        // exactly 0, so pouring can keep going at a non-zero position.
        if (_shouldStopOnStopUse)
        {
            _canUpdateText = false;
            _canPour = false;
            _isPouring = false;
            SetupFillable(_isPouring);

            StopParticle();
            StopAudio();
            ResetPouringCoroutine();

            _pourable?.AdditionalOperationsOnStopPouring();
            _fillable?.AdditionalOperationsOnStopFilling();

            ResetPouringState();
        }
        else if (Value.Value == 0) ResetPouringState();

    }
    public void SetFillable(IFillable fillable)
    {
        // A null argument is ignored and leaves the previous target in place; ClearFillable is the
        // way to unset it.
        if (fillable == null)
            return;

        _fillable = fillable;

        Logger?.Log(LogType.Log, "Pouring Controller", this, $"{transform.name} set {fillable} as _fillable");
    }

    /// <summary>
    /// Builds up to three kinds of entries: the poured count against the fillable's maximum, the
    /// amount left in the pourable with its name, and, for single-ingredient pourables, that
    /// ingredient's data from the fillable.
    /// </summary>
    public override List<AdditionalInfoFieldContent> GetControllerInfo()
    {
        List<AdditionalInfoFieldContent> pouringFillValue = new();

        // For example, 3 poured into a fillable with Max 10 gives FormatWeight(3) and "/" +
        // FormatWeight(10); a Max of int.MaxValue shows "/???", and no fillable shows no suffix.
        AdditionalInfoFieldContent localizedText = new(
            TextFormater.FormatWeight(_pouredAmount, true),
            _fillable != null ? (_fillable.Amount.Max < int.MaxValue ? "/" + TextFormater.FormatWeight(_fillable.Amount.Max, true) : "/???") : string.Empty);

        pouringFillValue.Add(localizedText);

        if (_pourable == null)
        {
            return pouringFillValue;
        }
        AdditionalInfoFieldContent pouringContainerValue = new(
            TextFormater.FormatWeight(_pourable.Amount.Value, true),
            _pourableDataContainer != null ? $" {TranslationKeys.LeftIn}: {_pourableDataContainer.ItemData.Name}" : string.Empty);

        pouringFillValue.Add(pouringContainerValue);

        // Only a pourable holding exactly one ingredient gets detail entries; when the fillable
        // has none of that type, a blank entry is added instead.
        if (_pourable.IngredientsParameters.Count == 1)
        {
            var ingredient = _fillable?.IngredientsParameters.FirstOrDefault(x => x.Type == _pourable.IngredientsParameters[0].Type);
            if (ingredient != null) pouringFillValue.AddRange(ingredient.ToContent());
            else
            {
                AdditionalInfoFieldContent additionalInfoContent = new(string.Empty, string.Empty);
                pouringFillValue.Add(additionalInfoContent);
            }
        }

        return pouringFillValue;
    }

    /// <summary>
    /// The first parameter is ignored; any value change re-runs the checks and may start a run.
    /// </summary>
    private void CheckControllerValue(float a, float value)
    {
        CheckIfCanPour();

        // A run starts only when pouring is allowed, none is active, the mode is continuous and no
        // coroutine handle is held.
        if (!_canPour || _isPouring) return;

        if (!_continuousPouring) return;

        if (_pouringCoroutine != null) return;
        _pouringCoroutine = StartCoroutine(PouringCoroutine());
    }
    /// <summary>
    /// Recomputes _canPour from the use state and then from checks in this order: type, space for
    /// one unit, transfer permissions, dead zone. Each failing check stops particles and audio and,
    /// in continuous mode, ends the run with a cooldown.
    /// </summary>
    private void CheckIfCanPour()
    {
        if (!_isInUse && _shouldStopOnStopUse)
            _canPour = false;
        else
            _canPour = true;

        // The type test also fails for null, so a missing fillable or pourable blocks pouring.
        if (!(_fillable is UnityEngine.Object) || !(_pourable is UnityEngine.Object))
        {
            _canPour = false;
            return;
        }

        if (_fillable != null && !_fillable.IsThereEnoughSpace(out int availableAmount, 1))
        {
            _canPour = false;

            StopParticle();
            StopAudio();

            if (_continuousPouring) ResetPouringCoroutine();

            return;
        }

        // Either side can forbid the transfer: the fillable by refusing other containers, or the
        // pourable by refusing to pour into them.
        if (_fillable?.CanBeFilledByOtherContainer == false || _pourable.CanPourIntoAnotherContainer == false)
        {
            _canPour = false;

            StopParticle();
            StopAudio();

            if (_continuousPouring) ResetPouringCoroutine();

            return;
        }

        // With the default _deadZone of 30, a lever at 30 percent of its maximum or less is
        // refused.
        if (PercentageOfMaxValue <= _deadZone)
        {
            _canPour = false;

            StopParticle();
            StopAudio();

            if (_continuousPouring) ResetPouringCoroutine();

            return;
        }

        // Reached only after every check passed; a false value here comes from the first step (not
        // in use while stop-on-release is on), so the run is ended as well.
        if (_canPour) return;

        StopParticle();
        StopAudio();

        if (_continuousPouring) ResetPouringCoroutine();
    }
    /// <summary>
    /// Does nothing without a run. Stopping the coroutine skips its own cleanup tail, so this
    /// method repeats that cleanup except ResetPouringState.
    /// </summary>
    private void ResetPouringCoroutine()
    {
        if (_pouringCoroutine == null) return;

        StopCoroutine(_pouringCoroutine);

        StartCooldown();

        _pouringCoroutine = null;
        _isPouring = false;
        SetupFillable(_isPouring);
    }
    /// <summary>
    /// Waits frame by frame while on cooldown, then re-checks both flags, since they may have
    /// changed during the wait.
    /// </summary>
    private IEnumerator PouringCoroutine()
    {
        while (_onCooldown) yield return null;
        if (!_canPour) yield break;
        if (_isPouring) yield break;

        _isPouring = true;
        SetupFillable(_isPouring);
        _showPouringInfo.ChangeShowOnFocus(true);


        // The first Pour happens at once instead of after one full interval.
        bool firstPour = true;

        if (_showObjectInfo != null) _showObjectInfo.ChangeShowOnFocus(false);

        PlayParticle();
        PlayAudio();

        Logger?.Log(LogType.Log, "Pouring Controller", this, $"{transform.name} start pouring");

        float timeSinceLastPour = 0f;

        // Each frame adds Time.deltaTime and pours once the sum reaches the current interval; for
        // example, an interval of 0.5 s at 60 frames per second pours about every 30 frames. The
        // loop ends when CheckIfCanPour or Pour sets _canPour to false.
        while (_canPour)
        {
            if (firstPour)
            {
                Pour();
                firstPour = false;
            }

            if (timeSinceLastPour >= CalculateFlowRate())
            {
                timeSinceLastPour = 0f;

                Pour();
            }

            timeSinceLastPour += Time.deltaTime;
            yield return null;
        }

        // A natural end clears the handle and flags, resets the info state and starts the
        // cooldown.
        _pouringCoroutine = null;
        _isPouring = false;
        SetupFillable(_isPouring);
        ResetPouringState();
        StartCooldown();
    }

    /// <summary>
    /// Called every frame of a run, so the particle adjustment inside the flow-rate methods is
    /// refreshed continuously.
    /// </summary>
    private float CalculateFlowRate()
    {
        if (!_dependsOnFillPercentage)
            return FlowRateBasic(Value.Value);


        // The lever value is turned into a percentage of its maximum and mapped back to a value
        // clamped between MinValue and MaxValue before the curve lookup.
        float valueFromPercentageClamped = Utilities.GetValueFromPercentageClamped(Value.MaxValue, Utilities.GetPercentageOf(Value.Value, Value.MaxValue), Value.MinValue, Value.MaxValue);
        return FlowRateWithCurve(valueFromPercentageClamped);
    }

    /// <summary>
    /// The curve result scales _defaultInterval, and a negative curve output is clamped to 0, which
    /// means a pour every frame.
    /// </summary>
    private float FlowRateWithCurve(float value)
    {
        float result = _defaultInterval * _flowModifierCurve.Evaluate(value);

        if (_particleController != null)
        {
            _particleController.ModifyParticle(value, true);
        }

        return Mathf.Max(result, 0);
    }
    /// <summary>
    /// For example, value 0.25 with interval 1 gives 0.75 s; any value of 1 or more gives 0, so a
    /// pour every frame.
    /// </summary>
    private float FlowRateBasic(float value)
    {
        if (_particleController != null)
        {
            _particleController.ModifyParticle(value, true);
        }
        return Mathf.Max((_defaultInterval * (1 - value)), 0);
    }

    /// <summary>
    /// Performs one transfer tick. It stops the run when the source is empty or the target lacks
    /// space for one unit, shows the info panel while pouring, records stats and counts successful
    /// transfers.
    /// </summary>
    private void Pour()
    {
        if (_pourable == null)
        {
            Logger?.Log(LogType.Warning, "Pouring Controller", this, $"_pourable is null in {transform.name}");
            return;
        }
        if (_fillable == null)
        {
            Logger?.Log(LogType.Warning, "Pouring Controller", this, $"_fillable is null in {transform.name}");
            return;
        }

        // Setting _canPour false here ends the coroutine loop on its next check.
        if (!_pourable.IsThereProduct() || !_fillable.IsThereEnoughSpace(out int availableAmount, 1))
        {
            _canPour = false;

            StopParticle();
            StopAudio();

            if (_showPouringInfo.IsActive)
                _showPouringInfo.HideInfo();

            return;
        }

        if (!_showPouringInfo.IsActive)
            _showPouringInfo.ShowInfo();

        // Stats need an assigned stat, at least one ingredient and a fillable that is a
        // service-locator component.
        if (_pouringStat != null && _pourable.IngredientsParameters is not null && _pourable.IngredientsParameters.Count > 0 && _fillable as IServiceLocatorComponent is not null)
        {
            IServiceLocatorComponent serviceLocatorComponent = _fillable as IServiceLocatorComponent;
            // A fillable without an ItemDataContainer makes this tick return before the transfer
            // and the counter update.
            if (!serviceLocatorComponent.MyServiceLocator.TryGetServiceLocatorComponent<ItemDataContainer>(out ItemDataContainer itemDataContainer, false, true))
                return;
            foreach (var ingredient in _pourable.IngredientsParameters)
            {
                // Each ingredient is recorded with the target item's Guid; only chocolate passes a
                // subtype, and others pass 0.
                IngredientTypeActionStatData statData = new(ingredient.Type, itemDataContainer.ItemData.Guid, ingredient.Type == IngredientType.Chocolate ? IngredientUtilities.GetChocolateType(ingredient) : 0);
                _statsManager.AddStat(_pouringStat, statData);
            }
            
        }

        // The counter grows only when IPourable.Pour reports a transfer.
        if (_pourable.Pour(_fillable)) _pouredAmount += 1;

        if (_canUpdateText) UpdateText();
    }
    /// <summary>
    /// Plays only while a run is active; inside the coroutine both flags are true at this call.
    /// </summary>
    private void PlayParticle()
    {
        if (_particleController == null)
        {
            Debug.LogWarning($"Particle Player is null on {gameObject}");
            return;
        }

        if (!_canPour || !_isPouring) return;
        _particleController.Play(_pourable.IngredientsParameters);
    }
    private void StopParticle()
    {
        if (_particleController == null)
        {
            Debug.LogWarning($"Particle Player is null on {gameObject}");
            return;
        }

        _particleController.Stop();
    }
    private void PlayAudio()
    {
        if (_audioPouringController == null || _audioSourcePouringController == null)
        {
            Debug.LogWarning($"Audio Pouring Controller or Audio Source is null on {gameObject}");
            return;
        }

        if (!_canPour || !_isPouring) return;
        _audioPouringController.PlaySound(_audioSourcePouringController, _pourable.IngredientsParameters);
    }
    private void StopAudio()
    {
        if (_audioPouringController == null || _audioSourcePouringController == null)
        {
            Debug.LogWarning($"Audio Pouring Controller or Audio Source is null on {gameObject}");
            return;
        }

        _audioPouringController.StopSound(_audioSourcePouringController);
    }
    /// <summary>
    /// Without stop-on-release, the pouring info is hidden and no longer shown on focus; with it,
    /// the pouring flags are cleared. Both paths re-enable object info on focus, which the
    /// coroutine had turned off.
    /// </summary>
    private void ResetPouringState()
    {
        if (!_shouldStopOnStopUse)
        {
            _showPouringInfo.ChangeShowOnFocus(false);
            _showPouringInfo.HideInfo();
        }
        else
        {
            _isPouring = false;
            SetupFillable(_isPouring);
        }

        if (_showObjectInfo != null) _showObjectInfo.ChangeShowOnFocus(true);
    }
    /// <summary>
    /// Invoke finds EndCooldown by its string name, so renaming that method breaks the cooldown;
    /// each call schedules its own Invoke.
    /// </summary>
    private void StartCooldown()
    {
        _onCooldown = true;
        Invoke("EndCooldown", _cooldown);
    }
    private void EndCooldown()
    {
        _onCooldown = false;
    }
    /// <summary>
    /// Skipped when no fillable is set.
    /// </summary>
    private void SetupFillable(bool state)
    {
        if (_fillable == null)
            return;

        _fillable.IsBeingFilled = state;
        // Use during filling is allowed when not filling, or in stop-on-release mode; it is
        // blocked only while a run may outlast the release.
        _fillable.CanBeUsedWhileBeingFilled = !state || _shouldStopOnStopUse;
    }
    protected void UpdateText()
    {
        _showPouringInfo.UpdateText();
    }
    /// <summary>
    /// Unlike SetFillable, this sets the target to null.
    /// </summary>
    public void ClearFillable() => _fillable = null;
}
