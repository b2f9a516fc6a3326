/// <summary>
/// Temperature types: None is 0, then Working, Tempering and Crystallization are 1 to 3.
/// </summary>
public enum TemperatureType
{
    None = 0,
    Working = 1,
    Tempering = 2,
    Crystallization = 3
}
