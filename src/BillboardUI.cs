using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BillboardUI : MonoBehaviour, IServiceLocatorComponent
{
    public ServiceLocator MyServiceLocator { get; set; }

    /// <summary>
    /// Required, and looked up only on this locator, not in children.
    /// </summary>
    [ServiceLocatorComponent(true, false)]
    private LeaderboardManager _leaderboardManager;
    [SerializeField] private Image _icon;
    [SerializeField] private TextMeshProUGUI _name;

    private Factory _currentFactory;

    // Start is called before the first frame update
    void Start()
    {
        // if there is not leaderboard manager, or the manager has no factory, stop
        if (_leaderboardManager == null || _leaderboardManager.MyFactory == null)
        {
            return;
        }

        // get the factory data
        _currentFactory = _leaderboardManager.MyFactory;
        // Set the content of the board on the UI
        _icon.sprite = _currentFactory.Icon;
        // The board is filled once at start, so later changes to the factory are not shown.
        _name.text = _currentFactory.MyFactoryName;
    }
}
