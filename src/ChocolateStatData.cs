using System;

/// <summary>
/// A chocolate bar made, by its quality (the IngredientQuality value as an int).
/// </summary>
[Serializable]
public class ChocolateStatData : AActionStatData
{
    public int Quality;

    public ChocolateStatData(IngredientQuality quality)
    {
        Quality = (int)quality;
    }
}
