/*
 * Push-pull lever that slides a transform along one local axis. Player input adds to Value.
 * UpdateElement turns Value into an offset from the start position and fires OnChangeValue.
 * TryActivate, subscribed in Start, raises OnActivationValueReached and plays a sound once each
 * time Value climbs to the activation threshold. On release the lever can be tweened back to zero.
 */
using System;
using DG.Tweening;
using BELMETO.VirtualControllers;
using Rewired;
using UnityEngine;
using UnityEngine.Events;

public class PushPullController : MachineElementController
{
    [Range(0.001f, 1)]
    [SerializeField]
    private float _movementRange = 0.1f;
    
    [Range(0.01f, 1)]
    [SerializeField]
    private float _activationValue = 0.9f;
    
    [SerializeField]
    private UnityEvent OnActivationValueReached;
    
    [Space(10)]
    [SerializeField]
    private LeverDirection _direction;

    [SerializeField]
    private bool _canBeHeld;
    
    [SerializeField]
    private Axis _movementAxis;
    
    [SerializeField]
    private AudioPlayer _audioPlayer;
    
    [SerializeField]
    private AudioSource _audioSource;
    
    [SerializeField]
    private AudioStorage _audioStorage;
    
    private Vector3 _startPosition = Vector3.zero;
    private bool _invertValue;
    private bool _isActivated;
    private bool _shouldBeActivated;
    private Tween _returnTween;
    
    private void Start()
    {
        // Subscribed before the null check, so activation still works when there is no transform
        // to move.
        OnChangeValue.AddListener(TryActivate);

        if (_controllerTransform == null)
        {
            return;
        }
        
        // Positions set in UpdateElement are offsets from this captured local position.
        _startPosition = _controllerTransform.localPosition;
    }

    protected override void SetStartParameters()
    {
        Value = new(0, 1, Value.Value);
    }

    protected override void SetCrosshairArrows()
    {
        if (_invertAxisBasedOnPlayerAngle)
        {
            return;
        }
        
        _crosshairManager.ActiveCrosshairArrow(CrosshairArrowType.Vertical);
    }

    public override void ControlObject(IVirtualController controller)
    {
        // Any running return tween is stopped so it doesn't fight new input.
        _returnTween?.Kill();
        
        if (controller.Mouse.y == 0 && !_canBeHeld)
        {
            return;
        }
        
        if (ReInput.controllers.GetLastActiveController().type != ControllerType.Joystick)
        {
            // Example: mouse y 2, sensitivity 0.5 and range 0.1 add 0.1 to Value. The same range
            // factor scales the position offset in UpdateElement.
            Value += controller.Mouse.y * _controllerSensitivity * _movementRange;
        }
        else
        {
            Value += controller.Mouse.y * _controllerSensitivity * _movementSettings.GamepadRotationSpeedMultiplier * _movementRange;
        }

        UpdateElement();
    }

    private void TryActivate()
    {
        // With a threshold of 0.9, Value 0.95 activates. Falling below 0.9 clears _isActivated, so
        // the next climb fires the event and the sound again.
        _shouldBeActivated = Value.Value >= _activationValue;
        
        if (!_shouldBeActivated)
        {
            _isActivated = false;
            
            return;
        }

        // Plays once per crossing of the threshold, like the event.
        if (!_isActivated)
        {
            PlayAudio();
        }
        ActivationValueReached();
    }
    
    private void ActivationValueReached()
    {
        if (_isActivated)
        {
            return;
        }
        
        _isActivated = true;
        OnActivationValueReached?.Invoke();
    }

    public override void UpdateElement()
    {
        if (_controllerTransform != null)
        {
            var position = _controllerTransform.localPosition;
            
            // Example on Z: start z 0, range 0.1 and Value 0.5 give z 0.05. The other two
            // coordinates keep their current values.
            position = _movementAxis switch
            {
                Axis.X => new(
                    _startPosition.x + _movementRange * Value.Value,
                    position.y,
                    position.z),
                
                Axis.Y => new(
                    position.x,
                    _startPosition.y + _movementRange * Value.Value,
                    position.z),
                
                Axis.Z => new(
                    position.x,
                    position.y,
                    _startPosition.z + _movementRange * Value.Value),
                
                _ => throw new IndexOutOfRangeException(),
            };
            
            _controllerTransform.localPosition = position;
        }
        
        // Drives TryActivate through the listener added in Start.
        OnChangeValue?.Invoke();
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
        
        if (_backToPosition)
        {
            BackToStartPosition();
        }
    }

    private void PlayAudio()
    {
        if (_audioPlayer != null && _audioStorage != null && _audioSource != null)
        {
            _audioPlayer.PlayEvent(_audioStorage.GetRandomAudioEventVariant(), _audioSource);
        }
    }
    
    public override void BackToStartPosition()
    {
        // The tween works on this local copy and writes each step back to Value.
        var currentValue = (float)Value;

        _returnTween?.Kill();
        // Tweens to 0 over one second. Each step calls UpdateElement, so TryActivate runs and can
        // reset the activation flag.
        _returnTween = DOTween.To(() => currentValue, x => currentValue = x, 0f, 1)
            .OnUpdate(() =>
            {
                Value.Value = currentValue;
                UpdateElement();
            });
    }

    private enum LeverDirection
    {
        Negative,
        Positive
    }
}
