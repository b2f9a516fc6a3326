/// <summary>
/// Part of a room that the customization machine restyles; choices name these values exactly.
/// </summary>
public enum CustomizableObjectType
{
    None = 0,
    Wall = 1,
    Floor = 2,
    Ceiling = 3
}
