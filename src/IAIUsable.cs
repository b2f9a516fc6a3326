/*
 * Lets an AI-usable component expose one value to the AI. The value is either a ReferenceValue
 * used as given, or one built from a ClampedValue and kept in sync through that value's change
 * event. Each connect first runs DisconnectValue, whose stored callback removes the event handler,
 * so an earlier source stops feeding ValueForAI.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public interface IAIUsable : IServiceLocatorComponent
{
    bool IsUsableByAI { get; set; }
    bool IsControllableByAI { get; set; }
    bool HasAdditionalOperations { get; set; }
    bool ClampRangeToCurrentValue { get; set; }
    List<AdditionalOperation> AdditionalOperations { get; set; }
    ReferenceValue ValueForAI { get; set; }
    Action OnDisconnectValue { get; set; }
    void RegisterUsableItem();
    void UnregisterUsableItem();
    public void ConnectValue(ClampedValue value)
    {
        if(value == null) return;
        DisconnectValue();
        ValueForAI = new ReferenceValue<float>(value.Value, isLimited: true, min: value.MinValue,
            max: ClampRangeToCurrentValue ? value.Value : value.MaxValue);
        value.OnValueChanged += ValueForAI.SetValue;
        OnDisconnectValue = () => { value.OnValueChanged -= ValueForAI.SetValue; };
    }
    /// <summary>
    /// The implementer must be a MonoBehaviour, since the cast result is dereferenced.
    /// </summary>
    public Transform GetTransform() => (this as MonoBehaviour).transform;
    public void ConnectValue(ReferenceValue value)
    {
        if(value == null) return;

        DisconnectValue();
        ValueForAI = value;
    }

    public void DisconnectValue()
    {
        OnDisconnectValue?.Invoke();
        OnDisconnectValue = null;
        ValueForAI = null;
    }

    /// <summary>
    /// This mirrors the max chosen in ConnectValue: with ClampRangeToCurrentValue the current value
    /// stands in for the max.
    /// </summary>
    public object GetMaxValue() => ClampRangeToCurrentValue ? ValueForAI?.GetValue() : ValueForAI?.GetMax();
    public object GetMinValue() => ValueForAI?.GetMin();
    public object GetValue() => ValueForAI?.GetValue();
}
