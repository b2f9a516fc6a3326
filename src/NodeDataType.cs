/// <summary>
/// Node data keys, numbered implicitly from 0 to 13 in declaration order, so inserting a member
/// shifts every later value.
/// </summary>
public enum NodeDataType
{
    Destination,
    RichAI,
    MinInteractionDistance,
    Transform,
    NpcInfo,
    ItemDataContainer,
    InteractionType,
    AITransform,
    Seeker,
    ItemServiceLocator,
    ItemType,
    WarehouseManager,
    AIUpgradeManager,
    AIController
}
