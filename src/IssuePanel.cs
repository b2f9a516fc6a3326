/*
 * Shows one encyclopedia entry. Initialize stores the popup, page panel and popup manager, and
 * SetParameters then shows either the title or "???" with a lock overlay, based on the manager's
 * unlock check. ShowPopUp opens the popup's pages in the page panel only when the entry is
 * unlocked. While enabled, the panel listens to the popup's unlock event so the overlay can lift
 * without rebuilding the list.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class IssuePanel : MonoBehaviour
{
    [SerializeField]
    private ButtonSelector _buttonSelector;
    public Image Panel;
    [SerializeField]
    private TextMeshProUGUI _name;
    [SerializeField]
    private Image _image;
    [SerializeField]
    private Image _lockedPanel;

    [SerializeField]
    private PopUp _popUp;
    [SerializeField]
    private PagePanelUI _pagePanelUI;
    private PopUpManager _popUpManager;
    /// <summary>
    /// Returns the displayed text, so a locked entry reports "???".
    /// </summary>
    public string Name => _name.text;

    private bool _isUnlocked;

    public void Initialize(PopUp popUp, PagePanelUI pagePanelUI, PopUpManager popUpManager)
    {
        _popUp = popUp;
        _pagePanelUI = pagePanelUI;
        _popUpManager = popUpManager;
    }

    public void ShowPopUp()
    {
        if (!_isUnlocked)
        {
            return;
        }

        // With no page panel assigned, the null-conditional call makes the click do nothing.
        _pagePanelUI?.SpawnPages(_popUp.EncyclopediaPopupPagesController, _buttonSelector);
    }

    private void OnEnable()
    {
        _popUp.OnUnlock += Unlock;
    }

    public void SetParameters()
    {
        // The title is compared as a string; when it is null, the popup asset's own name is used
        // instead.
        if ((string)_popUp.EncyclopediaEntryTitle != null)
        {
            _name.text = _popUp.EncyclopediaEntryTitle;
        }
        else
        {
            _name.text = _popUp.name;
        }

        if (_popUpManager.CheckPopupIsUnlocked(_popUp))
        {
            _lockedPanel.gameObject.SetActive(false);
            _isUnlocked = true;
        }
        else
        {
            // Locked entries overwrite the title chosen above, so the name stays hidden.
            _name.text = "???";
            _lockedPanel.gameObject.SetActive(true);
            _isUnlocked = false;
        }
    }

    private void Unlock(LocalizedString name)
    {
        // The event may carry any popup's title, so titles are compared as strings to ignore the
        // others. A match only hides the overlay and sets the flag; the name text is not changed
        // here.
        if (_isUnlocked || (string)name != (string)_popUp.EncyclopediaEntryTitle)
        {
            return;
        }

        _lockedPanel.gameObject.SetActive(false);
        _isUnlocked = true;
    }

    private void OnDisable()
    {
        // Unsubscribes symmetrically with OnEnable, so a disabled panel receives no unlock events.
        _popUp.OnUnlock -= Unlock;
    }
}
