using System;

/// <summary>
/// The ingredient an action made, such as a recipe's product.
/// </summary>
[Serializable]
public class IngredientParametersActionStatData : AActionStatData
{
    public IngredientParameters IngredientParameters;

    public IngredientParametersActionStatData(IngredientParameters ingredientParameters)
    {
        IngredientParameters = ingredientParameters;
    }
}
