/// <summary>
/// Package shapes in declaration order: Rectangle is 0 and Square is 1.
/// </summary>
public enum PackageType
{
    Rectangle,
    Square
}
