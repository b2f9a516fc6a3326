/// <summary>
/// Outline of a pressed chocolate; design layouts and packages are made for one base shape.
/// </summary>
public enum BaseShape
{
    Rectangle = 0,
    Square = 1,
    Heart = 2
}
