/// <summary>
/// How a final product calculator compares the product with the order.
/// </summary>
public enum FinalProductCalculationComparisonMode
{
    WeightBased,
    TypeBased
}
