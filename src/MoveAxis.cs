/// <summary>
/// Two movement axes: Vertical is 0 and Horizontal is 1.
/// </summary>
public enum MoveAxis
{
    Vertical = 0,
    Horizontal = 1
}
