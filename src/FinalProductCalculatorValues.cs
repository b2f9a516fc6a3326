/*
 * Holds inspector-set settings for working out a final product: a float weight for each chocolate
 * type and each ingredient use type, a comparison mode, and a quantity multiplier that defaults to
 * 2. All of them are exposed read-only.
 */
using System;
using UnityEngine;

[Serializable]
public class FinalProductCalculatorValues
{
    [SerializeField] private EnumValueList<ChocolateType, float> _valueForChocolateType;
    [SerializeField] private EnumValueList<IngredientUseType, float> _valueForUseType;
    [SerializeField] private FinalProductCalculationComparisonMode _comparisonMode;
    [SerializeField] private int _quantitiyMultiplier = 2;

    public EnumValueList<ChocolateType, float> ValueForChocolateType => _valueForChocolateType;
    public EnumValueList<IngredientUseType, float> ValueForUseType => _valueForUseType;
    public FinalProductCalculationComparisonMode ComparisonMode => _comparisonMode;
    public int QuantitiyMultiplier => _quantitiyMultiplier;
    /// <summary>
    /// Each flag is true only for its own mode, so a mode that is neither of these two values makes
    /// both flags false.
    /// </summary>
    public bool IsWeightBased => _comparisonMode == FinalProductCalculationComparisonMode.WeightBased;
    public bool IsTypeBased => _comparisonMode == FinalProductCalculationComparisonMode.TypeBased;
}
