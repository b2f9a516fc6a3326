/// <summary>
/// Shape types where None is 0 and the later members count up from 1 to 10.
/// </summary>
public enum ShapeType
{
    None=0,
    Current,
    Round,
    Bronze,
    Colorful,
    Silver,
    Tiles,
    GreenTiles,
    Granite,
    Marble,
    Classic
}
