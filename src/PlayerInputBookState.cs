/// <summary>
/// The player reads the book: it neither walks nor looks around, and the book's input closes
/// it. The state lasts only while a blocker holds the player.
/// </summary>
public class PlayerInputBookState : PlayerState
{
    public PlayerInputBookState(PlayerStateMachine stateMachine) : base(stateMachine)
    {
    }

    public override void Update()
    {
        if (!_stateMachine.IsInputBlocked)
            _stateMachine.SwitchState(new PlayerMoveState(_stateMachine));
    }
}
