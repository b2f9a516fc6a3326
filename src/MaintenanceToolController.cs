/*
 * Drives a hand-held maintenance tool that is turned by horizontal input. Forward turns raise the
 * shared Value toward a maximum of 1, report progress to the controlled object and snap the tool
 * onto that object's animation target, while backward turns only rotate the tool and play a return
 * sound. Reaching the maximum calls OnReady once, and the flag that guards it is cleared only by
 * ResetValue, which StopUse runs. SetControllableManually must succeed with an animation target
 * before ModifyPosition can move anything, and CheckControllerIsInUse reports availability from
 * the control and use flags.
 */
using DG.Tweening;
using BELMETO.VirtualControllers;
using Rewired;
using UnityEngine;

public class MaintenanceToolController : ManualController
{
    [SerializeField] protected Transform _oneDirectionRotatingElement;
    [SerializeField] private Transform _target;
    [SerializeField] private Transform _visuals;
    [SerializeField] private TweenAnimationsContainer _animationsContainerWithReturnAnimation;

    [SerializeField] private AudioPlayer _audioPlayer;
    [SerializeField] private AudioSource _audioSourceWorking;
    [SerializeField] private AudioStorage _audioStorageWorking;
    [SerializeField] private int _triggerInterval;

    [SerializeField] private AudioPlayer _audioPlayerBack;
    [SerializeField] private AudioSource _audioSourceBack;
    [SerializeField] private AudioStorage _audioStorageBack;

    [SerializeField] private AudioPlayer _audioPlayerRepairComplete;
    [SerializeField] private AudioSource _audioSourceRepairComplete;
    [SerializeField] private AudioStorage _audioStorageRepairComplete;
    private float _rotationChange;
    public float RotationChange => _rotationChange;
    /// <summary>
    /// Progress threshold; ChangeValue fires completion once Value reaches it.
    /// </summary>
    private float _maxValue = 1f;
    /// <summary>
    /// Guards OnReady and the completion sound so they fire once per reset.
    /// </summary>
    private bool _hasMaximumBeenReached = false;
    private Vector3 _startRotation;
    private bool _isMovingBackward;
    private Transform _animationTarget;

    public override void StartUse()
    {
        base.StartUse();
        _startRotation = transform.rotation.eulerAngles;
    }

    public override void StartUseController()
    {
        base.StartUseController();
        ResetLocalPosition();
    }

    protected override void SetCrosshairArrows()
    {
        _crosshairManager.ActiveCrosshairArrow(CrosshairArrowType.Horizontal);
    }

    public override void StopUse()
    {
        base.StopUse();
        ResetValue();
        ResetLocalPosition();
    }

    public override void ResetValue()
    {
        _hasMaximumBeenReached = false;
        Value.Value = 0f;
    }

    /// <summary>
    /// The base always receives isFirstMove as false, while the caller's flag still decides here
    /// whether the completion sound plays; OnReady fires either way.
    /// </summary>
    public override void ChangeValue(float value, bool changeOverTime = false, bool isFirstMove = false)
    {
        base.ChangeValue(value, changeOverTime, false);

        if (Value.Value >= _maxValue && !_hasMaximumBeenReached)
        {
            _controllableManually.OnReady();
            _hasMaximumBeenReached = true;
                if (!isFirstMove)
                {
                    PlayAudioRepairComplete();
                }
        }
    }

