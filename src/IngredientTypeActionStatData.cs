using System;

/// <summary>
/// An ingredient poured into an item: its type, the item's data Guid and, for chocolate, its
/// chocolate type.
/// </summary>
[Serializable]
public class IngredientTypeActionStatData : AActionStatData
{
    public IngredientType IngredientType;
    public string ItemDataGuid;
    public ChocolateType ChocolateType;

    public IngredientTypeActionStatData(IngredientType ingredientType, string itemDataGuid, ChocolateType chocolateType)
    {
        IngredientType = ingredientType;
        ItemDataGuid = itemDataGuid;
        ChocolateType = chocolateType;
    }
}
