using System;

/// <summary>
/// One hold on the player's input: who holds it, the input state the player is in meanwhile
/// (none keeps the current state), and what runs when the hold is released.
/// </summary>
public class InputBlockerSettings
{
    public object Owner { get; }
    public PlayerState State { get; }
    public Action OnCancelAction { get; }

    public InputBlockerSettings(object owner, PlayerState state = null, Action onCancelAction = null)
    {
        Owner = owner;
        State = state;
        OnCancelAction = onCancelAction;
    }
}
