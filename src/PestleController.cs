/*
 * A pestle that drives a Mortar. After the base input handling, it measures how far a sensor
 * transform moved since the last moving frame. That distance starts or stops the mortar's audio
 * and particles and scales the particles by speed. Interaction is refused while the mortar is
 * tilted or moving or no target is resolved; otherwise it defers to the target's own checks.
 */
using System.Collections.Generic;
using BELMETO.VirtualControllers;
using UnityEngine;

public class PestleController : ManualController
{
    [SerializeField]
    private Mortar _mortar;
    [SerializeField]
    private Transform _speedSensor;
    private Vector3 _lastPosition;
    private float _speed;

    public override void CustomAwake()
    {
        base.CustomAwake();

        // Resolves the manual target at awake, so CanBeInteractedWith can check it before the
        // first StartUse.
        SetControllableManually();
    }

    public override void ControlObject(IVirtualController controller)
    {
        base.ControlObject(controller);

        // Stops the effects when there was no input this frame or the sensor has not moved.
        // _lastPosition is not updated on this path.
        if(_input == Vector2.zero || _lastPosition == _speedSensor.transform.position)
        {
            _mortar.StopAudio();
            _mortar.StopParticle();
            _speed = 0f;
            return;
        }

        _mortar.PlayAudio();
        _mortar.PlayParticle();
        var speed = _speedSensor.transform.position - _lastPosition;
        // Speed is in units per second; for example, a 0.02 unit move in a 0.02 s frame gives 1.
        _speed = speed.magnitude / Time.deltaTime;
        _mortar.ModifyMixingParticles(_speed);

        OnChangeValue?.Invoke();
        _lastPosition = _speedSensor.transform.position;
    }

    public override void StartUse()
    {
        base.StartUse();
        _mortar.TurnOnParticleBlockers();
    }

    public override void StopUse()
    {
        base.StopUse();
        // Value is returned to its minimum when use ends.
        Value.Value = Value.MinValue;
        _mortar.TurnOffParticleBlockers();
    }

    public override bool CanBeInteractedWith(out HashSet<FailureReason> reasons, ServiceLocator caller = null, ServiceLocator itemInHand = null,
        ServiceLocator itemInInteraction = null)
    {
        reasons = new HashSet<FailureReason>();

        // A null mortar passes both of these pattern checks.
        if (_mortar is { IsUpright: false })
        {
            reasons.Add(FailureReason.IncorrectRotation);
            return false;
        }

        if (_mortar is { IsMoving: true })
        {
            reasons.Add(FailureReason.IsMoving);
            return false;
        }
        
        if (_controllableManually == null)
        {
            reasons.Add(FailureReason.MissingController);
            return false;
        }

        // reasons is replaced by the set the target reports.
        _controllableManually.CanBeInteractedWith(out reasons);
        return reasons.Count == 0;
    }
}
