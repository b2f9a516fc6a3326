/*
 * Turns AutomationConfig objects into automations that run AI controller actions when a trigger
 * observer fires. Adding goes through TryAddAutomation, which finds the type argument of the
 * TriggerValue parameter and calls AddAutomationWithType<T> by reflection, so the rest runs with
 * that compile-time type. The config's action type then picks a builder. Each builder reads typed
 * parameters, wraps a controller call in a Func<bool>, records an Automation in _automations and
 * asks the config's observer for a Trigger. Removal asks that observer to drop the trigger before
 * the entry leaves the list. Builders do nothing until at least one observer is registered through
 * RegisterTrigger.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class AutomationManager : MonoBehaviour, IServiceLocatorComponent
{
    /// <summary>
    /// Read by every action and condition closure when it runs, and passed to each trigger the
    /// observers create; nothing in this class assigns it.
    /// </summary>
    [ServiceLocatorComponent]
    protected AIController _aiController;

    public List<ITriggerObserver> TriggerObservers => _triggerObservers;
    public ServiceLocator MyServiceLocator { get; set; }

    /// <summary>
    /// Only observers in this list are accepted by AddAutomation; a config whose observer was never
    /// registered gets no trigger.
    /// </summary>
    private List<ITriggerObserver> _triggerObservers = new List<ITriggerObserver>();

    /// <summary>
    /// Holds at most one entry per config, matched with == on Config by every add, remove and edit
    /// path.
    /// </summary>
    private List<Automation> _automations = new List<Automation>();

    public void RegisterTrigger(ITriggerObserver triggerObserver)
    {
        _triggerObservers.Add(triggerObserver);
    }

    /// <summary>
    /// Returns false for a null or already added config, or when no usable TriggerValue parameter
    /// exists. True only means the generic builder was invoked, not that a trigger was created.
    /// </summary>
    public bool AddAutomation(AutomationConfig config)
    {
        if (config == null) return false;
        return TryAddAutomation(config);
    }

    private bool TryAddAutomation(AutomationConfig config)
    {
        Automation existingAutomation =
            _automations.FirstOrDefault(automation => automation.Config == config);
        if (existingAutomation != null) return false;
        

        IParameter[] parameters = config?.Parameters;
        if (parameters == null || parameters.Length <= 0) return false;
        
        // For example, a TriggerValue stored as Parameter<float> yields typeof(float), so
        // AddAutomationWithType<float> runs.
        Type genericType = GetGenericTypeFromParameters(config.Parameters);
        if (genericType == null) return false;
        
        // The lookup uses Public and Instance flags, so AddAutomationWithType must stay a public
        // instance method or adding returns false here.
        MethodInfo addAutomationMethod = GetType().GetMethod(nameof(AddAutomationWithType), BindingFlags.Public | BindingFlags.Instance);
        if (addAutomationMethod == null) return false;
        
        // MakeGenericMethod throws ArgumentException if the found type does not implement
        // IComparable of itself, because of the constraint on AddAutomationWithType.
        addAutomationMethod.MakeGenericMethod(genericType).Invoke(this, new object[] { config });
        return true;
    }
    

    /// <summary>
    /// The duplicate check is repeated because this method is public and can be called without
    /// TryAddAutomation. Action types not named in the switch add nothing.
    /// </summary>
    public void AddAutomationWithType<T>(AutomationConfig config) where T : IComparable<T>
    {
        if (config == null) return;
        Automation existingAutomation =
            _automations.FirstOrDefault(automation => automation.Config == config);
        if (existingAutomation != null) return;

        switch (config.ActionType)
        {
            case AutomationActionType.TakeItemToLocation:
                AddMoveItemToLocationAutomation<T>(config);
                break;
            case AutomationActionType.UseItemOnItem:
                AddUseItemOnItemAutomation<T>(config);
                break;
            case AutomationActionType.UseDockingStation:
                AddUseDockingStationAutomation<T>(config);
                break;
        }
    }
    

    /// <summary>
    /// Returns false when no entry matches or the observer refuses to remove the trigger; in both
    /// cases _automations is left unchanged.
    /// </summary>
    public bool TryRemoveAutomation(AutomationConfig config)
    {
        if (_automations == null || _automations.Count <= 0) return false;
        Automation automationToRemove =
            _automations.FirstOrDefault(automation => automation.Config == config);
        if (automationToRemove == null) return false;
        if (!automationToRemove.Config.TriggerObserver.RemoveTrigger(automationToRemove.Trigger)) return false;
        _automations.Remove(automationToRemove);
        return true;

    }
    
     /// <summary>
     /// Removes and then re-adds the same config object, so edited parameter values inside it are
     /// read again. If re-adding fails, the old automation has already been removed.
     /// </summary>
     public bool EditAutomation(AutomationConfig config)
     {
         if (_automations == null || _automations.Count <= 0) return false;
         if (!TryRemoveAutomation(config)) return false;
         return TryAddAutomation(config);
     }

     /// <summary>
     /// Picks the first TriggerValue parameter and returns its generic argument, or null when none
     /// exists or its type is not built from Parameter&lt;&gt;.
     /// </summary>
     private static Type GetGenericTypeFromParameters(IParameter[] parameters)
    {
        if (parameters == null || parameters.Length <= 0) return null;

        IParameter divisorParameter =
            parameters.FirstOrDefault(parameter => parameter.Type == ParameterType.TriggerValue);
        if (divisorParameter == null) return null;
        
        if (divisorParameter.GetType().GetGenericTypeDefinition() != typeof(Parameter<>)) return null;
        
        return divisorParameter.GetType().GetGenericArguments()[0];
    }

    /// <summary>
    /// Each required parameter must be stored with the exact generic type asked for below. An
    /// ItemType held as Parameter&lt;int&gt;, for instance, fails the cast, and the method returns
    /// silently.
    /// </summary>
    private void AddMoveItemToLocationAutomation<T>(AutomationConfig config) where T : IComparable<T>
    {
        if (_triggerObservers == null || _triggerObservers.Count <= 0) return;
        
        IParameter[] configParameters = config?.Parameters;
        if (configParameters == null || configParameters.Length <= 0) return;
        
        if (!TryGetParameterOfType(config.Parameters, ParameterType.ItemType, out Parameter<ItemType> itemType)) return;
        if (!TryGetParameterOfType(config.Parameters, ParameterType.LocationType, out Parameter<LocationType> locationType)) return;
        if (!TryGetParameterOfType(config.Parameters, ParameterType.TriggerType, out Parameter<TriggerType> triggerType)) return;
        if (!TryGetParameterOfType(config.Parameters, ParameterType.TriggerValue, out Parameter<T> triggerValue)) return;
        if (!TryGetParameterOfType(config.Parameters, ParameterType.ComparisonType, out Parameter<ComparisonType> comparisonType)) return;
        
        // The closure captures the parameter objects rather than their values, so Value is read
        // each time the action runs.
        Func<bool> action = () => _aiController.Actions.TakeItemFromWarehouseAndMoveToLocation(itemType.Value, locationType.Value, true);
        Automation automation = new Automation(config, action);
        _automations.Add(automation);
        
        // The trigger is requested from the config's own observer, which must also be registered
        // in _triggerObservers.
        AddAutomation(config.TriggerObserver, triggerType.Value, triggerValue.Value, action, comparisonType.Value, automation);
    }
    

    private void AddUseItemOnItemAutomation<T>(AutomationConfig config) where T : IComparable<T>
    {
        if (_triggerObservers == null || _triggerObservers.Count <= 0) return;
        
        IParameter[] configParameters = config?.Parameters;
        if (configParameters == null || configParameters.Length <= 0) return;

        if (!TryGetParameterOfType(config.Parameters, ParameterType.ItemType, out Parameter<ItemType> itemType1))
            return;
        if (!TryGetParameterOfType(config.Parameters, ParameterType.ItemServiceLocator, out Parameter<ServiceLocator> itemServiceLocator2)) return;
        if (!TryGetParameterOfType(config.Parameters, ParameterType.ComparisonType, out Parameter<ComparisonType> comparisonType)) return;
        if (!TryGetParameterOfType(config.Parameters, ParameterType.TriggerType, out Parameter<TriggerType> triggerType)) return;
        if (!TryGetParameterOfType(config.Parameters, ParameterType.TriggerValue, out Parameter<T> triggerValue)) return;
        // ValueToPass has to be a Parameter<float>; any other numeric type fails the cast.
        if (!TryGetParameterOfType(config.Parameters, ParameterType.ValueToPass, out Parameter<float> valueToPass)) return;
        
        Func<bool> action = () => _aiController.Actions.TakeItemFromWarehouseAndUseItOnItem(itemType1.Value, itemServiceLocator2.Value, valueToPass.Value, true);
        Automation automation = new Automation(config, action);
        _automations.Add(automation);
        
        AddAutomation(config.TriggerObserver, triggerType.Value, triggerValue.Value, action, comparisonType.Value, automation);
    }

    private void AddUseDockingStationAutomation<T>(AutomationConfig config) where T : IComparable<T>
    {
        if (_triggerObservers == null || _triggerObservers.Count <= 0) return;
        
        IParameter[] configParameters = config?.Parameters;
        if (configParameters == null || configParameters.Length <= 0) return;

        if (!TryGetParameterOfType(config.Parameters, ParameterType.TriggerType, out Parameter<TriggerType> triggerType)) return;
        if (!TryGetParameterOfType(config.Parameters, ParameterType.TriggerValue, out Parameter<T> triggerValue)) return;
        if (!TryGetParameterOfType(config.Parameters, ParameterType.ComparisonType, out Parameter<ComparisonType> comparisonType)) return;
        
        Func<bool> action = () => _aiController.Actions.CallRobotToDockingStation(true);
        // Only this builder supplies a condition. It is handed to the trigger and reads true only
        // while the controller is not in maintenance mode.
        Func<bool> condition = () => !_aiController.IsInMaintenanceMode;
        Automation automation = new Automation(config, action);
        _automations.Add(automation);
        
        AddAutomation(config.TriggerObserver, triggerType.Value, triggerValue.Value, action, comparisonType.Value, automation, condition);
        
    }


    /// <summary>
    /// Uses the first parameter carrying the given tag. The as cast yields null on a type mismatch,
    /// so the method returns false instead of throwing, and a later parameter with the same tag is
    /// never considered.
    /// </summary>
    public static bool TryGetParameterOfType<T>(IParameter[] parameters, ParameterType parameterType, out Parameter<T> value)
    {
        value = null;
        
        if (parameters == null || parameters.Length <= 0) return false;
        
        Parameter<T> parameter =
            parameters.FirstOrDefault(parameter => parameter.Type == parameterType) as Parameter<T>;
        
        if(parameter == null) return false;

        value = parameter;
        return true;

    }
    
    /// <summary>
    /// Returns without setting automation.Trigger when the observer is null or unregistered, when
    /// it does not implement ITriggerObserver&lt;T&gt; for the trigger value's type, or when
    /// AddTrigger returns null.
    /// </summary>
    private void AddAutomation<T>(ITriggerObserver triggerObserver, TriggerType triggerType, T value, Func<bool> action, ComparisonType comparisonType, Automation automation, Func<bool> condition = null)
        where T : IComparable<T>
    {
        if (triggerObserver == null || !_triggerObservers.Contains(triggerObserver)) return;
        ITriggerObserver<T> tObserver = triggerObserver as ITriggerObserver<T>;
        if (tObserver == null) return;
        Trigger t = tObserver.AddTrigger(triggerType, value, action, comparisonType, _aiController, condition);
        if (t == null) return;
        automation.Trigger = t;

    }

    /// <summary>
    /// Pairs a config with its action and the Trigger the observer returned; TryRemoveAutomation
    /// needs that Trigger to unregister it.
    /// </summary>
    [Serializable]
    class Automation
    {
        public AutomationConfig Config { get; }
        public Func<bool> Action { get; }
        public Trigger Trigger { get; set; }

        public Automation(AutomationConfig config, Func<bool> action)
        {
            Config = config;
            Action = action;
        }
    }
}
