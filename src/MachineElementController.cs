/*
 * Base class for hand-operated machine controls. StartUseController puts the local player into a
 * minigame state tied to this controller. StartUse then picks the crosshair arrow and may show a
 * value tooltip. CheckMoveAxis takes the angle between the player's and the controller's forward
 * vectors, chooses an axis from it and stores the axis in MoveAxis for subclasses to read while
 * steering. StopUse undoes StartUse: it restores the saved progress-bar flag, clears the arrows,
 * moves the player to an earlier state and hides the tooltip.
 */
using BELMETO.VirtualControllers;
using UnityEngine;

public abstract class MachineElementController : MachineElement
{
    /// <summary>
    /// Angle window in degrees: x and y are the exclusive lower and upper bounds, and an angle
    /// inside them makes the move axis horizontal.
    /// </summary>
    [SerializeField]
    private Vector2 _invertVerticalAndHorizontalAxis = new(80, 120);
    
    [ServiceLocatorComponent] 
    protected ItemInteractionTooltipManager _tooltipManager;
    
    [ServiceLocatorComponent]
    protected MovementSettingsManager _movementSettings;
    
    [ServiceLocatorComponent]
    protected CrosshairManager _crosshairManager;
    
    [SerializeField]
    protected bool _invertAxisBasedOnPlayerAngle;
    
    [SerializeField]
    protected bool _swapAxes;
    
    [SerializeField]
    protected bool _debugPlayerAngle;
    
    protected MoveAxis MoveAxis { get; set; }
    private float MinAngleToAxisChange => _invertVerticalAndHorizontalAxis.x;
    private float MaxAngleToAxisChange => _invertVerticalAndHorizontalAxis.y;

    protected IControllableManually _controllableManually;
    /// <summary>
    /// Copy of _showProgressBar taken in StartUse, because StartUse may turn the flag off for
    /// heatable machines with stirring. StopUse writes the copy back.
    /// </summary>
    protected bool _originalShowProgressBar;

    public override void StartUseController()
    {
        base.StartUseController();

        if (!_playerManager.LocalPlayer.TryGetServiceLocatorComponent<PlayerStateMachine>(
                out PlayerStateMachine playerStateMachine,
                false,
                true))
        {
            return;
        }
        
        playerStateMachine.SwitchState(new PlayerMinigameState(playerStateMachine, this));
    }
    
    public override void StartUse()
    {
        if (_playerManager == null)
        {
            return;
        }
        
        // A repeated StartUse while already in use returns here, so the saved flag is not
        // overwritten with a value StartUse has already changed.
        if (_isInUse)
        {
            return;
        }
        
        base.StartUse();

        SetCrosshairArrows();

        _originalShowProgressBar = _showProgressBar;

        if (_controllableManually is IHeatable { StirAndKeepTemperatureMechanic: true })
        {
            _showProgressBar = false;
        }
        
        if (_showProgressBar)
        {
            _tooltipManager.ShowTooltip(_tooltipPoint,
                new ItemInteractionTooltip(Value));
        }
    }

    protected virtual void SetCrosshairArrows()
    {
        CheckMoveAxis(out _);
    }
    
    protected virtual MoveAxis CheckMoveAxis(out float angleToPlayer)
    {
        angleToPlayer = Vector3.Angle(_playerManager.PlayerTransform.forward, transform.forward);

        if (_debugPlayerAngle)
        {
            Debug.Log($"Angle between player and controller \"{this}\" is {angleToPlayer}");
        }
        
        // The bounds are strict: with the default 80–120, an angle of 100 gives Horizontal, while
        // exactly 80 or 120 gives Vertical.
        MoveAxis = angleToPlayer > MinAngleToAxisChange && angleToPlayer < MaxAngleToAxisChange 
            ? MoveAxis.Horizontal 
            : MoveAxis.Vertical;
        
        if (_invertAxisBasedOnPlayerAngle)
        {
            // The arrow shown is the opposite of the chosen axis.
            _crosshairManager.ActiveCrosshairArrow(MoveAxis == MoveAxis.Vertical
                ? CrosshairArrowType.Horizontal
                : CrosshairArrowType.Vertical);
        }

        return MoveAxis;
    }
    
    public override void StopUse()
    {
        if (_playerManager == null)
        {
            return;
        }
        
        base.StopUse();
        _showProgressBar = _originalShowProgressBar;

        _crosshairManager.DisableArrows();
        
        if (!_playerManager.LocalPlayer.TryGetServiceLocatorComponent<PlayerStateMachine>(
                out PlayerStateMachine playerStateMachine,
                false,
                true))
        {
            return;
        }
        
        // Returning to a minigame state would start a minigame again, so the player goes to plain
        // movement instead. With no previous state, the current state is kept.
        if (playerStateMachine.PreviousState is PlayerMinigameState)
        {
            playerStateMachine.SwitchState(new PlayerMoveState(playerStateMachine));
        }
        else if (playerStateMachine.PreviousState != null)
        {
            playerStateMachine.SwitchState(playerStateMachine.PreviousState);
        }

        // This checks the flag as restored above, not the value StartUse used.
        if (_showProgressBar)
        {
            _tooltipManager.HideTooltip(_tooltipPoint);
        }
    }
}
