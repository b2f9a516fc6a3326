/// <summary>
/// Coloured sectors of a power barometer, one per PowerLevelStatus and with the same numbers, so a
/// status can be compared with a sector by value.
/// </summary>
public enum BarometerSectorType
{
    None = 0,
    Blue = 1,
    Green = 2,
    Yellow = 3,
    Orange = 4,
    Red = 5
}
