/*
 * Turns pointer or gamepad motion into a lever value and then into a rotation of the controller
 * transform about one chosen axis. ControlObject filters out frames with no input on the active
 * axis, plays a sound on the first move of each use, and adds input scaled by sensitivity and
 * divided by _workingRangeAngle to Value. UpdateElement maps Value to an angle added to the
 * rotation captured in SetStartParameters. StopUse and Emergency then return the lever to zero or
 * snap it to a step, and reset the sound flag.
 */
using BELMETO.VirtualControllers;
using UnityEngine;

public class LeverController : MachineElementController
{
    /// <summary>
    /// _horizontal and _vertical choose the input axis. When both are set, horizontal wins in
    /// ControlObject and CheckMoveAxis.
    /// </summary>
    [SerializeField] protected bool _horizontal = true;
    [SerializeField] protected bool _vertical;

    [Space(10)]
    [SerializeField] protected LeverDirection _direction;
    /// <summary>
    /// Two-sided levers get the range -1..1, so they swing both ways from the start rotation.
    /// Otherwise the range is 0..1.
    /// </summary>
    [SerializeField] protected bool _twoSided;
    /// <summary>
    /// Lets ControlObject keep running on frames with no input on the active axis.
    /// </summary>
    [SerializeField] protected bool _canBeHeld;
    [SerializeField, Range(0, 360)] protected float _invertForwardAngleThreshold = 90; //in viewer angle(0 - ver right mover, 90 - ver forward, 180 - ver left mover)
    /// <summary>
    /// The angle in degrees at value 1, and also the divisor for input. Value changes by input
    /// times sensitivity divided by this, and rotation is this times value, so each unit of input
    /// turns the lever by the sensitivity in degrees whatever the range. The inspector minimum of 1
    /// keeps the divisor nonzero.
    /// </summary>
    [SerializeField, Range(1, 360)] private int _workingRangeAngle;
    [SerializeField] private Axis _workingAxis = Axis.Z;
    [SerializeField] protected AudioPlayer _audioPlayer;
    [SerializeField] protected AudioSource _audioSource;
    [SerializeField] protected AudioStorage _audioStorage;
    
    /// <summary>
    /// Rotations are always written as offsets from this base, so they never accumulate frame to
    /// frame.
    /// </summary>
    protected Vector3 _startRotation = Vector3.zero;
    private bool _invertValue;
    /// <summary>
    /// Makes the move sound play once per use. StopUse and Emergency clear it.
    /// </summary>
    private bool _moved;

    protected override void SetStartParameters()
    {
        if (Value == null)
            Value = new ClampedValue(0, 1, 0);
        if (_twoSided)
        {
            Value.SetMinMax(-1, 1);
        }   
        else
            Value.SetMinMax(0, 1);
        // The base rotation is captured before UpdateElement, which needs it to place the lever at
        // the current value.
        if (_controllerTransform != null)
            _startRotation = _controllerTransform.localRotation.eulerAngles;
        UpdateElement();
        OnChangeValue?.Invoke();
    }

    public override void StartUse()
    {
        base.StartUse();
    }

    protected override void SetCrosshairArrows()
    {
        // No arrow is shown when the axis is chosen by player angle.
        if (_invertAxisBasedOnPlayerAngle)
            return;
        if (_horizontal)
            _crosshairManager.ActiveCrosshairArrow(CrosshairArrowType.Horizontal);
        else if (_vertical)
            _crosshairManager.ActiveCrosshairArrow(CrosshairArrowType.Vertical);
    }

    public override void ControlObject(IVirtualController controller)
    {
        //prevention of movement if only one axis is enabled (otherwise it will turn on when moving in a different direction)
        if (_horizontal && controller.Mouse.x == 0 && !_canBeHeld)
            return;
        // Both checks run, so with both flags set, a frame needs input on both x and y to pass.
        if (_vertical && controller.Mouse.y == 0 && !_canBeHeld)
            return;
        if (!_moved)
        {
            if (_horizontal && controller.Mouse.x != 0 || _vertical && controller.Mouse.y != 0)
            {
                PlayAudio();
                _moved = true;
            }
        }

        CheckMoveAxis(out float angleToPlayer);
        
        // The last active Rewired controller picks the scale: joysticks use the gamepad
        // multiplier, and any other device uses _controllerSensitivity.
        if (Rewired.ReInput.controllers.GetLastActiveController().type != Rewired.ControllerType.Joystick)
        {
            if (_invertAxisBasedOnPlayerAngle && MoveAxis == MoveAxis.Horizontal)  //Invert when player is looking from the back
            {
                var right = _swapAxes ? -controller.Mouse.y : controller.Mouse.y;
                this.Value += right * _controllerSensitivity / _workingRangeAngle;
            }
            else
            {
                // Example: with a threshold of 90 and a player angle of 120, invert is -1, so
                // moving the mouse right lowers the value.
                float invert = angleToPlayer > _invertForwardAngleThreshold ? -1 : 1;
                if (_horizontal)
                {
                    // Example: mouse x 4, sensitivity 0.5, range 90 gives +0.022 to Value, which
                    // is 2 degrees of rotation.
                    this.Value += controller.Mouse.x * _controllerSensitivity * invert / _workingRangeAngle;
                }
                else if (_vertical)
                {
                    this.Value += controller.Mouse.y * _controllerSensitivity / _workingRangeAngle;
                }
            }
        }
        else
        {
            if (_invertAxisBasedOnPlayerAngle && MoveAxis == MoveAxis.Horizontal)  //Invert when player is looking from the back
            {
                var right = _swapAxes ? -controller.Mouse.y : controller.Mouse.y;
                this.Value += right * _movementSettings.GamepadRotationSpeedMultiplier / _workingRangeAngle;
            }
            else
            {
                float invert = angleToPlayer > _invertForwardAngleThreshold ? -1 : 1;
                // On the mouse path, reversal comes from the sign flip of _controllerSensitivity
                // in Initialize. Here it is applied directly, because the gamepad multiplier is
                // not flipped.
                float reverseControlsInvert = _reverseControls ? -1 : 1;
                if (_horizontal)
                {
                    this.Value += controller.Mouse.x * _movementSettings.GamepadRotationSpeedMultiplier * invert * reverseControlsInvert / _workingRangeAngle;
                }
                else if (_vertical)
                {
                    this.Value += controller.Mouse.y * _movementSettings.GamepadRotationSpeedMultiplier * reverseControlsInvert / _workingRangeAngle;
                }
            }
        }
        UpdateElement();
    }