    protected override void ResetLocalPosition()
    {
        if (_controllerTransform == null)
        {
            return;
        }

        BackToStartPosition();
        _controllerTransform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Sets the tool's local yaw to _rotationXZ.x and keeps its pitch and roll. While moving
    /// backward, the one-direction element is turned by the opposite of that yaw change, so a yaw
    /// step from 30 to 40 degrees turns it by -10.
    /// </summary>
    protected override void ModifyRotation()
    {
        Quaternion newRotation = _controllerTransform.localRotation;

        Quaternion oldRotation = newRotation;

        newRotation = Quaternion.Euler(newRotation.eulerAngles.x, _rotationXZ.x, newRotation.eulerAngles.z);

        _controllerTransform.localRotation = newRotation;

        if (_oneDirectionRotatingElement != null && _isMovingBackward)
        {
            float angle = _controllerTransform.localRotation.eulerAngles.y - oldRotation.eulerAngles.y;
            Quaternion rotation = _oneDirectionRotatingElement.localRotation;
            rotation = Quaternion.Euler(rotation.eulerAngles.x, rotation.eulerAngles.y - angle,
                rotation.eulerAngles.z);

            _oneDirectionRotatingElement.localRotation = rotation;
        }
    }

    /// <summary>
    /// Snaps the tool onto the animation target at once by killing running tweens and making a
    /// zero-length move, but only while under control with a target set.
    /// </summary>
    private void ModifyPosition()
    {
        if (_animationTarget == null || _isDuringControl == false)
        {
            return;
        }

        _controllerTransform.DOKill();
        _controllerTransform.DOMove(_animationTarget.position, 0f);
    }

    public override void ControlObject(IVirtualController controller)
    {
        // Zero horizontal input clears progress and input, then returns before _controlReset is
        // cleared.
        if (controller.Mouse.x == 0f)
        {
            _progressValue = 0f;
            _input = Vector2.zero;
            return;
        }
        // Positive mouse x counts as moving backward; negative x is forward work.
        _isMovingBackward = controller.Mouse.x > 0f;
        _input = new Vector2(controller.Mouse.x, controller.Mouse.y);

        // Forward input at the maximum is ignored, so only backward turns remain once the repair
        // is done.
        if (!_isMovingBackward && Value.Value >= _maxValue)
        {
            return;
        }

        // When a joystick was the last active controller, the gamepad multiplier takes the place
        // of the mouse sensitivity.
        if (ReInput.controllers.GetLastActiveController().type != ControllerType.Joystick)
        {
            _rotationChange = controller.Mouse.x * _controllerSensitivity;
        }
        else
        {
            _rotationChange = controller.Mouse.x * _movementSettings.GamepadRotationSpeedMultiplier;
        }

        // Yaw moves opposite to the input and is folded back by one turn past ±360. For example,
        // 355 with a change of -12 gives 367, which is stored as 7.
        _rotationXZ.x += -_rotationChange;

        if (_rotationXZ.x > 360)
        {
            _rotationXZ.x -= 360;
        }

        if (_rotationXZ.x < -360)
        {
            _rotationXZ.x += 360f;
        }

        ModifyRotation();
        if (_isMovingBackward)
        {
            PlayAudioBack();
        }

        if (ReInput.controllers.GetLastActiveController().type != ControllerType.Joystick)
        {
            if (!_isMovingBackward && Value.Value < Value.MaxValue)
            {
                // Progress is the negated input scaled by sensitivity, _progressControllerValue
                // and the fixed step: x = -2, sensitivity 1, factor 0.5 and step 0.02 give 0.02.
                _progressValue = -(controller.Mouse.x * _controllerSensitivity * _progressControllerValue *
                                   Time.fixedDeltaTime);
                _controllableManually?.UpdateProgress(this);
                ModifyPosition();
                PlayAudioWorking();
            }
        }
        else
        {
            if (!_isMovingBackward && Value.Value < Value.MaxValue)
            {
                // Same as the mouse branch, with the gamepad multiplier as the scale.
                _progressValue = -(controller.Mouse.x * _movementSettings.GamepadRotationSpeedMultiplier *
                                   _progressControllerValue *
                                   Time.fixedDeltaTime);
                _controllableManually?.UpdateProgress(this);
                ModifyPosition();
                PlayAudioWorking();
            }
        }

        _controlReset = 0;
    }

    /// <summary>
    /// Succeeds only when the base accepts the object and that object exposes an animation target;
    /// the target is stored even when it is null.
    /// </summary>
    public override bool SetControllableManually(IControllableManually controllableManually)
    {
        if (base.SetControllableManually(controllableManually) == false)
        {
            return false;
        }

        _animationTarget = controllableManually.AnimationTarget;

        return _animationTarget != null;
    }

    /// <summary>
    /// Each audio helper returns silently unless its player, source, storage and the storage's
    /// database are all set. The working sound plays through PlayAtIntervals with _triggerInterval,
    /// and the others play as single events.
    /// </summary>
    private void PlayAudioWorking()
    {
        if (_audioPlayer == null || _audioSourceWorking == null || _audioStorageWorking == null ||
            _audioStorageWorking.AudioDatabase == null)
        {
            return;
        }

        _audioPlayer.PlayAtIntervals(_triggerInterval, _audioStorageWorking.GetRandomAudioEventVariant(),
            _audioSourceWorking);
    }

    private void PlayAudioBack()
    {
        if (_audioPlayerBack == null || _audioSourceBack == null || _audioStorageBack == null ||
            _audioStorageBack.AudioDatabase == null)
        {
            return;
        }

        _audioPlayerBack.PlayEvent(_audioStorageBack.GetRandomAudioEventVariant(), _audioSourceBack);
    }

    private void PlayAudioRepairComplete()
    {
        if (_audioPlayerRepairComplete == null || _audioSourceRepairComplete == null || _audioStorageRepairComplete == null ||
            _audioStorageRepairComplete.AudioDatabase == null)
        {
            return;
        }

        _audioPlayerRepairComplete.PlayEvent(_audioStorageRepairComplete.GetRandomAudioEventVariant(),
            _audioSourceRepairComplete);
    }
    /// <summary>
    /// Reports available only when the tool is in use and not currently being controlled.
    /// </summary>
    public override void CheckControllerIsInUse(ReferenceValue<bool> available)
    {
        if (_isDuringControl)
        {
            available.Value = false;
            return;
        }

        if (!InUsing)
        {
            available.Value = false;
            return;
        }

        available.Value = true;
        return;
    }
}
