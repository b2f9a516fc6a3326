/*
 * Base panel for one automation trigger. Initialize sets the translated title and fills the
 * comparison dropdown from _comparisonTypes. It then selects the comparison saved in the edited
 * automation and reads the selection back through OnComparisonTypesChange. Each dropdown entry is
 * paired with its ComparisonType, so a selection is resolved by OptionData reference rather than
 * by text. Subclasses override Initialize and OnValueChange for their own value control.
 */
using System.Linq;
using UnityEngine;
using TMPro;
using System.Collections.Generic;

public abstract class AutomationBaseTrigger : MonoBehaviour, IServiceLocatorComponent
{
    public ServiceLocator MyServiceLocator { get; set; }

    [SerializeField] protected TMP_Dropdown _comparisonTypesDropdown;
    [SerializeField] protected ComparisonType[] _comparisonTypes;
    [SerializeField] protected TextMeshProUGUI _triggerName;

    public ComparisonType SelectedComparisonType { get; private set; }

    protected AutomationEditor _automationEditor;

    /// <summary>
    /// Rebuilt in the same order as _comparisonTypes on every Initialize, so list position and
    /// dropdown index agree.
    /// </summary>
    private List<OptionDataObject<ComparisonType>> _optionDataObjects = new List<OptionDataObject<ComparisonType>>();

    public virtual void Initialize(string name, ITriggerObserver triggerObserver, AutomationEditor automationEditor)
    {
        _triggerName.text = TranslationKeys.GetTranslation(TranslationKeys.AutomationPrefix, name);
        _automationEditor = automationEditor;

        _comparisonTypesDropdown.ClearOptions();
        _optionDataObjects.Clear();

        List<TMP_Dropdown.OptionData> options = new List<TMP_Dropdown.OptionData>();

        foreach (var type in _comparisonTypes)
        {
            TMP_Dropdown.OptionData optionData = new TMP_Dropdown.OptionData();
            optionData.text = TranslationKeys.GetTranslation(TranslationKeys.AutomationPrefix, type.ToString());

            OptionDataObject<ComparisonType> optionDataObject = new OptionDataObject<ComparisonType>(type, optionData);

            _optionDataObjects.Add(optionDataObject);

            options.Add(optionData);
        }

        _comparisonTypesDropdown.AddOptions(options);

        if (AutomationManager.TryGetParameterOfType(_automationEditor.EditedAutomation.AutomationConfig.Parameters, ParameterType.ComparisonType, out Parameter<ComparisonType> parameter))
        {
            // Index i is valid for the dropdown because options were added in array order; if a
            // type is listed twice, the last match wins.
            for (int i = 0; i < _comparisonTypes.Length; i++)
            {
                if (_comparisonTypes[i] == parameter.Value)
                    _comparisonTypesDropdown.value = i;
            }
        }

        // Called directly so SelectedComparisonType holds the loaded choice even when setting the
        // value fired no change event.
        OnComparisonTypesChange();
    }

    public void OnComparisonTypesChange()
    {
        int selectedIndex = _comparisonTypesDropdown.value;

        OptionDataObject<ComparisonType> comparisonType = _optionDataObjects
            .FirstOrDefault(item =>
            item.OptionData == _comparisonTypesDropdown.options[selectedIndex]);

        // With no match, the previous SelectedComparisonType is kept.
        if (comparisonType == null)
        {
            Debug.Log("comparison type is null");
            return;
        }

        SelectedComparisonType = comparisonType.OptionObject;
    }

    public virtual void OnValueChange()
    { }
}
