/*
 * Rotary valve control. ControlObject reads mouse or gamepad motion, picks the input axis and its
 * sign from the player's viewing angle, and adds the motion to Value scaled by the working range
 * angle. UpdateElement then rotates the transform by that fraction of the range and fires
 * OnChangeValue. While the valve turns, looping audio plays along with either interval or one-shot
 * audio, and the loop pauses when input stops or Value sits at 0 or 1. StopUse stops the loop and
 * either returns the valve to its start or moves it to the closest step.
 */
using System.Collections.Generic;
using BELMETO.VirtualControllers;
using Rewired;
using UnityEngine;

public class ValveController : MachineElementController, IPlayAudio
{
    [SerializeField]
    private float _maxValveValue = 1f;

    [SerializeField]
    private bool _constantValue;

    [SerializeField]
    private bool _canBeHeld;

    [SerializeField]
    [Tooltip("Invert the horizontal valve rotation movement when player angle is between this values.")]
    private Vector2 _invertForwardAngleThreshold = new(90, 180);
    
    [SerializeField]
    private Axis _rotateAxis;

    [SerializeField]
    [Range(1f, 1080)]
    private int _workingRangeAngle;

    [SerializeField]
    private bool _needExtraAudioSource;

    [SerializeField]
    private AudioPlayer _audioPlayer;

    [SerializeField]
    private AudioSource _audioSourceLoop;

    [SerializeField]
    private AudioStorage _audioStorageLoop;

    [SerializeField]
    private AudioPlayer _audioPlayerLoopExtra;

    [SerializeField]
    private AudioSource _audioSourceLoopExtra;

    [SerializeField]
    private AudioStorage _audioStorageLoopExtra;

    [SerializeField]
    private bool _intervalAudio;

    [SerializeField]
    private AudioPlayer _audioPlayerInterval;

    [SerializeField]
    private AudioSource _audioSourceInterval;

    [SerializeField]
    private AudioStorage _audioStorageInterval;

    [SerializeField]
    private AudioPlayer _audioPlayerIntervalExtra;

    [SerializeField]
    private AudioSource _audioSourceIntervalExtra;

    [SerializeField]
    private AudioStorage _audioStorageIntervalExtra;

    /// <summary>
    /// Above zero, interval audio plays while turning. At zero or less, the interval clips play as
    /// one-shots instead.
    /// </summary>
    [SerializeField]
    private int _triggerInterval;

    /// <summary>
    /// Skips the loop sounds, leaving only interval or one-shot audio.
    /// </summary>
    [SerializeField]
    private bool _justIntervalAudio;
    
    private float MinInvertForwardAngleThreshold => _invertForwardAngleThreshold.x;
    private float MaxInvertForwardAngleThreshold => _invertForwardAngleThreshold.y;

    protected override void SetStartParameters()
    {
        // An existing Value is kept.
        if (Value == null)
        {
            Value = new(0f, _maxValveValue, 0f);
        }

        UpdateElement();
        OnChangeValue?.Invoke();
    }

    public override void ControlObject(IVirtualController controller)
    {
        if (controller.Mouse.x == 0 && !_canBeHeld)
        {
            return;
        }

        // The comparison is exact: the loop pauses only when input is zero or Value equals 0 or 1
        // exactly.
        if (controller.Mouse.x == 0 || Value.Value == 0 || Value.Value == 1)
        {
            PauseAudioLoop();
        }
        else
        {
            PlayAudioLoop();

            if (_triggerInterval > 0)
            {
                PlayIntervalAudio();
            }
            else
            {
                PlayAudioSingle();
            }
        }

        // Refreshes MoveAxis and the player angle on every call. With angle-based inversion this
        // also reselects the crosshair arrow.
        CheckMoveAxis(out var angleToPlayer);
        
        if (ReInput.controllers.GetLastActiveController().type != ControllerType.Joystick)
        {
            // A horizontal axis means the angle lies inside the base window, so vertical mouse
            // motion turns the valve, negated when _swapAxes is set.
            if (_invertAxisBasedOnPlayerAngle && MoveAxis == MoveAxis.Horizontal)
            {
                var mouseValue = _swapAxes 
                    ? -controller.Mouse.y 
                    : controller.Mouse.y;
                
                Value += mouseValue * _controllerSensitivity / _workingRangeAngle;
            }
            else
            {
                // Example with the window 90–180: angle 45 gives -1, so Value grows by mouse x
                // times sensitivity over range. Angle 135 gives 1, so the mouse x sign is negated.
                int invert = angleToPlayer < MinInvertForwardAngleThreshold || 
                             angleToPlayer > MaxInvertForwardAngleThreshold
                    ? -1 
                    : 1;
                
                Value += -controller.Mouse.x * _controllerSensitivity * invert / _workingRangeAngle;
            }
        }
        else
        {
            // The gamepad path uses the rotation speed multiplier instead of the sensitivity.
            if (_invertAxisBasedOnPlayerAngle && MoveAxis == MoveAxis.Horizontal)
            {
                var mouseValue = _swapAxes 
                    ? -controller.Mouse.y 
                    : controller.Mouse.y;
                
                Value += mouseValue * _movementSettings.GamepadRotationSpeedMultiplier / _workingRangeAngle;
            }
            else
            {
                int invert = angleToPlayer < MinInvertForwardAngleThreshold || 
                             angleToPlayer > MaxInvertForwardAngleThreshold
                    ? -1 
                    : 1;
                
                Value += -controller.Mouse.x * _movementSettings.GamepadRotationSpeedMultiplier * invert / _workingRangeAngle;
            }
        }

        UpdateElement();
    }

