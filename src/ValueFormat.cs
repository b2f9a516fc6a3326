/// <summary>
/// Value formats, from None at 0 to Weight at 5.
/// </summary>
public enum ValueFormat
{
    None=0,
    Number=1,
    Percentage=2,
    Time=3,
    Temperature=4,
    Weight=5
}
