/// <summary>
/// Pathfinding node tags, from BasicGround at 0 to Jump at 4.
/// </summary>
public enum PathFindingNodeTags
{
    BasicGround = 0,
    ClosedDoor = 1,
    ClosedPetDoor = 2,
    OpenedPetDoor = 3,
    Jump = 4
}
