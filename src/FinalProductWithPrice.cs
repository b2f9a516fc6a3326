/*
 * Pairs a final product with the price chosen for it and the ratio of that price to the suggested
 * one. It also holds a drop target that can be set later.
 */
using UnityEngine;

public class FinalProductWithPrice
{
	public FinalProduct FinalProduct { get; }
	public FinalProductDropItemTarget DropTarget { get; set; }
	public int Price { get; }
	public float PriceFactor { get; }

	public FinalProductWithPrice(FinalProduct finalProduct, int suggestedPrice, int selectedPrice)
	{
		FinalProduct = finalProduct;
		Price = selectedPrice;
		PriceFactor = CalculatePriceFactor(selectedPrice, suggestedPrice);
	}

    private static float CalculatePriceFactor(int selectedPrice, int suggestedPrice)
    {
        // Uses float division, so a selected price of 12 against a suggested 10 gives 1.2. A
        // suggested price of 0 gives infinity, or NaN when both prices are 0.
        return (float)selectedPrice / (float)suggestedPrice;
    }
}
