/// <summary>
/// Nozzle shapes, from None at 0 to WholeShape at 4.
/// </summary>
public enum NozzleShape
{
    None = 0,
    Circle = 1,
    Star = 2,
    Waves = 3,
    WholeShape= 4
}
