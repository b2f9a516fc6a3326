/*
 * Holds the automation being edited and links the name field, the trigger panel and the action
 * selector. InitializeEditor switches to an AutomationItem, takes the trigger observers and
 * machines from the managers and reinitializes both panels, which read them back from this editor.
 * OnSaveAutomation clears the config's parameters and rebuilds them from the current panel
 * selections. It then edits the automation in AutomationManager, or adds it if the edit fails.
 * _content is shown only while an automation is being edited.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;

public class AutomationEditor : MonoBehaviour, IServiceLocatorComponent
{
    public ServiceLocator MyServiceLocator { get; set; }

    [ServiceLocatorComponent] private AutomationManager _automationManager;
    [ServiceLocatorComponent] private MachinesManager _machinesManager;
    [ServiceLocatorComponent] private LocationsManager _locationsManager;

    [SerializeField] private TMP_InputField _inputField;
    [SerializeField] private AutomationTriggerObserver _automationTriggerObserver;
    [SerializeField] private AutomationActionSelector _automationActionSelector;
    [SerializeField] private GameObject _content;

    private string _automationName;

    public List<ITriggerObserver> Triggers { get; private set; } = new List<ITriggerObserver>();

    public List<MachineData> Machines { get; private set; } = new List<MachineData>();

    public AutomationItem EditedAutomation { get; private set; }

    public LocationsManager LocationsManager => _locationsManager;

    private void Awake()
    {
        SetContent();
    }

    private void SetContent()
    {
        _content.SetActive(EditedAutomation != null);
    }

    public void InitializeEditor(AutomationItem automation)
    {
        // Re-selecting the item already open keeps the unsaved panel state instead of reloading
        // it.
        if (EditedAutomation == automation)
            return;

        EditedAutomation = automation;
        // Must be set before the panels are initialized below, because AutomationTriggerObserver
        // builds its machine list from Triggers.
        Triggers = _automationManager.TriggerObservers;
        Machines = _machinesManager.Machines;

        SetContent();

        // The name is buffered in _automationName and written to the config only on save.
        _automationName = EditedAutomation.AutomationConfig.Name;
        _inputField.text = _automationName;

        _automationTriggerObserver.Initialize(this);
        _automationActionSelector.Initialize(this);
    }

    public void OnEndEditName()
    {
        _automationName = _inputField.text;
    }

    public void OnDeleteAutomation(AutomationItem automationItem)
    {
        // Clearing the edited item lets SetContent below hide the editor.
        if(EditedAutomation == automationItem)
            EditedAutomation = null;

        // Only configs carrying a TriggerType parameter are removed from the manager;
        // OnSaveAutomation always adds one, so unsaved items are just destroyed.
        if (AutomationManager.TryGetParameterOfType(automationItem.AutomationConfig.Parameters, ParameterType.TriggerType, out Parameter<TriggerType> parameter))
        {
           _automationManager.TryRemoveAutomation(automationItem.AutomationConfig);
        }

        SetContent();

        Destroy(automationItem.gameObject);
    }

    public void OnSaveAutomation()
    {
        if (EditedAutomation == null || EditedAutomation.AutomationConfig == null)
            return;

        // Parameters are rebuilt from scratch, so anything not re-added below is lost.
        EditedAutomation.AutomationConfig.ClearParameter();
        EditedAutomation.AutomationConfig.SetTriggerObserver(_automationTriggerObserver.SelectedTriggerObserver);
        EditedAutomation.AutomationConfig.SetActionType(_automationActionSelector.SelectedActionType);
        EditedAutomation.AutomationConfig.Name = _automationName;

        // Action types not listed here, and UseMachine, add no action parameters.
        switch (_automationActionSelector.SelectedActionType)
        {
            case AutomationActionType.TakeItemToLocation:
                EditedAutomation.AutomationConfig.AddParameter(new Parameter<ItemType>(ParameterType.ItemType, _automationActionSelector.SelectedItemType));
                EditedAutomation.AutomationConfig.AddParameter(new Parameter<LocationType>(ParameterType.LocationType, _automationActionSelector.SelectedLocationType));
                break;
            case AutomationActionType.UseItemOnItem:
                EditedAutomation.AutomationConfig.AddParameter(new Parameter<ItemType>(ParameterType.ItemType, _automationActionSelector.SelectedItemType));
                // Stores the selected machine's service locator rather than the machine component.
                EditedAutomation.AutomationConfig.AddParameter(new Parameter<ServiceLocator>(ParameterType.ItemServiceLocator, _automationActionSelector.SelectedMachineServiceLocator.MyServiceLocator));
                EditedAutomation.AutomationConfig.AddParameter(new Parameter<float>(ParameterType.ValueToPass, _automationActionSelector.SelectedValue()));
                break;
            case AutomationActionType.UseMachine:
                break;
        }

        EditedAutomation.AutomationConfig.AddParameter(new Parameter<TriggerType>(ParameterType.TriggerType, _automationTriggerObserver.SelectedTriggerType));
        // SelectedTrigger is dereferenced here, so a trigger panel must exist before saving.
        EditedAutomation.AutomationConfig.AddParameter(new Parameter<ComparisonType>(ParameterType.ComparisonType, _automationTriggerObserver.SelectedTrigger.SelectedComparisonType));
        // The TriggerValue parameter type follows the concrete panel. For a float panel on an int
        // observer the cast truncates, so a slider at 7.9 is saved as 7.
        if (_automationTriggerObserver.SelectedTrigger is AutomationBoolTrigger boolTrigger)
        {
            EditedAutomation.AutomationConfig.AddParameter(new Parameter<bool>(ParameterType.TriggerValue, boolTrigger.ToggleValue));
        }
        else if (_automationTriggerObserver.SelectedTrigger is AutomationFloatTrigger floatTrigger)
        {
            // A machine's amount is watched as an int, so its trigger value is saved as one.
            if (_automationTriggerObserver.SelectedTriggerType == TriggerType.CurrentAmount && _automationTriggerObserver.SelectedTriggerObserver is ITriggerObserver<int>)
                EditedAutomation.AutomationConfig.AddParameter(new Parameter<int>(ParameterType.TriggerValue, (int)floatTrigger.SliderValue));
            else
                EditedAutomation.AutomationConfig.AddParameter(new Parameter<float>(ParameterType.TriggerValue, floatTrigger.SliderValue));
        }

        // A false result from EditAutomation makes this an add, so the first save registers the
        // config and later saves edit it.
        if (!_automationManager.EditAutomation(EditedAutomation.AutomationConfig))
            _automationManager.AddAutomation(EditedAutomation.AutomationConfig);

        // Refreshes the list entry's label with the saved name.
        EditedAutomation.UpdateAutomationItem();
    }
}
