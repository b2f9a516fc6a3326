/// <summary>
/// Kind of finished product a form makes and an order asks for.
/// </summary>
public enum FinalProductType
{
    None = 0,
    ChocolateBar = 1
}
