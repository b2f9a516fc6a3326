/*
 * Runs a press filling spot: an ingredient container with a progress value that rises as
 * ingredients are added and keeps draining over time. When progress reaches its maximum, the press
 * fails. Each rise in Amount adds to a pending progress total, and a per-frame coroutine moves
 * that total into progress. A separate timed coroutine keeps lowering progress, and every change
 * is pushed to the piston slider. While in use, the lever shakes harder as progress grows; at
 * maximum progress, Failed is set and the lever turns to its fail pose. Cleaning, or emptying the
 * spot through FillForm, clears Failed, turns the lever back and drains progress four times
 * faster.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

public class FormingPressFillingSpot : IngredientContainer, ICleanable
{
    /// <summary>
    /// Set when progress reaches its maximum or when save data is loaded. While true, StartUse does
    /// nothing.
    /// </summary>
    public bool Failed { get; private set; }

    [SerializeField]
    private Axis _workingAxis = Axis.Z;
    [SerializeField]
    private float _duration = 1f, _rotationAmount = 100f, _shakeAmount = 3f, _shakeDuration = 0.1f;
    [SerializeField, Range(0.01f, 2f)]
    private float _progressDecreaseInterval = 0.1f;
    [SerializeField, Range(0.001f, 5f)]
    private float _progressDecreaseAmount = 0.1f, _progressIncreaseAmount = 0.1f;
    /// <summary>
    /// Scales both the shake angle (by progress) and each progress gain (by fill percentage). With
    /// the default keys, an empty spot gives 0.1 of the full effect and a full one gives 1.
    /// </summary>
    [SerializeField]
    private AnimationCurve _utilityAnimationCurve = new AnimationCurve(new Keyframe(0f, 0.1f), new Keyframe(1f, 1f));

    [SerializeField]
    private Press _press;
    [SerializeField]
    private SliderController _pistonController;
    [SerializeField]
    private Transform _levar;
    private bool _isShaking, _isIncreasingProgress;
    /// <summary>
    /// Captured in Start and used as the rest pose that ShowClearAnimation returns to.
    /// </summary>
    private Vector3 _startLeverRotation;

    /// <summary>
    /// The last progress value sent to the slider, so the slider gets both the old and the new
    /// value on every update.
    /// </summary>
    private float _oldPistonValue;

    private ReferenceValue<float> _progress = new ReferenceValue<float>(0f, true, 0f, 1f);
    private Coroutine _updateProgressCoroutine, _shakeCoroutine, _increaseProgressCoroutine;

    private bool _isBeingFilled, _shouldDecreaseProgress;
    /// <summary>
    /// Progress that has been earned from added ingredients but not yet moved into _progress.
    /// </summary>
    private ReferenceValue<float> _increasedProgress = new ReferenceValue<float>(0f, true, 0f, 1f);

    public ShowAdditionalInfo AdditionalInfo { get; set; }

    protected override void Start()
    {
        base.Start();
        _startLeverRotation = _levar.rotation.eulerAngles;
        // Restores the failed look when Failed is already true at Start, for example after
        // Initialize loaded it. The piston is driven from 0 to its maximum and the lever turns to
        // the fail pose.
        if (Failed)
        {
            _pistonController.UpdateValueOfConnectedController(0, _pistonController.Value.MaxValue);
            _pistonController.UpdateElement();
            ShowFailAnimation();
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Syncs the slider with the current progress before the handlers are attached.
        UpdatePistonValue();
        Amount.OnValueIncreased += IncreaseProgressValue;
        Amount.OnMaxValueReached += StopShaking;
        _progress.OnMaxValueReached += OnMaxProgressValueReached;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        Amount.OnValueIncreased -= IncreaseProgressValue;
        Amount.OnMaxValueReached -= StopShaking;
        _progress.OnMaxValueReached -= OnMaxProgressValueReached;
        CancelCoroutine(_updateProgressCoroutine);
        CancelCoroutine(_increaseProgressCoroutine);
        CancelCoroutine(_shakeCoroutine);
    }

    private void StopShaking()
    {
        _isShaking = false;
        CancelCoroutine(_shakeCoroutine);
    }

    #region Limitless Filling

    public void StartUse()
    {
        if (_isBeingFilled)
        {
            return;
        }

        if (Failed)
        {
            return;
        }

        // Draining starts every time use begins. Shaking starts only if there is still room for
        // more ingredients.
        _isBeingFilled = true;
        StartUpdatingProgress();
        if (!IsFull)
        {
            _isShaking = true;
            ShowShakeAnimation();
        }
    }

    public void StopUse()
    {
        _isBeingFilled = false;
        _isShaking = false;
        CancelCoroutine(_shakeCoroutine);
    }

    public bool FillForm(IFillable fillable, int maxSpaceAvailableForFilling)
    {
        if (IngredientsParameters == null || IngredientsParameters.Count <= 0)
        {
            return false;
        }

        // Pours the smaller of the stored amount and the free space. For example, with 7 stored
        // and 5 free, 5 is poured.
        var amountToFill = Amount.Value >= maxSpaceAvailableForFilling ? maxSpaceAvailableForFilling : Amount.Value;
        var firstIngredient = IngredientsParameters.FirstOrDefault();
        if (firstIngredient == null)
        {
            return false;
        }

        // Builds a copy of the first ingredient that carries only the poured amount, and clears
        // its nested ingredients before the pour.
        var pouredParameters = new IngredientParameters(firstIngredient, false, true);
        pouredParameters.PortionSize = amountToFill;
        pouredParameters.Amount.Value = amountToFill;
        pouredParameters.IngredientsInside.Clear();

        var value = ((IPourable)this).Pour(fillable, amountToFill, pouredParameters);
        if (!value)
        {
            return false;
        }

        // After a successful pour, the nested ingredient amounts of the stored ingredient are
        // rescaled by this factor and rounded to whole numbers, then the totals are refreshed.
        float multiplier = Utilities.GetFactorOfOneInverted(amountToFill, firstIngredient.Amount.Value);
        foreach (var data in firstIngredient.IngredientsInside)
        {
            data.Amount.Value = Mathf.RoundToInt(data.Amount.Value * multiplier);
        }
        firstIngredient.UpdateAmount(-1);
        ((IPourable)this).RefreshAmount();

        // An empty spot is reset as if cleaned: Failed is cleared, the lever goes back to rest and
        // progress drains.
        if (Amount.Value == 0)
        {
            SetSetting();
        }

        return true;
    }

    #endregion

    public bool CheckIfCanBeCleaned()
    {
        return IngredientsParameters != null && IngredientsParameters.Count > 0;
    }

    void ICleanable.Clean(bool generateWaste)
    {
        ((ICleanable)this).ResetAmount();
        SetSetting();
    }

    public void SetSetting()
    {
        Failed = false;
        ShowClearAnimation();
        _oldPistonValue = 0;
        CancelCoroutine(_shakeCoroutine);
    }

    private void ShowShakeAnimation()
    {
        CancelCoroutine(_shakeCoroutine);
        _shakeCoroutine = StartCoroutine(Shaking());
    }

    private bool _canShake;

    private IEnumerator Shaking()
    {
        if (!_isShaking)
        {
            yield break;
        }
        // Each new tween starts only after the previous one completes, so at most one shake tween
        // is started at a time.
        _canShake = true;

        while (_isShaking)
        {
            if (_canShake)
            {
                _canShake = false;
                // For example, with _shakeAmount 3 and progress 0, the default curve gives an
                // angle within ±0.3 degrees. At progress 1 the angle is within ±3 degrees.
                var amount = UnityEngine.Random.Range(-_shakeAmount, _shakeAmount) * _utilityAnimationCurve.Evaluate(_progress.Value);
                _levar.DOLocalRotate(GetNewRotation(amount).eulerAngles, _shakeDuration).SetEase(Ease.InCubic).OnComplete(() => _canShake = true);
            }
            yield return null;
        }
    }

    private IEnumerator UpdateProgress(float modifier = 1f)
    {
        _shouldDecreaseProgress = true;
        while (_isBeingFilled || _shouldDecreaseProgress)
        {
            // The modifier shortens the wait. ShowClearAnimation passes 4, so a 0.1 s interval
            // becomes 0.025 s.
            yield return new WaitForSeconds(_progressDecreaseInterval / modifier);
            _progress.Value -= _progressDecreaseAmount;
            UpdatePistonValue();
        }
        _shouldDecreaseProgress = false;
        _progress.Value = _progress.Min;
    }

    private IEnumerator IncreaseProgress()
    {
        if (_isIncreasingProgress)
        {
            yield break;
        }

        // Draining pauses while pending progress is moved in, and it restarts afterwards unless
        // progress has reached its maximum.
        StopUpdatingProgress();
        _isIncreasingProgress = true;
        while (_progress.Value < _increasedProgress.Value)
        {
            // Each frame, half of the step raises progress and half lowers the pending total, so
            // the two meet in the middle. For example, progress 0.2 and pending 0.6 with a step of
            // 0.1 end near 0.4.
            var value = _progressIncreaseAmount * _utilityAnimationCurve.Evaluate(FillPercentage);
            _progress.Value += value / 2f;
            _increasedProgress.Value -= value / 2f;
            UpdatePistonValue();
            yield return null;
        }

        if (_progress.Value < _progress.Max)
        {
            StartUpdatingProgress();
        }

        _isIncreasingProgress = false;
    }

    private void ShowFailAnimation()
    {
        if (!Failed)
        {
            return;
        }
        CancelCoroutine(_shakeCoroutine);
        _levar.DOLocalRotate(GetNewRotation(_rotationAmount).eulerAngles, _duration).SetEase(Ease.Linear);
    }

    private void ShowClearAnimation()
    {
        // Does nothing if the lever is already at rest. Otherwise it tweens the lever back and
        // restarts draining at four times the normal speed.
        if (_levar.rotation.eulerAngles == _startLeverRotation)
        {
            return;
        }

        _levar.DORotate(_startLeverRotation, _duration).SetEase(Ease.Linear);
        if (_updateProgressCoroutine != null)
        {
            StopCoroutine(_updateProgressCoroutine);
        }
        _updateProgressCoroutine = StartCoroutine(UpdateProgress(4f));
    }

    private void CancelCoroutine(Coroutine coroutine)
    {
        if (coroutine == null)
        {
            return;
        }

        StopCoroutine(coroutine);
        coroutine = null;
    }

    private void IncreaseProgressValue(int oldValue, int newValue)
    {
        // The size of the Amount change, weighted by the curve at the current fill. For example,
        // adding 2 units with an increase amount of 0.1 at a curve value of 0.5 adds 0.1 to the
        // pending total.
        int toChange = Mathf.Abs(oldValue - newValue);
        _increasedProgress.Value += _progressIncreaseAmount * toChange * _utilityAnimationCurve.Evaluate(FillPercentage);

        // While IncreaseProgress is already running, its loop picks up the larger pending total,
        // so no new coroutine is needed.
        if (_isIncreasingProgress)
        {
            return;
        }

        if (_increaseProgressCoroutine != null)
        {
            StopCoroutine(_increaseProgressCoroutine);
        }
        _increaseProgressCoroutine = StartCoroutine(IncreaseProgress());
    }

    private void OnMaxProgressValueReached()
    {
        StopUpdatingProgress();
        _isShaking = false;
        // Stops draining and shaking before the failure is shown. The lever then stays in its fail
        // pose until SetSetting runs.
        Failed = true;
        ShowFailAnimation();
    }

    private void StopUpdatingProgress()
    {
        if (_updateProgressCoroutine != null)
        {
            StopCoroutine(_updateProgressCoroutine);
            _updateProgressCoroutine = null;
        }
        _shouldDecreaseProgress = false;
    }

    private void StartUpdatingProgress()
    {
        CancelCoroutine(_updateProgressCoroutine);
        _updateProgressCoroutine = StartCoroutine(UpdateProgress());

    }

    private void UpdatePistonValue()
    {
        _pistonController.UpdateValueOfConnectedController(_oldPistonValue, _progress.Value);
        _pistonController.UpdateElement();
        _oldPistonValue = _progress.Value;
    }

    private Quaternion GetNewRotation(float value)
    {
        // Adds the value in degrees to the chosen axis of the lever's current local Euler angles.
        // Any other axis value leaves the current rotation unchanged.
        var rotation = _levar.localEulerAngles;
        Quaternion newRotation = _levar.localRotation;
        switch (_workingAxis)
        {
            case Axis.X:
                newRotation = Quaternion.Euler(rotation.x + value, rotation.y, rotation.z);
                break;
            case Axis.Y:
                newRotation = Quaternion.Euler(rotation.x, rotation.y + value, rotation.z);
                break;
            case Axis.Z:
                newRotation = Quaternion.Euler(rotation.x, rotation.y, rotation.z + value);
                break;
        }
        return newRotation;
    }

    public override bool CanBeInteractedWith(
        out HashSet<FailureReason> failureReasons,
        ServiceLocator caller = null,
        ServiceLocator itemInHand = null,
        ServiceLocator itemInInteraction = null)
    {
        base.CanBeInteractedWith(out failureReasons, caller, itemInHand, itemInInteraction);

        // A failed press reports Broken when the hand holds a syringe controller that is not in
        // use.
        if(itemInHand != null && itemInHand.TryGetServiceLocatorComponent<SyringePouringController>(out var syringePouringController, callInitInterfaces: true) 
            && syringePouringController != null && Failed && !syringePouringController.IsUsed)
        {
            failureReasons.Add(FailureReason.Broken);
        }

        return failureReasons.Count == 0;
    }

    #region Save & Load

    public override IngredientContainerSaveData CollectData(IngredientContainerSaveData data)
    {
        base.CollectData(data);
        data.Failed = Failed;
        return data;
    }

    public override void Initialize(IngredientContainerSaveData save)
    {
        // A null save leaves the base state and Failed as they are.
        if (save == null)
        {
            return;
        }

        base.Initialize(save);
        Failed = save.Failed;
    }

    #endregion
}
