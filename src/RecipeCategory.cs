/// <summary>
/// Recipe categories with All first at 0, numbered implicitly up to 4.
/// </summary>
public enum RecipeCategory
{
    All,
    Chocolate,
    Filling,
    Icing,
    Other
}
