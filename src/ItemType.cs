/// <summary>
/// Item kinds with explicit values from 0 to 10, with None as 0.
/// </summary>
public enum ItemType
{
    None = 0,
    Decoration = 1,
    EmptyHand = 2,
    Fuel = 3,
    Cocoa = 4,
    Sugar = 5,
    Milk = 6,
    Butter = 7,
    Salt = 8,
    LemonZest = 9,
    Disk = 10,
}
