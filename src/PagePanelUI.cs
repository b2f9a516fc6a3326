/*
 * Shows one encyclopedia page set at a time. SpawnPages moves the selected highlight from the
 * previous entry button to the new one, destroys the page controllers under the spawn point, and
 * instantiates a copy of the given controller there.
 */
using UnityEngine;

public class PagePanelUI : MonoBehaviour, IServiceLocatorComponent
{
    [SerializeField]
    private Transform _contentSpawnPointer;

    private ButtonSelector _currentButtonSelector;

    public ServiceLocator MyServiceLocator { get; set; }

    public void SpawnPages(EncyclopediaPopupPagesController encyclopediaPageController, ButtonSelector buttonSelector)
    {
        if(encyclopediaPageController == null)
        {
            return;
        }

        if (_contentSpawnPointer == null)
        {
            return;
        }

        // Only the last button is remembered, so turning it off here leaves a single highlighted
        // entry.
        if(_currentButtonSelector != null)
        {
            _currentButtonSelector.SetSelecting(false);
        }

        _currentButtonSelector = buttonSelector;
        _currentButtonSelector.SetSelecting(true);

        ClearPanel();
    
        // The copy is parented to the spawn point, so the next ClearPanel finds it as a child.
        Instantiate<EncyclopediaPopupPagesController>(encyclopediaPageController, _contentSpawnPointer);
    
    }

    private void ClearPanel()
    {
        var popUpPages = _contentSpawnPointer.GetComponentsInChildren<EncyclopediaPopupPagesController>();
        foreach (var popUpPage in popUpPages)
        {
            Destroy(popUpPage.gameObject);
        }
    }
}
