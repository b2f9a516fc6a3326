/// <summary>
/// Serializable snapshot of a fuel ingredient. It holds the general ingredient save data by
/// reference, plus the calories left, calories per unit, combustion waste and energy output that
/// IngredientFuel.CollectSaveData fills in.
/// </summary>
[System.Serializable]
public class IngredientFuelSaveData
{
    [UnityEngine.SerializeReference] public IngredientSaveData IngredientSaveData;
    public int CaloricAmount;
    public int CaloricModifier;
    public int CombustionWaste;
    public float EnergyOutput;

    public IngredientFuelSaveData(IngredientSaveData ingredientSaveData, int caloricAmount, int caloricModifier, int combustionWaste, float energyOutput)
    {
        IngredientSaveData = ingredientSaveData;
        CaloricAmount = caloricAmount;
        CaloricModifier = caloricModifier;
        CombustionWaste = combustionWaste;
        EnergyOutput = energyOutput;
    }
}
