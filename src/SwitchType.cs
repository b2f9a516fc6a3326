/// <summary>
/// Switch targets, numbered implicitly from 0 (Room) to 6.
/// </summary>
public enum SwitchType
{
    Room,
    Object,
    ColorObject,
    ShapeObject,
    PartOfObject,
    ColorOfPartOfObject,
    ShapeOfPartOfObject
}
