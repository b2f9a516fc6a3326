/*
 * Tracks triggers on an object and the values those triggers may watch. Removal disposes a trigger
 * before dropping it from Triggers. The generic variant adds lookup of a trigger by its type,
 * value, action and comparison, and registers watchable ReferenceValues as TriggerReferenceValue
 * entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public interface ITriggerObserver
{
  List<Trigger> Triggers { get; set; }
  List<TriggerReferenceValue> AvailableTriggerTypes { get; set; }
  public bool RemoveTrigger(Trigger trigger)
  {
    if (Triggers == null)
      return false;

    if (!Triggers.Contains(trigger))
      return false;

    trigger.Dispose();
    Triggers.Remove(trigger);

    return true;
  }
}

public interface ITriggerObserver<T> : ITriggerObserver where T : IComparable<T>
{
  Trigger AddTrigger<TValue>(TriggerType triggerType, TValue value, Func<bool> triggerAction, ComparisonType comparisonType, AIController aiController, Func<bool> triggerCondition = null) where TValue : IComparable<TValue>;
  void RegisterToAutomationManager();

  public bool RemoveTrigger<TValue>(TriggerType triggerType, TValue value, Func<bool> triggerAction, ComparisonType comparisonType) where TValue : IComparable<TValue>
  {
    if (Triggers == null)
      return false;

    // The first typed trigger matching all four fields is removed; the action must be an equal
    // delegate under ==.
    var foundTrigger = Triggers.Where(t => t is Trigger<TValue>).Cast<Trigger<TValue>>().ToList().FirstOrDefault(trigger =>
      trigger.TriggerReferenceValue.TriggerType == triggerType &&
      trigger.TriggerValue.Equals(value) &&
      trigger.TriggerAction == triggerAction &&
      trigger.ComparisonType == comparisonType);

    if (foundTrigger == null)
      return false;

    foundTrigger.Dispose();
    Triggers.Remove(foundTrigger);

    return true;
  }

  public void AddTriggerReferenceType(TriggerType triggerType, ReferenceValue<T> referenceValue)
  {
    if (referenceValue == null)
      return;

    // A null or empty list is replaced with a fresh one before the new entry is appended;
    // duplicates are not checked.
    if (AvailableTriggerTypes == null || AvailableTriggerTypes.Count <= 0)
      AvailableTriggerTypes = new List<TriggerReferenceValue>();

    var typeValue = new TriggerReferenceValue<T>(triggerType, referenceValue);
    AvailableTriggerTypes.Add(typeValue);
  }
}
