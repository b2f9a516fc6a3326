/*
 * Pairs a typed ReferenceValue with a TriggerType, and the non-generic base lets callers read the
 * current value as object without knowing T.
 */
using System;

public abstract class TriggerReferenceValue
{
    public TriggerType TriggerType { get; protected set; }
    public abstract object GetReferenceValue();
}

public class TriggerReferenceValue<T> : TriggerReferenceValue where T : IComparable<T>
{
    public ReferenceValue<T> ReferenceValue { get; }

    public TriggerReferenceValue(TriggerType triggerType, ReferenceValue<T> referenceValue)
    {
        TriggerType = triggerType;
        ReferenceValue = referenceValue;
    }

    public override object GetReferenceValue()
    {
        // Value types are boxed here.
        return ReferenceValue.Value;
    }
}
