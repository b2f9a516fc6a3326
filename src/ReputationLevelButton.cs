/*
 * Shows one reputation level as a button. On Awake it fills the star image in proportion to its
 * level and shows the reputation that star requires. Pressing it opens that level's progress tree
 * and passes its own selector for highlighting.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ReputationLevelButton : MonoBehaviour, IServiceLocatorComponent
{
    [ServiceLocatorComponent]
    private ReputationManager _reputationManager;
    [SerializeField]
    private ButtonSelector _buttonSelector;
    [SerializeField]
    private BookProgressTreePage _bookProgressTreePage;
    [SerializeField]
    private TextMeshProUGUI _reputationText;
    [SerializeField]
    private Image _starsFilling;
    [SerializeField]
    private int _level;

    private int _maxLevel;

    public ServiceLocator MyServiceLocator { get; set; }

    private void Awake()
    {
        Initialize();
    }

    private void Initialize()
    {
        _maxLevel = 5;

        // With five levels, each level adds 0.2 to the fill, so level 3 fills 0.6 of the image.
        _starsFilling.fillAmount = (1f / _maxLevel) * _level;
        // _level starts at 1, while the manager and OpenTree take an index starting at 0, hence
        // _level - 1 here and below.
        _reputationText.text = string.Format("{0}", _reputationManager.GetMaxReputationOnStar(_level - 1));
    }

    public void OnButtonDown()
    {
        _bookProgressTreePage.OpenTree(_level - 1, _buttonSelector);
    }
}
