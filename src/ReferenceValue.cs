/*
 * Base class whose virtual value, bound and subscription members return null, false or do nothing.
 * Subclasses supply the actual storage.
 */
using System;
using UnityEngine;

[Serializable]
public class ReferenceValue
{
    [SerializeField] protected bool _isClamped = false;

    public bool IsClamped { get { return _isClamped; } }

    public virtual object GetValue() { return null; }
    public virtual object GetMin() { return null; }
    public virtual object GetMax() { return null; }
    public virtual void SetValue(object value) { }
    public virtual void SetValue(float valueOld, float valueNew) { }
    public virtual void SetMin(object value) { }
    public virtual void SetMax(object value) { }

    public ReferenceValue() { }

    /// <summary>
    /// Min and max are copied before the value so that a clamping SetValue override already sees
    /// the copied bounds. These virtual calls dispatch to derived overrides before the derived
    /// constructor body runs.
    /// </summary>
    public ReferenceValue(ReferenceValue referenceValue)
    {
        _isClamped = referenceValue.IsClamped;
        SetMin(referenceValue.GetMin());
        SetMax(referenceValue.GetMax());
        SetValue(referenceValue.GetValue());
    }

    public virtual bool IsOnValueChangedSubscribedTo { get; }
    public virtual bool IsOnMinValueReachedSubscribedTo { get; }
    public virtual bool IsOnMaxValueReachedSubscribedTo { get; }
    public virtual bool IsOnValueDecreasedSubscribedTo { get; }
    public virtual bool IsOnValueIncreasedSubscribedTo { get; }
}
