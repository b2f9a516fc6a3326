/// <summary>
/// The direction hint shown beside the crosshair while a control is operated.
/// </summary>
public enum CrosshairArrowType
{
    Horizontal = 0,
    Vertical = 1
}
