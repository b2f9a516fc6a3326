using UnityEngine;

/// <summary>
/// The player operates a machine control: while the interaction input is held, look input
/// moves the control instead of the camera; releasing it stops using the control.
/// </summary>
public class PlayerMinigameState : PlayerState
{
    private readonly MachineElement _element;

    public PlayerMinigameState(PlayerStateMachine stateMachine, MachineElement element) : base(stateMachine)
    {
        _element = element;
    }

    public override void Enter()
    {
        _element.StartUse();
        _element.OnControllingEntered(_stateMachine.Controller);
    }

    /// <summary>
    /// StopUse hands the player back to its previous state (MachineElementController). A control
    /// that stopped by itself leaves the player walking.
    /// </summary>
    public override void Update()
    {
        if (_element == null || !_element.InUsing)
        {
            _stateMachine.SwitchState(new PlayerMoveState(_stateMachine));
            return;
        }

        if (_stateMachine.Controller == null || !_stateMachine.Controller.IsInteractionHeld)
        {
            _element.StopUse();
            return;
        }

        _element.ControlObject(_stateMachine.Controller);
    }

    public override void Exit()
    {
        if (_element != null)
            _element.OnControllingExited(_stateMachine.Controller);
    }
}
