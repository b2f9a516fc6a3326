/*
 * Holds, as inspector-serialized data, a parameter type, a value asset and a list of predicate
 * entries, each exposed through a getter-only property.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AdditionalParameter
{
    [SerializeField] private List<AdditionalParameterPredicate> _predicates;
    [SerializeField] private ParameterType _parameterType;
    [SerializeField] private AdditionalParameterValue _parameterValue;

    public ParameterType ParameterType => _parameterType;
    public AdditionalParameterValue ParameterValue => _parameterValue;
    public List<AdditionalParameterPredicate> Predicates => _predicates;
}
