/// <summary>
/// Coal fuel ingredient that adds nothing to IngredientFuel's behaviour.
/// </summary>
public class IngredientCoal : IngredientFuel
{
}