    public override void UpdateElement()
    {
        if (_controllerTransform != null)
        {
            var localRotation = _controllerTransform.localRotation;
            
            // Only the chosen axis is set from Value, negated. The other two are read back from
            // the current Euler angles, and an unknown axis leaves the rotation unchanged.
            localRotation = _rotateAxis switch
            {
                Axis.X => Quaternion.Euler(-_workingRangeAngle * Value.Value,
                    localRotation.eulerAngles.y, localRotation.eulerAngles.z),
                Axis.Y => Quaternion.Euler(localRotation.eulerAngles.x,
                    -_workingRangeAngle * Value.Value, localRotation.eulerAngles.z),
                Axis.Z => Quaternion.Euler(localRotation.eulerAngles.x, localRotation.eulerAngles.y,
                    -_workingRangeAngle * Value.Value),
                _ => localRotation
            };
            
            _controllerTransform.localRotation = localRotation;
        }

        OnChangeValue?.Invoke();
    }

    public override void ChangeValue(float value, bool changeOverTime = false, bool isFirstMove = false)
    {
        // Valves that return to start and valves with a constant value ignore value changes.
        if (_backToPosition)
        {
            return;
        }

        if (_constantValue)
        {
            return;
        }

        base.ChangeValue(value, changeOverTime);
    }
    
    protected override void SetCrosshairArrows()
    {
        if (_invertAxisBasedOnPlayerAngle)
        {
            return;
        }
        
        _crosshairManager.ActiveCrosshairArrow(CrosshairArrowType.Horizontal);
    }
    
    public override void StopUse()
    {
        base.StopUse();
        
        // The loop is stopped here, not just paused, before any return movement starts.
        StopAudioLoop();

        // Returning to start takes precedence over moving to the closest step.
        if (_backToPosition)
        {
            BackToStartPosition();
        }
        else if (_hasSteps)
        {
            MoveToClosestStep();
        }

    }

    private void PlayAudioLoop()
    {
        if (_justIntervalAudio)
        {
            return;
        }

        ((IPlayAudio)this).PlayAudio(_audioPlayer, _audioSourceLoop, _audioStorageLoop, false);

        if (!_needExtraAudioSource)
        {
            return;
        }

        ((IPlayAudio)this).PlayAudio(_audioPlayerLoopExtra, _audioSourceLoopExtra, _audioStorageLoopExtra, false);
    }

    private void PlayIntervalAudio()
    {
        // Both interval and one-shot audio need _intervalAudio.
        if (!_intervalAudio)
        {
            return;
        }

        ((IPlayAudio)this).PlayIntervalAudio(_triggerInterval, _audioPlayerInterval, _audioSourceInterval, _audioStorageInterval);

        if (!_needExtraAudioSource)
        {
            return;
        }

        ((IPlayAudio)this).PlayIntervalAudio(_triggerInterval, _audioPlayerIntervalExtra, _audioSourceIntervalExtra,
            _audioStorageIntervalExtra);
    }

    /// <summary>
    /// Plays the interval clip set once. It is used when _triggerInterval is zero or less.
    /// </summary>
    private void PlayAudioSingle()
    {
        if (!_intervalAudio)
        {
            return;
        }

        ((IPlayAudio)this).PlayAudio(_audioPlayerInterval, _audioSourceInterval, _audioStorageInterval, false);

        if (!_needExtraAudioSource)
        {
            return;
        }

        ((IPlayAudio)this).PlayAudio(_audioPlayerIntervalExtra, _audioSourceIntervalExtra, _audioStorageIntervalExtra, false);
    }

    private void PauseAudioLoop()
    {
        ((IPlayAudio)this).PauseAudio(_audioPlayer, _audioSourceLoop);

        if (!_needExtraAudioSource)
        {
            return;
        }

        ((IPlayAudio)this).PauseAudio(_audioPlayerLoopExtra, _audioSourceLoopExtra);
    }

    private void StopAudioLoop()
    {
        ((IPlayAudio)this).StopAudio(_audioPlayer, _audioSourceLoop);

        if (!_needExtraAudioSource)
        {
            return;
        }

        ((IPlayAudio)this).StopAudio(_audioPlayerLoopExtra, _audioSourceLoopExtra);
    }
    
    public override bool CanBeInteractedWith(out HashSet<FailureReason> failureReasons, ServiceLocator caller = null,
        ServiceLocator itemInHand = null, ServiceLocator itemInInteraction = null)
    {
        // The base result is ignored; the reasons it adds are kept and checked below.
        base.CanBeInteractedWith(out failureReasons, caller, itemInHand, itemInInteraction);
        
        if (!_usableWhenMachineIsWorking)
        {
            // With no machine linked, this returns true even if the base call added reasons.
            if (_machine == null)
            {
                return true;
            }
            
            if (_machine.IsWorking)
            {
                // A running machine blocks use only when the valve is not allowed to be used while
                // the machine works.
                failureReasons.Add(FailureReason.IsWorking);
            }
        }
        
        return failureReasons.Count == 0;
    }
}