    /// <summary>
    /// Negative levers rotate opposite to their value, so the same input can drive mirrored parts.
    /// </summary>
    public override void UpdateElement()
    {
        float targetValue;
        switch (_direction)
        {
            case LeverDirection.Negative:
                targetValue = -Value.Value;
                break;
            case LeverDirection.Positive:
                targetValue = Value.Value;
                break;
            default:
                targetValue = 0;
                break;
        }
        float percentage = targetValue;
        
        if (_controllerTransform != null)
        {
            var rot = _controllerTransform.localRotation;
            // Example: Axis.Z, start z 10, range 60, value 0.5 gives z 40. A Negative lever gives
            // z -20.
            rot = _workingAxis switch
            {
                Axis.X => Quaternion.Euler(_startRotation.x + _workingRangeAngle * percentage,
                    _startRotation.y, _startRotation.z),
                Axis.Y => Quaternion.Euler(_startRotation.x,
                    _startRotation.y + _workingRangeAngle * percentage, _startRotation.z),
                Axis.Z => Quaternion.Euler(_startRotation.x, _startRotation.y,
                    _startRotation.z + _workingRangeAngle * percentage),
                _ => rot
            };
            _controllerTransform.localRotation = rot;
        }
        OnChangeValue?.Invoke();
    }

    public override void ChangeValue(float value, bool changeOverTime = false, bool isStartUsing = false)
    {
        // Levers that spring back ignore outside value changes completely.
        if (_backToPosition)
        {
            return;
        }
        base.ChangeValue(value, changeOverTime);
    }

    protected override MoveAxis CheckMoveAxis(out float angleToPlayer)
    {
        base.CheckMoveAxis(out float playerAngle);
        // When inverting by player angle, the base's MoveAxis is kept. Otherwise the flags set it,
        // with horizontal first. If neither flag is set, MoveAxis stays as it was.
        if (_invertAxisBasedOnPlayerAngle)
        {
            angleToPlayer = playerAngle;
            return MoveAxis;
        }

        if (_horizontal)
            MoveAxis = MoveAxis.Horizontal;
        else if (_vertical)
            MoveAxis = MoveAxis.Vertical;
        angleToPlayer = playerAngle;
        return MoveAxis;
    }

    /// <summary>
    /// Makes _vertical the opposite of _horizontal. IsVertical does the reverse, taking _vertical
    /// as the source.
    /// </summary>
    protected void IsHorizontal()  //to check is maybe has to be vertical
    {
        if (_horizontal)
            _vertical = false;
        else
            _vertical = true;
    }
    protected void IsVertical()
    {
        if (_vertical)
            _horizontal = false;
        else
            _horizontal = true;
    }

    public override void OnControllingEntered(IVirtualController controller)
    {
        
    }

    public override void OnControllingExited(IVirtualController controller)
    {
        
    }

    public override void StopUse()
    {
        base.StopUse();
        // Springing back takes priority over snapping to a step.
        if (_backToPosition)
            BackToStartPosition();
        else if (_hasSteps)
            MoveToClosestStep();
        _moved = false;
    }

    /// <summary>
    /// Returns to zero even when _backToPosition is off.
    /// </summary>
    public void Emergency()
    {
        BackToStartPosition();
        _moved = false;
    }
    
    public override void BackToStartPosition()
    {
        base.BackToStartPosition();
    }

    private void PlayAudio()
    {
        // Plays a random variant only when all four references are present. Otherwise it silently
        // does nothing.
        if (_audioPlayer == null || _audioSource == null || _audioStorage == null ||
            _audioStorage.AudioDatabase == null)
            return;
        _audioPlayer.PlayEvent(_audioStorage.GetRandomAudioEventVariant(), _audioSource);
    }

    protected enum LeverDirection
    {
        Negative, Positive
    }
}
