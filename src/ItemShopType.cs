/// <summary>
/// Shop categories, with All as 0 followed by three specific types.
/// </summary>
public enum ItemShopType
{
    All=0,
    Decoration=1,
    Ingredient=2,
    Tool=3
}
