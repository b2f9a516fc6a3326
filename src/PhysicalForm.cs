/// <summary>
/// Physical forms: Solid is 0 and Liquid is 1.
/// </summary>
public enum PhysicalForm
{
    Solid = 0,
    Liquid = 1
}
