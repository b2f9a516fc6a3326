/// <summary>
/// How many decimal places a shown number keeps.
/// </summary>
public enum DecimalPlaces
{
    Zero = 0,
    One = 1,
    Two = 2
}
