/*
 * Unlocks for ingredient stat data of the configured ingredient type. When _chocolateType is not
 * None, the data must also carry a chocolate-type parameter whose value matches it.
 */
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "Steam Achievement", menuName = "ScriptableObjects/Achievement/Steam Achievement Liquid Chocolate")]
public class SteamAchievementLiquidChocolate : Achievement
{
    [SerializeField] private IngredientType _ingredient;
    [SerializeField] private ChocolateType _chocolateType;

    public override bool TryPerform(ActionStat executedActionStat, AActionStatData statData = null)
    {
        if (!base.TryPerform(executedActionStat))
            return false;

        if (statData is not IngredientParametersActionStatData stat)
            return false;

        if (stat.IngredientParameters.Type != _ingredient)
            return false;

        // None accepts any chocolate. Otherwise only the first parameter of type ChocolateType is
        // compared.
        if (_chocolateType != ChocolateType.None)
            if (stat.IngredientParameters.Parameters.FirstOrDefault(parameter => parameter.Type == ParameterType.ChocolateType).GetValue() != _chocolateType)
                return false;

        _steamCommunicator.SetAchievement(_steamName);

        return true;
    }
}
