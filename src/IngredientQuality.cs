/// <summary>
/// Ingredient quality grades, numbered from 0 (Defective) to 4 (Gourmet).
/// </summary>
public enum IngredientQuality
{
    Defective = 0,
    Basic = 1,
    Refined = 2,
    Artisan = 3,
    Gourmet = 4
}
