/*
 * Chocolate ingredient that carries its chocolate type, three flags (tempered, crystallized,
 * suitable for filling) and a value list keyed by temperature type. The temperature properties
 * read min/max pairs from that list. During parameter setup it adds the type and the three flags
 * to the shared IngredientParameters after the base hook has run.
 */
using UnityEngine;

public class IngredientChocolate : Ingredient
{
    [SerializeField] private ChocolateType _chocolateType;
    [SerializeField] private bool _isCrystallized;
    [SerializeField] private bool _isTempered;
    [SerializeField] private bool _isSuitableForFilling;
    [SerializeField] private EnumValueList<TemperatureType, float> _temperatures;


    public ChocolateType ChocolateType => _chocolateType;
    public bool IsCrystallized => _isCrystallized;
    public bool IsTempered => _isTempered;
    public bool IsSuitableForFilling => _isSuitableForFilling;
    public (float min, float max) WorkingTemperature => _temperatures.GetMinMax(TemperatureType.Working);
    public (float min, float max) TemperingTemperature => _temperatures.GetMinMax(TemperatureType.Tempering);
    public (float min, float max) CrystallizationTemperature => _temperatures.GetMinMax(TemperatureType.Crystallization);

    public EnumValueList<TemperatureType, float> Temperatures => _temperatures;


    protected override void SetIngredientParameters(IngredientParameters parameters)
    {
        base.SetIngredientParameters(parameters);

        // The temperatures are not added as parameters, so they can only be reached through the
        // properties above.
        parameters.AddParameter<ChocolateType>(ParameterType.ChocolateType, _chocolateType);
        parameters.AddParameter<bool>(ParameterType.IsTempered, _isTempered);
        parameters.AddParameter<bool>(ParameterType.IsCrystallized, _isCrystallized);
        parameters.AddParameter<bool>(ParameterType.IsSuitableForFilling, _isSuitableForFilling);

    }
}
