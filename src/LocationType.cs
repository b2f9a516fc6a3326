/// <summary>
/// Location kinds, from None at 0 to Closet at 7.
/// </summary>
public enum LocationType
{
    None = 0,
    Office = 1,
    Storage = 2,
    Warehouse = 3,
    ProductionHall = 4,
    BoilerRoom = 5,
    Balcony=6,
    Closet = 7
}
