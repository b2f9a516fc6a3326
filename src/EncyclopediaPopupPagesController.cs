using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The pages of one encyclopedia entry, shown one at a time with previous and next buttons.
/// </summary>
public class EncyclopediaPopupPagesController : MonoBehaviour
{
    [SerializeField] private List<GameObject> _pages = new();
    [SerializeField] private Button _previousButton;
    [SerializeField] private Button _nextButton;
    [SerializeField] private TextMeshProUGUI _pageNumber;

    private int _currentPage;

    private void Awake()
    {
        if (_previousButton != null)
            _previousButton.onClick.AddListener(() => ShowPage(_currentPage - 1));
        if (_nextButton != null)
            _nextButton.onClick.AddListener(() => ShowPage(_currentPage + 1));

        ShowPage(0);
    }

    /// <summary>
    /// Adds pages after the ones already here, in the given order.
    /// </summary>
    public void AddPages(GameObject[] pages)
    {
        _pages.AddRange(pages);
        ShowPage(_currentPage);
    }

    private void ShowPage(int index)
    {
        if (_pages.Count == 0)
            return;

        _currentPage = Mathf.Clamp(index, 0, _pages.Count - 1);
        for (int i = 0; i < _pages.Count; i++)
        {
            if (_pages[i] != null)
                _pages[i].SetActive(i == _currentPage);
        }

        if (_previousButton != null)
            _previousButton.interactable = _currentPage > 0;
        if (_nextButton != null)
            _nextButton.interactable = _currentPage < _pages.Count - 1;
        if (_pageNumber != null)
            _pageNumber.text = $"{_currentPage + 1}/{_pages.Count}";
    }
}
