/*
 * Rebuilds the encyclopedia list each time the object is enabled. It destroys the existing issue
 * panels, sorts the popup manager's popups with unlocked ones first and then by entry title, and
 * spawns one panel for each popup marked for the encyclopedia. Each panel receives the shared page
 * panel and popup manager, so clicking it can open that popup's pages.
 */
using System.Linq;
using UnityEngine;

public class EncyclopediaPageUI : MonoBehaviour, IServiceLocatorComponent
{
    [ServiceLocatorComponent]
    private PopUpManager _popUpManager;
    [SerializeField]
    private IssuePanel _issuePanelPrefab;
    [SerializeField]
    private Transform _content;
    [SerializeField]
    private PagePanelUI _pagePanelUI;

    public ServiceLocator MyServiceLocator { get; set; }

    private void OnEnable()
    {
        RefreshList();
    }

    public void RefreshList()
    {
        ClearPanel();

        // Works on a copy of the manager's list. OrderBy on the negated unlock check sorts false
        // before true, and ThenBy orders entries in each group alphabetically by title text.
        var popups = new System.Collections.Generic.List<PopUp>(_popUpManager.PopUps)
            .Where(popup => popup != null)
            .OrderBy(popup => !_popUpManager.CheckPopupIsUnlocked(popup)) //ordering to to show unlocked popups firts
            .ThenBy(popup => popup.EncyclopediaEntryTitle.ToString())
            .ToList();
        foreach (var popup in popups)
        {
            if (popup == null)
            {
                continue;
            }
            if (!popup.ShouldBeInEncyclopedia)
            {
                continue;
            }

            IssuePanel issuePanel = Instantiate(_issuePanelPrefab);
            // Passing false keeps the prefab's local layout values instead of preserving its world
            // position under the content container.
            issuePanel.transform.SetParent(_content, false);
            issuePanel.gameObject.SetActive(true);
            issuePanel.Initialize(popup, _pagePanelUI, _popUpManager);
            issuePanel.SetParameters();
        }
    }

    private void ClearPanel()
    {
        // GetComponentsInChildren without arguments only finds active panels. Destroy takes effect
        // at the end of the frame.
        var issuePanels = _content.GetComponentsInChildren<IssuePanel>();
        foreach (var issuePanel in issuePanels)
        {
            Destroy(issuePanel.gameObject);
        }
    }
}
