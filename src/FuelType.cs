/// <summary>
/// Kind of fuel burnt in the furnace, kept as the FuelType parameter of a fuel ingredient.
/// </summary>
public enum FuelType
{
    None = 0,
    Coal = 1
}
