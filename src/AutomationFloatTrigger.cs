/*
 * Slider panel for numeric triggers. After the base setup, and only for a MachineTriggerable
 * observer, it resets the slider and caps it at the machine's maximum amount. It then loads a
 * saved float TriggerValue and copies the slider into SliderValue.
 */
using UnityEngine;
using UnityEngine.UI;

public class AutomationFloatTrigger : AutomationBaseTrigger
{
    [SerializeField] private Slider _slider;

    public float SliderValue { get; private set; }

    public override void Initialize(string name, ITriggerObserver triggerObserver, AutomationEditor automationEditor)
    {
        base.Initialize(name, triggerObserver, automationEditor);

        if (triggerObserver is not MachineTriggerable machine)
            return;

        _slider.value = 0;
        _slider.maxValue = machine.Amount.Max;

        if (AutomationManager.TryGetParameterOfType(_automationEditor.EditedAutomation.AutomationConfig.Parameters, ParameterType.TriggerValue, out Parameter<float> parameter))
        {
            _slider.value = parameter.Value;
        }

        OnValueChange();
    }

    public override void OnValueChange()
    {
        SliderValue = _slider.value;
    }
}
