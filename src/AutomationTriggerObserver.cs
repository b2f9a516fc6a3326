/*
 * Drives the trigger side of the automation editor as a cascade. Initialize fills the machine
 * dropdown, OnMachineChange fills the trigger-type dropdown for the chosen observer, and
 * OnTriggerTypeChange spawns the matching bool or float panel under _content. Each step restores
 * the choice stored in the edited config before calling the next, so reopening an automation shows
 * its saved setup. Dropdown entries are paired with their objects in OptionDataObject lists and
 * resolved by OptionData reference. The editor reads the three Selected fields when saving.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System.Linq;

public class AutomationTriggerObserver : MonoBehaviour
{
    [SerializeField] private Transform _content;

    [SerializeField] private TMP_Dropdown _triggerObservers;
    [SerializeField] private TMP_Dropdown _triggerTypes;

    [SerializeField] private AutomationBoolTrigger _automationBoolTrigger;
    [SerializeField] private AutomationFloatTrigger _automationFloatTrigger;

    private AutomationEditor _automationEditor;

    private List<OptionDataObject<ITriggerObserver>> _triggerObserversOptionsList = new List<OptionDataObject<ITriggerObserver>>();
    private List<OptionDataObject<TriggerReferenceValue>> _triggersReferenceOptionsList = new List<OptionDataObject<TriggerReferenceValue>>();

    /// <summary>
    /// Written by the change handlers; when a lookup fails, they keep their previous values.
    /// </summary>
    public ITriggerObserver SelectedTriggerObserver;
    public TriggerType SelectedTriggerType;
    public AutomationBaseTrigger SelectedTrigger;

    public void Initialize(AutomationEditor automationEditor)
    {
        _automationEditor = automationEditor;

        _triggerObserversOptionsList.Clear();
        _triggerObservers.ClearOptions();

        List<TMP_Dropdown.OptionData> options = new List<TMP_Dropdown.OptionData>();

        foreach (ITriggerObserver triggerObserver in _automationEditor.Triggers)
        {
            TMP_Dropdown.OptionData optionData = new TMP_Dropdown.OptionData();

            // Only MachineTriggerable observers get an entry, so dropdown indices follow
            // _triggerObserversOptionsList, not Triggers.
            if (triggerObserver is MachineTriggerable observer)
            {
                optionData.text = observer.Name;

                OptionDataObject<ITriggerObserver> optionDataObject = new OptionDataObject<ITriggerObserver>(triggerObserver, optionData);

                _triggerObserversOptionsList.Add(optionDataObject);

                options.Add(optionData);
            }
        }

        _triggerObservers.AddOptions(options);

        // The stored observer is matched by reference; without a match the dropdown index is not
        // set here.
        if (_automationEditor.EditedAutomation.AutomationConfig.TriggerObserver != null)
        {
            for (int i = 0; i < _triggerObserversOptionsList.Count; i++)
            {
                if (_triggerObserversOptionsList[i].OptionObject == _automationEditor.EditedAutomation.AutomationConfig.TriggerObserver)
                    _triggerObservers.value = i;
            }
        }

        // Called directly so the cascade runs even if setting the value raised no change event.
        OnMachineChange();
    }

    public void OnMachineChange()
    {
        int selectedIndex = _triggerObservers.value;

        // ?.OptionObject yields null when no pair matches, which is handled below.
        ITriggerObserver triggerObserver = _triggerObserversOptionsList
            .FirstOrDefault(item => 
            item.OptionData == _triggerObservers.options[selectedIndex])
            ?.OptionObject;
   
        if (triggerObserver == null)
        {
            Debug.Log("triggerObserver is null");
            return;
        }

        SelectedTriggerObserver = triggerObserver;

        // Each observer supplies its own trigger types, so this list is rebuilt on every machine
        // change.
        List<TriggerReferenceValue> triggerReferenceValues = triggerObserver.AvailableTriggerTypes;
        List<TMP_Dropdown.OptionData> options = new List<TMP_Dropdown.OptionData>();

        _triggersReferenceOptionsList.Clear();
        _triggerTypes.ClearOptions();

        foreach (TriggerReferenceValue triggerReferenceValue in triggerReferenceValues)
        {
            TMP_Dropdown.OptionData optionData = new TMP_Dropdown.OptionData();
            optionData.text = TranslationKeys.GetTranslation(TranslationKeys.AutomationPrefix, triggerReferenceValue.TriggerType.ToString());

            OptionDataObject<TriggerReferenceValue> optionDataObject = new OptionDataObject<TriggerReferenceValue>(triggerReferenceValue, optionData);

            _triggersReferenceOptionsList.Add(optionDataObject);

            options.Add(optionData);
        }
        _triggerTypes.AddOptions(options);

        // Restores the saved trigger type if the chosen machine offers it; otherwise the index is
        // not set here.
        if (AutomationManager.TryGetParameterOfType(_automationEditor.EditedAutomation.AutomationConfig.Parameters, ParameterType.TriggerType, out Parameter<TriggerType> parameter))
        {
            for (int i = 0; i < _triggersReferenceOptionsList.Count; i++)
            {
                if (_triggersReferenceOptionsList[i].OptionObject.TriggerType == parameter.Value)
                    _triggerTypes.value = i;
            }
        }
        OnTriggerTypeChange();
    }

    public void OnTriggerTypeChange()
    {
        int selectedIndex = _triggerTypes.value;
        TriggerReferenceValue trigger = _triggersReferenceOptionsList
            .FirstOrDefault(item =>
                item.OptionData == _triggerTypes.options[selectedIndex])
            ?.OptionObject;
 
        if (trigger == null)
        {
            Debug.Log("trigger is null");
            return;
        }

        SelectedTriggerType = trigger.TriggerType;
        // The old panel is destroyed before a new one is spawned, so only the new panel remains.
        ClearTrigger();
        AutomationBaseTrigger triggerObserver = null;

        // CurrentAmount gets the slider panel, PowerStatus and WorkingStatus get the toggle panel,
        // and any other type spawns nothing.
        switch (trigger.TriggerType)
        {
            case TriggerType.CurrentAmount:
                triggerObserver = Instantiate(_automationFloatTrigger, _content);
                break;
            case TriggerType.PowerStatus:
                triggerObserver = Instantiate(_automationBoolTrigger, _content);
                break;
            case TriggerType.WorkingStatus:
                triggerObserver = Instantiate(_automationBoolTrigger, _content);
                break;
        }

        if (triggerObserver == null)
            return;

        // The trigger type name doubles as the translation key for the panel title.
        triggerObserver.Initialize(trigger.TriggerType.ToString(), SelectedTriggerObserver, _automationEditor);
        SelectedTrigger = triggerObserver;
    }

    private void ClearTrigger()
    {
        if (SelectedTrigger != null)
            Destroy(SelectedTrigger.gameObject);
    }
}
