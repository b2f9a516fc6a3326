using Rewired;
using UnityEngine;

/// <summary>
/// The player walks and looks around; what it looks at can be interacted with. Nothing moves
/// while the player's input is held by a blocker.
/// </summary>
public class PlayerMoveState : PlayerState
{
    private const float MaxPitch = 85f;

    public PlayerMoveState(PlayerStateMachine stateMachine) : base(stateMachine)
    {
    }

    public override void Update()
    {
        if (_stateMachine.IsInputBlocked || _stateMachine.Controller == null)
            return;

        Look(_stateMachine.Controller.Mouse);
        Walk(_stateMachine.Controller.Movement, _stateMachine.Controller.IsSprinting);
    }

    /// <summary>
    /// Horizontal input turns the player, vertical input tilts the camera; the current angles are
    /// read each time, so a turn made elsewhere is kept.
    /// </summary>
    private void Look(Vector2 input)
    {
        if (input == Vector2.zero)
            return;

        MovementSettingsManager settings = _stateMachine.MovementSettings;
        float speed = settings == null ? 1f
            : ReInput.controllers.GetLastActiveController().type == ControllerType.Joystick
                ? settings.GamepadRotationSpeedMultiplier
                : settings.MouseSensitivity;

        _stateMachine.transform.Rotate(0f, input.x * speed, 0f);

        Transform cameraTransform = _stateMachine.CameraTransform;
        if (cameraTransform == null)
            return;
        float pitch = cameraTransform.localEulerAngles.x;
        if (pitch > 180f)
            pitch -= 360f;
        pitch = Mathf.Clamp(pitch - input.y * speed, -MaxPitch, MaxPitch);
        Vector3 angles = cameraTransform.localEulerAngles;
        cameraTransform.localEulerAngles = new Vector3(pitch, angles.y, angles.z);
    }

    private void Walk(Vector2 input, bool isSprinting)
    {
        GravityCharacterController mover = _stateMachine.Mover;
        if (mover == null || input == Vector2.zero)
            return;

        MovementSettingsManager settings = _stateMachine.MovementSettings;
        float speed = settings == null ? 1f : isSprinting ? settings.SprintSpeed : settings.WalkSpeed;
        Transform player = _stateMachine.transform;
        Vector3 direction = player.right * input.x + player.forward * input.y;
        direction.y = 0f;
        if (direction.sqrMagnitude > 1f)
            direction = direction.normalized;
        mover.Move(direction * speed);
    }
}
