/*
 * After the base check, this requires ingredient stat data for the configured ingredient type. It
 * then compares the ingredient amount with _amount using the configured comparison, and sets the
 * achievement only when that comparison holds. Unlike the other achievements here, it returns true
 * once the type matches, even if the comparison fails.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Steam Achievement", menuName = "ScriptableObjects/Achievement/Steam Achievement Ingredient Amount")]
public class SteamAchievementIngredientAmount : Achievement
{
    /// <summary>
    /// Defaults to IsGreaterOrEqual; None accepts any amount.
    /// </summary>
    [SerializeField] private ComparisonType Comparison = ComparisonType.IsGreaterOrEqual;
    [SerializeField] private IngredientType _ingredient;
    [SerializeField] private int _amount;

    public override bool TryPerform(ActionStat executedActionStat, AActionStatData statData = null)
    {
        if (!base.TryPerform(executedActionStat))
            return false;

        if (statData is not IngredientParametersActionStatData stat)
            return false;

        if (stat.IngredientParameters.Type != _ingredient)
            return false;

        bool comparisonResult = false;

        // Example: with an amount of 12 and _amount 10, IsGreaterOrEqual gives 12 >= 10, which is
        // true, so the achievement is set. IsLess gives false, so it is not set, yet the method
        // still returns true. A value with no case here also leaves false.
        switch (Comparison)
        {
            case ComparisonType.None:
                comparisonResult = true;
                break;
            case ComparisonType.IsEqual:
                comparisonResult = stat.IngredientParameters.Amount.Value == _amount;
                break;
            case ComparisonType.IsNotEqual:
                comparisonResult = stat.IngredientParameters.Amount.Value != _amount;
                break;
            case ComparisonType.IsLess:
                comparisonResult = stat.IngredientParameters.Amount.Value < _amount;
                break;
            case ComparisonType.IsGreater:
                comparisonResult = stat.IngredientParameters.Amount.Value > _amount;
                break;
            case ComparisonType.IsLessOrEqual:
                comparisonResult = stat.IngredientParameters.Amount.Value <= _amount;
                break;
            case ComparisonType.IsGreaterOrEqual:
                comparisonResult = stat.IngredientParameters.Amount.Value >= _amount;
                break;
        }

        if (comparisonResult)
            _steamCommunicator.SetAchievement(_steamName);

        return true;
    }
}
