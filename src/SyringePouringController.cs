/*
 * Moves ingredients between a syringe and another container one unit at a time from vertical
 * input. The three setters must run before StartUse, which reads _ingredientContainerInUse.
 * ControlObject accumulates scaled input until it reaches one step, then TryUseSyringe picks the
 * direction by sign: positive draws from the item into the syringe, negative pushes from the
 * syringe into the item's fillable, and UseSyringe pours and syncs Value to the syringe's fill.
 */
using BELMETO.VirtualControllers;
using Rewired;
using UnityEngine;

public class SyringePouringController : PouringController
{
    [SerializeField] private float _speedMultiplier;
    [SerializeField] private SliderController _sliderController;
    [SerializeField] private SyringeContainer _syringeContainer;

    private IngredientContainer _ingredientContainerInUse;
    private IPourable _itemToUsePourable;
    private IFillable _itemToUseFillable;
    private IPourable _syringePourable;
    private IFillable _syringeFillable;
    private ItemDataContainer _syringeDataContainer;
    private ItemDataContainer _itemInUseDataContainer;

    private float _oldValue;
    private float _accumulatedInput;
    private float _amountStepValue;
    private float _calculatedSensitivity;

    public bool IsUsed => _isInUse;
    
    protected override void Start()
    {
        base.Start();
        // One step equals one unit of syringe content; e.g. MaxValue 1 and Amount.Max 5 give 0.2.
        _amountStepValue = Value.MaxValue / _syringeContainer.Amount.Max;
    }

    public void SetIngredientContainer(IngredientContainer container)
    {
        _ingredientContainerInUse = container;
    }

    public void SetPourable(IPourable pourable)
    {
        _itemToUsePourable = pourable;
        // Captures _fillable as it is now, which is the item's fillable only if this runs before
        // TryUseSyringe swaps _fillable.
        _itemToUseFillable = _fillable;
    }

    public void SetSyringePourableAndFillable(IPourable pourable, IFillable fillable)
    {
        _syringePourable = pourable;
        _syringeFillable = fillable;
    }
    
    protected override void SetStartParameters()
    {
        Value ??= new ClampedValue(0, 1, 0);

        if (_twoSided)
        {
            Value.SetMinMax(-1, 1);
        }
        else
        {
            Value.SetMinMax(0, 1);
        }

        UpdateElement();
        OnChangeValue?.Invoke();
    }
    
    public override void StartUse()
    {
        base.StartUse();
        
        if (_ingredientContainerInUse is FormingPressFillingSpot spot)
        {
            spot.StartUse();
        }
        
        _ingredientContainerInUse.TryGetComponent(out _itemInUseDataContainer);
        _syringeDataContainer = _pourableDataContainer;
            
        // Sensitivity is halved when the fillable is a forming press filling spot.
        _calculatedSensitivity = _controllerSensitivity * (_fillable is FormingPressFillingSpot ? 0.5f : 1);
        _accumulatedInput = 0;
    }

    public override void StopUse()
    {
        base.StopUse();
        
        if (_ingredientContainerInUse is FormingPressFillingSpot spot)
        {
            spot.StopUse();
        }
    }

    public override void ControlObject(IVirtualController controller)
    {
        if (!_isInUse) return;
        // Zero input on the active axis is ignored unless _canBeHeld.
        if (_horizontal && controller.Mouse.x == 0 && !_canBeHeld) return;
        if (_vertical && controller.Mouse.y == 0 && !_canBeHeld) return;

        if (ReInput.controllers.GetLastActiveController().type != ControllerType.Joystick)
        {
            _accumulatedInput += controller.Mouse.y * _calculatedSensitivity; 
        }
        else
        {
            _accumulatedInput += controller.Mouse.y * _movementSettings.GamepadRotationSpeedMultiplier * _calculatedSensitivity;
        }
        
        // E.g. with step 0.2, sensitivity 1 and 0.05 per frame, a pour happens about every fourth
        // frame.
        if (Mathf.Abs(_accumulatedInput) < _amountStepValue) return;
        TryUseSyringe();
    }

    private bool CheckIfCanUseSyringe(float pouring = 0.0f)
    {
        if (_fillable == null) return false;
        if (_pourable == null) return false;

        // Pushing out needs a non-empty syringe, a source that is not a filling spot, and a
        // filling spot that is not full; drawing in needs a syringe that is not full.
        if (pouring < 0)
        {
            if (_syringeContainer.IsEmpty) return false;
            if (_pourable is FormingPressFillingSpot) return false;
            if (_fillable is FormingPressFillingSpot spot && spot.IsFull) return false;
        }
        if(pouring > 0 && _syringeContainer.IsFull) return false;
        
        return true;
    }

    private void TryUseSyringe()
    {
        _oldValue = Value.Value;
        var newValue = _oldValue + (_accumulatedInput < 0 ? -_amountStepValue : _amountStepValue);
        if (newValue - _oldValue == 0 && _syringeContainer.Amount.Value == 0)
        {
            _canPour = false;
            if (_showPouringInfo.IsActive)
            {
                _showPouringInfo.HideInfo();
            }
            return;
        }

        // Drawing in only works when the item is pourable by syringe; _pouredAmount keeps the
        // syringe's amount before the pour.
        if (newValue > _oldValue && _itemToUsePourable.IsPourableBySyringe)
        {
            _pourable = _itemToUsePourable;
            _fillable = _syringeFillable;
            _pouredAmount = _syringeContainer.Amount.Value;
            // Unity's object test falls back to the current data container when the item has none.
            _pourableDataContainer = _itemInUseDataContainer ? _itemInUseDataContainer : _pourableDataContainer;
            UseSyringe();
        }
        else if (newValue < _oldValue)
        {
            _pourable = _syringePourable;
            _fillable = _itemToUseFillable;
            _pouredAmount = _ingredientContainerInUse.Amount.Value;
            _pourableDataContainer = _syringeDataContainer ? _syringeDataContainer : _pourableDataContainer;               
            UseSyringe(_fillable is FormingPressFillingSpot);
        }

        if (!_showPouringInfo.IsActive)
        {
            _showPouringInfo.ShowInfo();
        }

        // Cleared even when nothing was poured, so leftover input is dropped.
        _accumulatedInput = 0;
        UpdateText();
    }

    private void UseSyringe(bool isPouringToFillingSpot = false)
    {
        if (!CheckIfCanUseSyringe(_accumulatedInput)) return;

        // Counts whole steps accumulated, e.g. 0.45 at step 0.2 gives 2; a filling spot takes one
        // per pour.
        var count = isPouringToFillingSpot ? 1 : Mathf.Abs((int)(_accumulatedInput / _amountStepValue));
        _pourable.Pour(_fillable, count);
        // Value follows the syringe's fill, not the summed input.
        Value.Value = _syringeContainer.FillPercentage;
        _accumulatedInput = 0;

        UpdateElement();
    }
}
