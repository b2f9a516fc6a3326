/// <summary>
/// A local axis that a control rotates or moves along.
/// </summary>
public enum Axis
{
    X = 0,
    Y = 1,
    Z = 2
}
