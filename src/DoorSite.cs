/// <summary>
/// The side a one-sided door swings to.
/// </summary>
public enum DoorSite
{
    Inside,
    OutSide
}
