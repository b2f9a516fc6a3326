/// <summary>
/// The name of an action as the player reads it, and its priority among the actions offered
/// together.
/// </summary>
public interface IActionTooltip
{
    string ActionName { get; }
    int Priority { get; }
}
