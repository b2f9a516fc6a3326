/// <summary>
/// Trigger kinds, from None at 0 to WorkingStatus at 3.
/// </summary>
public enum TriggerType
{
    None = 0,
    CurrentAmount = 1,
    PowerStatus = 2,
    WorkingStatus = 3
}
