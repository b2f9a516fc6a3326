/// <summary>
/// Unit kinds: None is 0, Weight is 1 and Temperature is 2.
/// </summary>
public enum UnitType
{
    None = 0,
    Weight = 1,
    Temperature = 2
}
