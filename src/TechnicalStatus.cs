/// <summary>
/// Technical statuses, from None at 0 to Broken at 4.
/// </summary>
public enum TechnicalStatus
{
    None = 0,
    Operational = 1,
    Damaged = 2,
    Critical = 3,
    Broken = 4
}
