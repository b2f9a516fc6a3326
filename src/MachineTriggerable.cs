using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// <c>MachineTriggerable</c> is a base class for machines that have a working status and a current amount,
/// and can be triggered when a certain condition is met.
/// </summary>
public class MachineTriggerable : Machine, IAmount, ITriggerObserver<bool>, ITriggerObserver, ITriggerObserver<int>
{
    [field: SerializeField]
    public ReferenceValue<int> Amount { get; set; } = new(0);
    
    /// <summary>
    /// A list of all possible trigger types that can trigger an action in the machine.
    /// </summary>
    public List<TriggerReferenceValue> AvailableTriggerTypes { get; set; } = new();

    /// <summary>
    /// A list of triggers that are currently registered and will be checked for being met.
    /// </summary>
    public List<Trigger> Triggers { get; set; }
    
    public override void CustomAwake()
    {
        base.CustomAwake();
        
        ((ITriggerObserver<bool>)this).AddTriggerReferenceType(TriggerType.WorkingStatus, IsWorking);
        ((ITriggerObserver<int>)this).AddTriggerReferenceType(TriggerType.CurrentAmount, Amount);
        RegisterToAutomationManager();
    }

    /// <summary>
    /// Adds a new trigger to the machine based on the given parameters.
    /// </summary>
    /// <param name="triggerType">Type of the trigger to add.</param>
    /// <param name="value">Value that should be compared.</param>
    /// <param name="triggerAction">Method to be called when the comparison is true.</param>
    /// <param name="comparisonType">Type of comparison to be made.</param>
    /// <param name="triggerCondition">Condition that must be met for the trigger to be executed.</param>
    /// <typeparam name="TValue">Type of the value to be compared.</typeparam>
    /// <returns><see cref="Trigger"/> class instance if a suitable trigger type is found, otherwise null.</returns>
    public Trigger AddTrigger<TValue>(TriggerType triggerType, TValue value, Func<bool> triggerAction, ComparisonType comparisonType,
        AIController aiController, Func<bool> triggerCondition = null) where TValue : IComparable<TValue>
    {
        Triggers ??= new List<Trigger>();

        // Matches both trigger type and value type, so a type mismatch returns null instead of
        // creating a wrongly typed trigger.
        var triggerReferenceValue = AvailableTriggerTypes
            .FirstOrDefault(referenceType => 
                referenceType.TriggerType == triggerType &&
                referenceType.GetReferenceValue() is TValue);
        
        if (triggerReferenceValue == null)
        {
            return null;
        }

        var newTrigger = new Trigger<TValue>(triggerReferenceValue as TriggerReferenceValue<TValue>, value, triggerAction,
            comparisonType, aiController, triggerCondition);
        
        Triggers.Add(newTrigger);
        
        return newTrigger;
    }
    
    /// <summary>
    /// Without an automation manager only a warning is logged and triggers are never evaluated by
    /// it.
    /// </summary>
    public void RegisterToAutomationManager()
    {
        if (_automationManager == null)
        {
            Logger?.Log(LogType.Warning, "Machine Triggerable", this, 
                $"Automation manager is null in {transform.name}");

            return;
        }
        
        _automationManager.RegisterTrigger(this);
    }
}
