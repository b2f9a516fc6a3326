/*
 * ScriptableObject base whose GetValue returns the stored value boxed as object; the generic
 * subclass serializes one comparable T.
 */
using System;
using UnityEngine;

public abstract class AdditionalParameterValue : ScriptableObject
{
    public abstract object GetValue();
}

public class AdditionalParameterValue<T> : AdditionalParameterValue where T : IComparable
{
    [SerializeField] private T _value;
    public override object GetValue()
    {
        return _value;
    }
}
