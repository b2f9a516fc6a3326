/// <summary>
/// The robot command an automation runs when its trigger fires.
/// </summary>
public enum AutomationActionType
{
    None = 0,
    TakeItemToLocation = 1,
    UseItemOnItem = 2,
    UseMachine = 3,
    UseDockingStation = 4
}
