using BELMETO.VirtualControllers;
using UnityEngine;

/// <summary>
/// Runs the player's current input state each frame. The player starts walking; controls, the
/// book and design editors switch it to their own states and back.
/// </summary>
public class PlayerStateMachine : MonoBehaviour, IServiceLocatorComponent, IAwake, IUpdateable
{
    /// <summary>
    /// The camera pivot that tilts when the player looks up and down.
    /// </summary>
    [SerializeField] private Transform _cameraTransform;

    [ServiceLocatorComponent(isLocal: true)] private IVirtualController _controller;
    [ServiceLocatorComponent(isLocal: true)] private PlayerInputBlocker _inputBlocker;
    [ServiceLocatorComponent(isLocal: true)] private GravityCharacterController _mover;
    [ServiceLocatorComponent] private MovementSettingsManager _movementSettings;

    public ServiceLocator MyServiceLocator { get; set; }
    public bool Enabled => enabled;

    public PlayerState CurrentState { get; private set; }
    /// <summary>
    /// The state the player was in before the current one.
    /// </summary>
    public PlayerState PreviousState { get; private set; }

    public IVirtualController Controller => _controller;
    public GravityCharacterController Mover => _mover;
    public MovementSettingsManager MovementSettings => _movementSettings;
    public Transform CameraTransform => _cameraTransform;
    public bool IsInputBlocked => _inputBlocker != null && ((IBlocker)_inputBlocker).IsBlocked;

    /// <summary>
    /// The first state is set before any CustomStart, so managers starting up see a walking
    /// player.
    /// </summary>
    public void CustomAwake()
    {
        if (CurrentState == null)
            SwitchState(new PlayerMoveState(this));
    }

    public void CustomUpdate()
    {
        CurrentState?.Update();
    }

    /// <summary>
    /// Switching to the current state again does nothing.
    /// </summary>
    public void SwitchState(PlayerState newState)
    {
        if (newState == null || newState == CurrentState)
            return;

        PlayerState oldState = CurrentState;
        oldState?.Exit();
        PreviousState = oldState;
        CurrentState = newState;
        newState.Enter();
    }
}
