/// <summary>
/// Power level statuses, from None at 0 to Critical at 5.
/// </summary>
public enum PowerLevelStatus
{
    None = 0,
    Powerless = 1,
    Suboptimal = 2,
    Optimal = 3,
    Overload = 4,
    Critical = 5
}
