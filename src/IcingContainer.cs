/// <summary>
/// Ingredient container that the icing machine takes its icing from.
/// </summary>
public class IcingContainer : IngredientContainer
{
}
