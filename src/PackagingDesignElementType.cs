/// <summary>
/// Packaging decor elements, where each DecorN has the value N minus one.
/// </summary>
public enum PackagingDesignElementType
{
    Decor1 = 0,
    Decor2 = 1,
    Decor3 = 2,
    Decor4 = 3,
    Decor5 = 4,
    Decor6 = 5,
    Decor7 = 6
}
