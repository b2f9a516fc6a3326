/// <summary>
/// Style group of the design shapes in the chocolate design editor; All shows every group.
/// </summary>
public enum ChocolateDesignShapeType
{
    All = 0,
    Basic = 1,
    Decorative = 2
}
