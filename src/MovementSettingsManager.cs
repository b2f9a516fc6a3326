using UnityEngine;

/// <summary>
/// The player's movement and look settings: walking speeds and how far mouse and gamepad input
/// turn the camera or a control.
/// </summary>
public class MovementSettingsManager : MonoBehaviour, IServiceLocatorComponent
{
    [SerializeField] private float _walkSpeed = 2.5f;
    [SerializeField] private float _sprintSpeed = 4.5f;
    [SerializeField] private float _mouseSensitivity = 1f;
    [SerializeField] private float _gamepadRotationSpeedMultiplier = 1f;

    public ServiceLocator MyServiceLocator { get; set; }

    public float WalkSpeed => _walkSpeed;
    public float SprintSpeed => _sprintSpeed;
    /// <summary>
    /// Degrees the camera turns per unit of look input.
    /// </summary>
    public float MouseSensitivity => _mouseSensitivity;
    /// <summary>
    /// Scales stick input where mouse input would use a control's own sensitivity.
    /// </summary>
    public float GamepadRotationSpeedMultiplier => _gamepadRotationSpeedMultiplier;
}
