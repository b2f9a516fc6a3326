/*
 * Holds one automation's setup: a name that starts as the NewAutomation translation key, a trigger
 * observer, an action type and its parameters. Readers see the Parameters array, while the add,
 * remove and clear methods edit the _parameters list.
 */
using System.Collections.Generic;
using System.Linq;

public class AutomationConfig
{
    public string Name;
    
    private readonly List<IParameter> _parameters = new();

    public ITriggerObserver TriggerObserver;

    public AutomationActionType ActionType;

    public IParameter[] Parameters;
    
    public AutomationConfig(ITriggerObserver triggerObserver, AutomationActionType actionType,
        params IParameter[] parameters)
    {
        Name = TranslationKeys.NewAutomation;
        TriggerObserver = triggerObserver;
        ActionType = actionType;
        Parameters = parameters;
    }
    

    public void SetTriggerObserver(ITriggerObserver triggerObserver)
    {
        TriggerObserver = triggerObserver;
    }

    public void SetActionType(AutomationActionType actionType)
    {
        ActionType = actionType;
    }

    public void AddParameter(IParameter parameter)
    {
        _parameters.Add(parameter);
        // A new array is built after each change, so an array taken earlier keeps its old
        // contents.
        Parameters = _parameters.ToArray();
    }

    public void RemoveParameter(IParameter parameter)
    {
        _parameters.Remove(parameter);
        Parameters = _parameters.ToArray();
    }

    public void ClearParameter()
    {
        _parameters.Clear();
        Parameters = _parameters.ToArray();
    }
}
