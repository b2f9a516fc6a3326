/*
 * Turns mouse or gamepad input into a tilt of the controller transform and a progress value for
 * the attached controllable. StartUse links Value reaching its maximum to ResetValue and the
 * controllable's OnReady, and StopUse unhooks both, resets progress and drops the controllable.
 * ControlObject adds scaled input to the stored rotation, clamps it, reports progress, and applies
 * the rotation only if the bounds checker accepts it.
 */
using BELMETO.VirtualControllers;
using Rewired;
using UnityEngine;

public class SpatulaController : ManualController
{
    [SerializeField] private Transform _target;
    [SerializeField] private Transform _visuals;
    [SerializeField] private TweenAnimationsContainer _animationsContainerWithReturnAnimation;
    [SerializeField] private ManualControllerBoundsChecker _manualControllerBoundsChecker;

    private Vector3 _startRotation;

    public override void StartUse()
    {
        base.StartUse();

        _startRotation = transform.rotation.eulerAngles;

        if (_controllableManually == null) return;
        Value.OnReachedMaxValue += ResetValue;
        Value.OnReachedMaxValue += _controllableManually.OnReady;
    }

    public override void StopUse()
    {
        base.StopUse();
        // Removed unconditionally; removing a handler that was never added is a no-op for C#
        // delegates.
        Value.OnReachedMaxValue -= ResetValue;
        
        ResetValue();

        if (_controllableManually == null) return;
        Value.OnReachedMaxValue -= _controllableManually.OnReady;
        _controllableManually.ResetProgress();
        _controllableManually = null;
    }

    public override void ResetValue()
    {
        Value.Value = 0;
    }

    protected override void ModifyRotation()
    {
        // x and y come from the stored rotation while the current z is kept.
        _controllerTransform.localRotation 
            = Quaternion.Euler(_rotationXZ.x, _rotationXZ.y, _controllerTransform.localRotation.eulerAngles.z);

        if (_manualControllerBoundsChecker == null) return;
        _manualControllerBoundsChecker.transform.localRotation = _controllerTransform.localRotation;
    }

    public override void ControlObject(IVirtualController controller)
    {
        var inputVector = controller.Mouse;

        // No input clears progress and input but leaves the tilt where it is.
        if (inputVector.x == 0 && inputVector.y == 0)
        {
            _progressValue = 0;
            _input = Vector2.zero;                                     
            return;
        }

        var possibleRotation = new Vector2(_rotationXZ.x, _rotationXZ.y);
        if (ReInput.controllers.GetLastActiveController().type != ControllerType.Joystick)
        {
            _input = new Vector2(controller.Mouse.x * _controllerSensitivity, controller.Mouse.y * _controllerSensitivity);
        }
        else
        {
            _input = new Vector2(controller.Mouse.x * _movementSettings.GamepadRotationSpeedMultiplier, controller.Mouse.y * _movementSettings.GamepadRotationSpeedMultiplier);
        }
        possibleRotation.x += _input.x;
        possibleRotation.y += _input.y;

        if (_useControllableManuallyRotationRange && _controllableManually != null)
        {
            // The range is asymmetric: with RotationRange (10, 10), x is clamped to -40..10 and y
            // to -10..20.
            possibleRotation.x = Mathf.Clamp(possibleRotation.x,-_controllableManually.RotationRange.x * 4, _controllableManually.RotationRange.x);
            possibleRotation.y = Mathf.Clamp(possibleRotation.y,-_controllableManually.RotationRange.y, _controllableManually.RotationRange.y * 2);
        }
        else
        {
            // The fallback uses _tiltAngle; 15 gives x in -30..15 and y in -15..15.
            possibleRotation.x = Mathf.Clamp(possibleRotation.x, -_tiltAngle * 2, _tiltAngle);
            possibleRotation.y = Mathf.Clamp(possibleRotation.y, -_tiltAngle, _tiltAngle);
        }

        if (ReInput.controllers.GetLastActiveController().type != ControllerType.Joystick)
        {
            // The start term counts only while _controlReset is non-zero, and it is zeroed below;
            // the sum x + y can cancel, e.g. x 1 and y -1 add no progress.
            _progressValue = _startValue * _controlReset +
                             Mathf.Abs(controller.Mouse.x + controller.Mouse.y) * (_controllerSensitivity * _progressControllerValue);
        }
        else
        {
            _progressValue = _startValue * _controlReset +
                             Mathf.Abs(controller.Mouse.x + controller.Mouse.y) * (_movementSettings.GamepadRotationSpeedMultiplier * _controllerSensitivityForGamepad * _progressControllerValue);
        }
        
        _controlReset = 0;
        // Progress is reported before the bounds check, so rejected moves still count.
        _controllableManually?.UpdateProgress(this);

        // A rejected rotation leaves _rotationXZ and the transform unchanged.
        if(!CheckIfInBounds(possibleRotation)) return;

        _rotationXZ.x = possibleRotation.x;
        _rotationXZ.y = possibleRotation.y;
       
        ModifyRotation();
    }

    private bool CheckIfInBounds(Vector2 newRotation)
    {
        // A missing checker, controllable or bounds means no restriction.
        if (_manualControllerBoundsChecker == null) return true;
        if (_controllableManually == null) return true;
        if (_controllableManually.ManualControllerBounds == null) return true;

        _manualControllerBoundsChecker.transform.localRotation = Quaternion.Euler(newRotation.x, newRotation.y, 0);
        
        return _manualControllerBoundsChecker.IsInBounds(_controllableManually.ManualControllerBounds);
    }
}
