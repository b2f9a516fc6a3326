/*
 * List entry for one automation. It holds the AutomationConfig, shows its name and forwards edit
 * and delete clicks to the shared AutomationEditor.
 */
using UnityEngine;
using TMPro;

public class AutomationItem : MonoBehaviour
{
    private AutomationConfig _automationConfig;

    [SerializeField] private TextMeshProUGUI _automationName;

    private AutomationEditor _automationEditor;

    public AutomationConfig AutomationConfig => _automationConfig;

    public void Initialize(AutomationConfig automationConfig, AutomationEditor automationEditor)
    {
        _automationConfig = automationConfig;
        _automationEditor = automationEditor;

        // Opening the editor on creation makes a newly added item the edited one at once.
        _automationEditor.InitializeEditor(this);

        _automationName.text = _automationConfig.Name;
    }

    private void OnDestroy()
    {
        // Drops the config reference once the entry is destroyed, for example after
        // OnDeleteAutomation.
        _automationConfig = null;
    }

    public void OnEditButton()
    {
        _automationEditor.InitializeEditor(this);
    }

    public void OnDeleteButton()
    {
        _automationEditor.OnDeleteAutomation(this);
    }

    public void UpdateAutomationItem()
    {
        _automationName.text = _automationConfig.Name;
    }
}
