/// <summary>
/// One mode of the player's input (walking, operating a control, reading the book, designing),
/// run by the PlayerStateMachine while it is current.
/// </summary>
public abstract class PlayerState
{
    protected readonly PlayerStateMachine _stateMachine;

    protected PlayerState(PlayerStateMachine stateMachine)
    {
        _stateMachine = stateMachine;
    }

    public virtual void Enter()
    {
    }

    /// <summary>
    /// Runs each frame while the state is current.
    /// </summary>
    public virtual void Update()
    {
    }

    public virtual void Exit()
    {
    }
}
