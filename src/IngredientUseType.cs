/// <summary>
/// Roles an ingredient can take, from None at 0 to Decoration at 7.
/// </summary>
public enum IngredientUseType
{
    None = 0,
    Additive = 1,
    Icing = 2,
    Filling = 3,
    BasicIngredient = 4,
    FinalProduct = 5,
    Waste = 6,
    Decoration = 7
}
