/*
 * Toggle panel for on/off triggers. After the base setup it loads a saved bool TriggerValue into
 * the toggle, hides the comparison dropdown and copies the toggle into ToggleValue.
 */
using UnityEngine;
using UnityEngine.UI;

public class AutomationBoolTrigger : AutomationBaseTrigger
{
    [SerializeField] private Toggle _toggle;

    public bool ToggleValue { get; private set; }

    public override void Initialize(string name, ITriggerObserver triggerObserver, AutomationEditor automationEditor)
    {
        base.Initialize(name, triggerObserver, automationEditor);

        if (AutomationManager.TryGetParameterOfType(_automationEditor.EditedAutomation.AutomationConfig.Parameters, ParameterType.TriggerValue, out Parameter<bool> parameter))
        {
            _toggle.isOn = parameter.Value;
        }

        // Hidden, but its base-selected comparison is still saved by the editor.
        _comparisonTypesDropdown.gameObject.SetActive(false);

        OnValueChange();
    }

    public override void OnValueChange()
    {
        ToggleValue = _toggle.isOn;
    }
}
