/*
 * Serializable entry of a parameter type, a comparison type and a value asset, each behind a
 * getter-only property.
 */
using System;
using System.Collections;
using Sirenix.OdinInspector;
using UnityEngine;

[Serializable]
public class AdditionalParameterPredicate
{
    [SerializeField] private ParameterType _parameterType;
    [SerializeField] private ComparisonType _comparisonType;
    [SerializeField] private AdditionalParameterValue _parameterValue;


    public ParameterType ParameterType => _parameterType;
    public ComparisonType Comparison => _comparisonType;
    public AdditionalParameterValue ParameterValue => _parameterValue;

    /// <summary>
    /// Odin dropdown list pairing display labels with the IsEqual and IsNotEqual comparison values.
    /// </summary>
    private IEnumerable GetComparisonTypeValues = new ValueDropdownList<ComparisonType>()
    {
        {"Is Equal", ComparisonType.IsEqual},
        {"Is Not Equal", ComparisonType.IsNotEqual},
    };
}
