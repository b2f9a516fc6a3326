/// <summary>
/// Marks an object that holds ingredients.
/// </summary>
public interface IIngredients
{
}
