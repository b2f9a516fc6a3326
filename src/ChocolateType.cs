/// <summary>
/// Kind of chocolate, kept as the ChocolateType parameter of a chocolate ingredient.
/// </summary>
public enum ChocolateType
{
    None = 0,
    Bitter = 1,
    Milk = 2,
    White = 3
}
