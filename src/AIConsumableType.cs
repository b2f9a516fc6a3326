/// <summary>
/// What a consumable gives the robot when used on it.
/// </summary>
public enum AIConsumableType
{
    None,
    Energy
}
