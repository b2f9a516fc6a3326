/*
 * Page listing automations. OnAddNewAutomation spawns an AutomationItem with an empty config and
 * hands it to the shared editor, which starts editing it at once.
 */
using System.Collections.Generic;
using UnityEngine;

public class BookNugatPage : BaseBookPage
{
    [SerializeField] private AutomationEditor _automationEditor;
    [SerializeField] private AutomationItem _automationItemPrefab;
    [SerializeField] private Transform _spawnContent;

    public override void OpenPage()
    {
        base.OpenPage();
    }

    public override void ClosePage()
    {
        base.ClosePage();
    }

    public void OnAddNewAutomation()
    {
        // The config is registered with AutomationManager only when the editor saves it.
        AutomationConfig config = new AutomationConfig(null, AutomationActionType.None, null);

        AutomationItem item = Instantiate(_automationItemPrefab, _spawnContent);
        _items.Add(item);

        item.Initialize(config, _automationEditor);
    }

    private List<AutomationItem> _items = new List<AutomationItem>();
}
