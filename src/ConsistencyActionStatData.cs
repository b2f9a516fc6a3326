using System;

/// <summary>
/// An ingredient ground to a consistency.
/// </summary>
[Serializable]
public class ConsistencyActionStatData : AActionStatData
{
    public IngredientType Ingredient;
    public Consistency Consistency;

    public ConsistencyActionStatData(IngredientType ingredient, Consistency consistency)
    {
        Ingredient = ingredient;
        Consistency = consistency;
    }
}
