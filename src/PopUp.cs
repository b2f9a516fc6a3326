using System;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A pop-up window of pages shown one at a time, opened by PopUpManager. A pop-up the player has
/// seen is unlocked in the encyclopedia.
/// </summary>
public class PopUp : MonoBehaviour, IWindow, IServiceLocatorComponent
{
    [SerializeField] private PopupType _popupType;
    [SerializeField] protected GameObject[] pages;
    [SerializeField] private Button _previousButton;
    [SerializeField] private Button _nextButton;
    [SerializeField] private TextMeshProUGUI _pageNumber;
    [SerializeField] private LocalizedString _encyclopediaEntryTitle;
    [SerializeField] private bool _shouldBeInEncyclopedia = true;
    [SerializeField] private EncyclopediaPopupPagesController _encyclopediaPopupPagesController;

    [ServiceLocatorComponent] private PopUpManager _popUpManager;

    protected int _currentPage;

    /// <summary>
    /// Runs with the entry title when the pop-up is unlocked.
    /// </summary>
    public event Action<LocalizedString> OnUnlock;

    public ServiceLocator MyServiceLocator { get; set; }
    public WindowManager Manager { get; set; }
    public GameObject MyObject => gameObject;
    public int Priority { get; set; }
    public bool CanBeClosedByManager { get; set; } = true;
    public bool IsOnTop { get; set; }
    public bool ShouldActivateCursor { get; set; } = true;
    public bool ShouldDeactivateCrosshair { get; set; } = true;

    public PopupType PopupType => _popupType;
    public LocalizedString EncyclopediaEntryTitle => _encyclopediaEntryTitle;
    public bool ShouldBeInEncyclopedia => _shouldBeInEncyclopedia;
    public EncyclopediaPopupPagesController EncyclopediaPopupPagesController => _encyclopediaPopupPagesController;

    public void Unlock()
    {
        OnUnlock?.Invoke(_encyclopediaEntryTitle);
    }

    /// <summary>
    /// Moves by the given number of pages (the buttons pass -1 and 1).
    /// </summary>
    public void ChangePage(int direction)
    {
        ChangeToPage(_currentPage + direction);
    }

    /// <summary>
    /// Shows only the page at the index, kept within the pages there are.
    /// </summary>
    public void ChangeToPage(int index)
    {
        if (pages == null || pages.Length == 0)
            return;

        _currentPage = Mathf.Clamp(index, 0, pages.Length - 1);
        for (int i = 0; i < pages.Length; i++)
        {
            if (pages[i] != null)
                pages[i].SetActive(i == _currentPage);
        }

        HandleButtonsActivation();
        HandlePageNumberDisplay();
    }

    public virtual void OnExitButton()
    {
        if (Manager != null)
            ((IWindow)this).DeleteWindow();
        else
            gameObject.SetActive(false);
    }

    /// <summary>
    /// Tells the manager this pop-up is closed, so the next one can show.
    /// </summary>
    public virtual void OnDeleteWindow()
    {
        if (_popUpManager != null)
            _popUpManager.OnPopUpClosed(this);
    }

    protected virtual void HandleButtonsActivation()
    {
        if (_previousButton != null)
            _previousButton.gameObject.SetActive(_currentPage > 0);
        if (_nextButton != null)
            _nextButton.gameObject.SetActive(_currentPage < pages.Length - 1);
    }

    protected virtual void HandlePageNumberDisplay()
    {
        if (_pageNumber != null)
            _pageNumber.text = $"{_currentPage + 1}/{pages.Length}";
    }
}
