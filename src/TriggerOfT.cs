/*
 * Fires an AI action when a watched value crosses a fixed threshold. The constructor subscribes
 * CheckTrigger to the reference value's change event. On each change, the current value is
 * compared with TriggerValue using the chosen comparison. If it matches and the optional condition
 * passes, the action is queued on the AI controller. Reset toggles the IsTriggered guard, and
 * Dispose removes the subscription.
 */
using System;
using Object = UnityEngine.Object;

public class Trigger<T> : Trigger where T : IComparable<T>
{
    public T TriggerValue { get; }
    public TriggerReferenceValue<T> TriggerReferenceValue { get; }

    public Trigger(TriggerReferenceValue<T> triggerReferenceValue, T triggerValue, Func<bool> triggerAction,
        ComparisonType comparisonType, AIController aiController, Func<bool> triggerCondition = null)
    {
        AIController = aiController;
        TriggerValue = triggerValue;
        TriggerReferenceValue = triggerReferenceValue;
        TriggerAction = triggerAction;
        ComparisonType = comparisonType;
        TriggerCondition = triggerCondition;
        // This runs before the event subscription, so a bool trigger with an ordering comparison
        // throws here and never gets subscribed.
        SetComparisonTypeFlag(ComparisonType);

        TriggerReferenceValue.ReferenceValue.OnValueChanged += CheckTrigger;
    }

    private void SetComparisonTypeFlag(ComparisonType comparisonType)
    {
        if (TriggerValue is bool && comparisonType != ComparisonType.IsEqual &&
            comparisonType != ComparisonType.IsNotEqual)
            throw new ArgumentException(
                "Comparison type for bool value must be IsEqual or IsNotEqual");

        // Exactly one of these flags becomes true, so CheckTrigger evaluates only the chosen
        // comparison.
        _isEqual = comparisonType == ComparisonType.IsEqual;
        _isNotEqual = comparisonType == ComparisonType.IsNotEqual;
        _isLess = comparisonType == ComparisonType.IsLess;
        _isGreater = comparisonType == ComparisonType.IsGreater;
        _isLessOrEqual = comparisonType == ComparisonType.IsLessOrEqual;
        _isGreaterOrEqual = comparisonType == ComparisonType.IsGreaterOrEqual;
    }

    private void CheckTrigger(T value)
    {
        // While IsTriggered is true, changes are ignored until Reset(false) is called.
        if (IsTriggered) return;


        // Ordering comparisons use dynamic, resolved at runtime against T's operators. For
        // example, with IsLess and TriggerValue 10, a value of 9 matches but 10 does not.
        if (_isEqual && TriggerReferenceValue.ReferenceValue.Value.Equals(TriggerValue) ||
            _isNotEqual && !TriggerReferenceValue.ReferenceValue.Value.Equals(TriggerValue) ||
            _isLess && (dynamic)TriggerReferenceValue.ReferenceValue.Value < (dynamic)TriggerValue || _isGreater &&
            (dynamic)TriggerReferenceValue.ReferenceValue.Value > (dynamic)TriggerValue ||
            _isLessOrEqual && (dynamic)TriggerReferenceValue.ReferenceValue.Value <= (dynamic)TriggerValue || _isGreaterOrEqual &&
            (dynamic)TriggerReferenceValue.ReferenceValue.Value >= (dynamic)TriggerValue)
            if (AIController != null)
                if (TriggerCondition == null || TriggerCondition())
                    AIController.AddCreateCommandAction(TriggerAction, this);
    }


    public override void Dispose()
    {
        // Without this, the event source keeps calling CheckTrigger and keeps this trigger
        // reachable.
        TriggerReferenceValue.ReferenceValue.OnValueChanged -= CheckTrigger;
    }

    public override void Reset(bool isTriggered)
    {
        IsTriggered = isTriggered;
    }
}
