/// <summary>
/// Rooms with explicit values, where AllRooms at 1 sits beside the single rooms.
/// </summary>
public enum Room
{
    None = 0,
    AllRooms = 1,
    Warehouse = 2,
    ProductionHall = 3,
    TowerWithStairs = 4,
    BoilerRoom = 5,
    Vestibule = 6,
    Hall = 7,
    Room1 = 8,
    Room2 = 9,
    Room3 = 10,
    Office = 11
}
