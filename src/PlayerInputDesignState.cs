/// <summary>
/// The player works in a design editor: it stays in place while move and look input steer the
/// editor. The state lasts only while a blocker holds the player.
/// </summary>
public class PlayerInputDesignState : PlayerState
{
    public PlayerInputDesignState(PlayerStateMachine stateMachine) : base(stateMachine)
    {
    }

    public override void Update()
    {
        if (!_stateMachine.IsInputBlocked)
            _stateMachine.SwitchState(new PlayerMoveState(_stateMachine));
    }
}
