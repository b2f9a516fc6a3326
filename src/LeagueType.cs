/// <summary>
/// League tiers, numbered implicitly from 0 to 2 in declaration order.
/// </summary>
public enum LeagueType
{
    Regional,
    National,
    World
}
