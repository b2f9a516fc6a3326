/*
 * Abstract base for a machine element steered by mouse or gamepad deltas. Each input frame adds to
 * a two-axis tilt, clamps it, and applies it to the controller transform's local X and Z rotation.
 * The same frame's progress amount is derived from the size of the input. StartUse first resolves
 * the IControllableManually target and aborts if the configured object lacks one. StopUse releases
 * the target and resets the rotation, and BackToStartPosition tweens the tilt back to zero.
 */
using DG.Tweening;
using BELMETO.VirtualControllers;
using Rewired;
using UnityEngine;

public abstract class ManualController : MachineElementController
{
    [SerializeField]
    [Range(0, 1)]
    protected float _progressControllerValue = .05f;
    [SerializeField]
    protected float _tiltAngle;
    /// <summary>
    /// x holds the X euler tilt and y the Z euler tilt, in degrees, accumulated across
    /// ControlObject calls.
    /// </summary>
    protected Vector2 _rotationXZ = new (0, 0);

    [SerializeField]
    private GameObject _transformableObject;

    protected float _progressValue;
    protected float _startValue;
    /// <summary>
    /// Acts as a 1/0 multiplier on _startValue. CustomAwake sets it to 1 and the first non-zero
    /// input clears it, so only that first progress value includes _startValue.
    /// </summary>
    protected int _controlReset;

    [SerializeField]
    protected bool _useControllableManuallyRotationRange;

    public float ProgressValue => _progressValue;

    public override void CustomAwake()
    {
        base.CustomAwake();

        // Value runs from 0 to 1 and starts at 0.
        Value = new ClampedValue(0, 1, 0);
        _controlReset = 1;
    }

    public override void StartUse()
    {
        if (!SetControllableManually())
        {
            return;
        }

        _controllableManually?.StartUsing(this);
        base.StartUse();
    }

    /// <summary>
    /// Returns true when a target is already set, or when no object is configured, in which case
    /// StartUse continues with no target. Returns false only when the configured object has no such
    /// component.
    /// </summary>
    protected bool SetControllableManually()
    {
        if (_controllableManually != null || _transformableObject == null)
        {
            return true;
        }

        _transformableObject.TryGetComponent(out _controllableManually);
        if (_controllableManually == null)
        {
            Debug.LogError($"Manual Controller {_transformableObject.name} doesn't have IManualController component");
            return false;
        }
        return true;
    }

    protected override void SetCrosshairArrows()
    {
        _crosshairManager.ActiveCrosshairArrow(CrosshairArrowType.Horizontal);
        _crosshairManager.ActiveCrosshairArrow(CrosshairArrowType.Vertical);
    }

    public override void StopUse()
    {
        base.StopUse();

        _controllableManually?.StopUsing();
        // Restores progress bar visibility to its original setting after use.
        _showProgressBar = _originalShowProgressBar;

        if (_controllerTransform == null)
        {
            return;
        }

        _controllerTransform.localRotation = Quaternion.identity;
    }

    public override void ControlObject(IVirtualController controller)
    {
        // Zero input clears progress and _input and skips the rotation step, so the tilt stays
        // where it was.
        if (controller.Mouse.x == 0 && controller.Mouse.y == 0)
        {
            _progressValue = 0f;
            _input = Vector2.zero;
            return;
        }
        // Any last active device that is not a joystick scales by _controllerSensitivity; a
        // gamepad scales by GamepadRotationSpeedMultiplier.
        if (ReInput.controllers.GetLastActiveController().type != ControllerType.Joystick)
        {
            _rotationXZ.x += controller.Mouse.x * _controllerSensitivity;
            _rotationXZ.y += controller.Mouse.y * _controllerSensitivity;
        }
        else
        {
            _rotationXZ.x += controller.Mouse.x * _movementSettings.GamepadRotationSpeedMultiplier;
            _rotationXZ.y += controller.Mouse.y * _movementSettings.GamepadRotationSpeedMultiplier;
        }

        if (ReInput.controllers.GetLastActiveController().type != ControllerType.Joystick)
        {
            // Progress uses the absolute sum of both axes. For example, mouse (3, -1) with
            // sensitivity 2 and _progressControllerValue .05 gives 2 * 0.1 = 0.2. Opposite axes
            // cancel, so (1, -1) gives 0.
            _progressValue = _startValue * _controlReset + Mathf.Abs(controller.Mouse.x + controller.Mouse.y) * (_controllerSensitivity * _progressControllerValue);
        }
        else
        {
            _progressValue = _startValue * _controlReset + Mathf.Abs(controller.Mouse.x + controller.Mouse.y) * (_movementSettings.GamepadRotationSpeedMultiplier * _controllerSensitivityForGamepad * _progressControllerValue);
        }

        _controlReset = 0;

        // The X limit is asymmetric, from -range to twice the range; with a tilt of 10 that is
        // -10..20. Z stays symmetric.
        if (_useControllableManuallyRotationRange && _controllableManually != null)
        {
            _rotationXZ.x = Mathf.Clamp(_rotationXZ.x, -_controllableManually.RotationRange.x, _controllableManually.RotationRange.x * 2);
            _rotationXZ.y = Mathf.Clamp(_rotationXZ.y, -_controllableManually.RotationRange.y, _controllableManually.RotationRange.y);
        }
        else
        {
            _rotationXZ.x = Mathf.Clamp(_rotationXZ.x, -_tiltAngle, _tiltAngle * 2);
            _rotationXZ.y = Mathf.Clamp(_rotationXZ.y, -_tiltAngle, _tiltAngle);
        }

        _input = new Vector2(controller.Mouse.x, controller.Mouse.y);

        ModifyRotation();
    }

    public virtual void ResetValue()
    {
    }

    protected virtual void ModifyRotation()
    {
        if (_controllerTransform == null)
        {
            return;
        }

        // Keeps the current Y euler angle so only the X and Z tilt change.
        _controllerTransform.localRotation = Quaternion.Euler(_rotationXZ.x, _controllerTransform.localRotation.eulerAngles.y, _rotationXZ.y);
    }

    /// <summary>
    /// A null argument returns false and leaves the current target unchanged.
    /// </summary>
    public virtual bool SetControllableManually(IControllableManually controllableManually)
    {
        if (controllableManually == null)
        {
            return false;
        }

        _controllableManually = controllableManually;
        return true;
    }

    public override void BackToStartPosition()
    {
        // Vector2 is a struct, so the tweens animate this copy. Each tween writes its axis back
        // into _rotationXZ and reapplies the rotation, reaching zero in 0.1 s.
        var currentValue = _rotationXZ;

        DOTween.To(() => currentValue.x, x => currentValue.x = x, 0, .1f).OnUpdate(() =>
        {
            _rotationXZ.x = currentValue.x;
            ModifyRotation();
        });

        DOTween.To(() => currentValue.y, y => currentValue.y = y, 0, .1f).OnUpdate(() =>
        {
            _rotationXZ.y = currentValue.y;
            ModifyRotation();
        });
    }
}
