/*
 * Default behavior for objects driven by a ManualController. StartUsing binds the controller,
 * makes the Rigidbody kinematic and shows the bounds collider. Each Update moves Progress by the
 * controller's ProgressValue and reports the normalized result back, and StopUsing restores the
 * physics and hides the bounds. Heatable objects with the stir-and-keep-temperature mechanic count
 * progress down and raise a burn-cleared event at the minimum. A separate coroutine moves
 * ObjectToFollow on a circle whose angle UpdateObjectToFollow advances.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public interface IControllableManually : IInteractable
{
    public ManualController ManualController { get; set; }
    public ClampedValue Progress { get; set; }
    public AnimationsContainer AnimationsContainer { get; set; }
    public Transform AnimationTarget { get; set; }
    public Transform ObjectToFollow { get; set; }
    public Vector2 RotationRange { get; set; }
    public float ObjectToFollowAngle { get; set; }
    public float ObjectToFollowRadius { get; set; }
    public Coroutine ControlObjectCoroutine { get; set; }
    public Collider ManualControllerBounds { get; set; }
    public Rigidbody Rigidbody { get; set; }
    public ObbeRelLogger.Logger Logger { get; set; }

    public bool ControllableManuallyIsKinematicOnStart { get; set; }

    public void AdditionalOperationsDuringUpdate();
    public void AdditionalOperationsOnStartUsing();
    public void AdditionalOperationsOnStopUsing();

    public void UpdateProgress(ManualController manualController)
    {
    }

    public void Update()
    {
        // Without a bound controller nothing moves; the error is only logged when a Logger is set.
        if(ManualController == null)
        {
            if(Logger != null) Logger.Log(LogType.Error, "IControllableManually", this, $"Manual controller is null in {this}");
            return;
        }
        if(Progress == null)
        {
            // A missing Progress is replaced by a new ClampedValue(0, 100, 0), the same default
            // that StartUsing uses.
            Progress = new ClampedValue(0, 100, 0);
            Logger?.Log(LogType.Warning, "IControllableManually", this, $"Progress is null in {this}. Creating new ClampedValue");
        }

        IHeatable _heatableThis = this as IHeatable;
        if(_heatableThis != null && _heatableThis.StirAndKeepTemperatureMechanic)
        {
            // Stirring wears burn progress down. Once it is at or below the minimum, the
            // burn-cleared event fires on every call that stays there.
            Progress -= ManualController.ProgressValue;
            if(Progress.Value <= Progress.MinValue) _heatableThis.OnBurnProgressCleared?.Invoke();
        }
        else Progress += ManualController.ProgressValue;

        // The controller gets the normalized progress so its own state follows this object's
        // progress.
        ManualController.ChangeValue(Progress.NormalizedValue());
        AdditionalOperationsDuringUpdate();
    }

    public void ResetProgress()
    {
        IHeatable _heatableThis = this as IHeatable;
        // Stir-mechanic objects keep their progress, since for them it is burn state rather than
        // work done.
        if(_heatableThis != null && _heatableThis.StirAndKeepTemperatureMechanic) return;
        Progress.Value = 0;
    }

    public void StartUsing(ManualController controller)
    {
        if(Rigidbody != null)
        {
            // Saves the original flag so StopUsing can restore it. A second StartUsing before
            // StopUsing saves the already forced true value instead.
            ControllableManuallyIsKinematicOnStart = Rigidbody.isKinematic;
            Rigidbody.isKinematic = true;
        }

        if(ManualControllerBounds != null) ManualControllerBounds.gameObject.SetActive(true);
        if(Progress == null)
        {
            Progress = new ClampedValue(0, 100, 0);
            Logger?.Log(LogType.Warning, "IControllableManually", this, $"Progress is null in {this}. Creating new ClampedValue");
        }
        // With a null controller the Rigidbody and bounds changes still apply, but nothing is
        // bound, so Update only logs.
        if(controller == null) return;

        ManualController = controller;
        ManualController.SetControllableManually(this);
        // isFirstMove marks the first value sent after binding.
        ManualController.ChangeValue(Progress.NormalizedValue(), isFirstMove: true);
        AdditionalOperationsOnStartUsing();
    }

    public void UpdateObjectToFollow(float value)
    {
        if(ObjectToFollow == null) return;
        // The angle is read by Mathf.Sin and Mathf.Cos in ControlObject, so it is in radians.
        ObjectToFollowAngle += value;
    }

    public IEnumerator ControlObject()
    {
        if(ObjectToFollow == null) yield break;

        // Captured once, so the circle stays centred on the position at coroutine start even as
        // the object moves.
        Vector3 startPosition = ObjectToFollow.localPosition;

        while(true)
        {
            // Sine drives x and cosine drives z: angle 0 places the object radius units along +z,
            // and angle pi/2 along +x. Y is left as it is, and the loop never ends by itself.
            float _xPos = Mathf.Sin(ObjectToFollowAngle) * ObjectToFollowRadius;
            float _zPos = Mathf.Cos(ObjectToFollowAngle) * ObjectToFollowRadius;
            ObjectToFollow.localPosition = new Vector3(startPosition.x + _xPos, ObjectToFollow.localPosition.y, startPosition.z + _zPos);
            yield return null;
        }
    }

    public Transform SetAnimationTargetFor(ItemData data)
    {
        if(AnimationsContainer.TargetForAnimation == null || AnimationsContainer.TargetForAnimation.Count <= 0) return null;
        else
        {
            foreach(TargetsForAnimation animationPart in AnimationsContainer.TargetForAnimation)
            {
                // The first matching entry wins, so list order decides. An entry whose item Id is
                // "All" matches any item data.
                if(animationPart.item == data || animationPart.item.Id == "All")
                {
                    AnimationTarget = animationPart.target;
                    return animationPart.target;
                }
            }
        }
        return null;
    }

    public void OnReady() { }

    public void StopUsing()
    {
        if(ManualControllerBounds != null) ManualControllerBounds.gameObject.SetActive(false);
        if(Rigidbody != null) Rigidbody.isKinematic = ControllableManuallyIsKinematicOnStart;
        AdditionalOperationsOnStopUsing();
    }
    public void PlayOptionalAnimation(MachineElementController controller = null) { }
    /// <summary>
    /// These objects take no machine controller: both checks return false.
    /// </summary>
    public bool CheckController(MachineElementController controller, ServiceLocator caller = null) => false;
    public bool UseController(MachineElementController controller, ServiceLocator caller = null) => false;
}
