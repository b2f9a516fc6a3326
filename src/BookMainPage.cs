/*
 * Main book page. At Start it shows the player's factory summary from LeaderboardManager. It also
 * exposes the funds text for others to write and closes the book through BookManager.
 */
using UnityEngine;
using TMPro;

public class BookMainPage : BaseBookPage
{
    [ServiceLocatorComponent] private FundsManager _fundsManager;
    [ServiceLocatorComponent] private LeaderboardManager _leaderboardManager;
    [ServiceLocatorComponent] private BookManager _bookManager;

    [SerializeField] private TextMeshProUGUI _showFundsText;
    [SerializeField] private PlayerFactorySummary _myFactoryPanel;

    public TextMeshProUGUI ShowFundsText => _showFundsText;

    private void Start()
    {
        _myFactoryPanel.Initialize(_leaderboardManager.MyFactory);
    }

    public void CloseBookButton()
    {
        _bookManager.TryCloseBook();
    }
}
