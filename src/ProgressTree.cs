/*
 * Summarizes what one reputation level unlocks. On Awake it counts the shop decorations and tools,
 * and the designer shapes and stickers, tagged with this level. It writes each count with its
 * localized label and passes the pages of the categories with a nonzero count to the pages
 * controller. On every enable it recomputes, for each configured quest, how many quests lie
 * between the active quest and it, and shows that in the quest's tooltip. QuestToUnlock holds one
 * such quest with its title, description and tooltip trigger, and walks the quest chain.
 */
using I2.Loc;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ProgressTree : MonoBehaviour, IServiceLocatorComponent
{
    [ServiceLocatorComponent]
    private QuestManager _questManager;
    [ServiceLocatorComponent]
    private ShopManager _shopManager;
    [ServiceLocatorComponent]
    private DesignerManager _designerManager;
    [SerializeField]
    private int _level;
    [SerializeField]
    private QuestToUnlock[] _questsToUnlock;
    [SerializeField]
    private EncyclopediaPopupPagesController _pagesContoller;
    [SerializeField]
    private GameObject _decorations;
    [SerializeField]
    private TextMeshProUGUI _decorationsText;
    [SerializeField]
    private LocalizedString _decorationsTranslte;
    [SerializeField]
    private GameObject _tools;
    [SerializeField]
    private TextMeshProUGUI _toolsText;
    [SerializeField]
    private LocalizedString _toolsTranslte;
    [SerializeField]
    private GameObject _shapes;
    [SerializeField]
    private TextMeshProUGUI _shapesText;
    [SerializeField]
    private LocalizedString _shapesTranslte;
    [SerializeField]
    private GameObject _stickers;
    [SerializeField]
    private TextMeshProUGUI _stickersText;
    [SerializeField]
    private LocalizedString _stickersTranslte;

    public ServiceLocator MyServiceLocator { get; set; }

    #region MonoBehaviour

    /// <summary>
    /// Runs once, so the counts reflect shop and designer data at Awake. The service-locator fields
    /// must already be filled by then.
    /// </summary>
    private void Awake()
    {
        Initialize();
    }

    /// <summary>
    /// Quest distances change during play, so they are refreshed on each enable instead of once.
    /// </summary>
    private void OnEnable()
    {
        QuestCounterRefresh();
    }

    #endregion

    #region Initialization

    /// <summary>
    /// Pages are collected in a fixed order: decorations, tools, shapes, stickers. Each is added
    /// only when its count is above zero, but every text is written, so an empty category reads as
    /// 0 followed by its label.
    /// </summary>
    private void Initialize()
    {
        List<GameObject> pagesToActivate = new List<GameObject>();

        // Matches both the shop type and this level. For example, four decorations at level 2
        // count 4 on the level 2 tree and 0 on the others.
        int decorationsCount = _shopManager.ItemsToBuy.Count(item => item.ItemData.ShopType == ItemShopType.Decoration && item.ItemData.ReputationLevel == _level);
        if (decorationsCount > 0)
        {
            pagesToActivate.Add(_decorations);
        }

        // Formats the count, a space, then the label's string form; three decorations give "3"
        // followed by the label.
        _decorationsText.text = string.Format("{0} {1}", decorationsCount, _decorationsTranslte);

        int toolsCount = _shopManager.ItemsToBuy.Count(item => item.ItemData.ShopType == ItemShopType.Tool && item.ItemData.ReputationLevel == _level);
        if (toolsCount > 0)
        {
            pagesToActivate.Add(_tools);
        }

        _toolsText.text = string.Format("{0} {1}", toolsCount, _toolsTranslte);

        int shapesCount = _designerManager.DesignShapesInfos.Count(shape => shape.ReputationLevel == _level);
        if (shapesCount > 0)
        {
            pagesToActivate.Add(_shapes);
        }

        _shapesText.text = string.Format("{0} {1}", shapesCount, _shapesTranslte);

        int stickersCount = _designerManager.PackagingElementsInfo.Count(sticker => sticker.ReputationLevel == _level);
        if (stickersCount > 0)
        {
            pagesToActivate.Add(_stickers);
        }

        _stickersText.text = string.Format("{0} {1}", stickersCount, _stickersTranslte);

        // Passes all collected pages in one call; when every count is zero it passes an empty
        // array.
        _pagesContoller.AddPages(pagesToActivate.ToArray());
    }

    #endregion

    private void QuestCounterRefresh()
    {
        // A null or empty array does nothing. CalculateCount's return value is unused here; only
        // its tooltip update matters.
        if (_questsToUnlock != null && _questsToUnlock.Length > 0)
        {
            foreach (var questToUnlock in _questsToUnlock)
            {
                questToUnlock.CalculateCount(_questManager.GetActiveQuest(), _questManager);
            }
        }
    }
}

[System.Serializable]
public class QuestToUnlock
{
    public Quest Quest;
    public LocalizedString Title;
    public LocalizedString Descryption;
    public UITooltipTrigger CounterTooltip;

    /// <summary>
    /// Counts steps from the current quest to Quest by always following the first entry of
    /// NextQuests. For the chain A→B→C with A active and Quest C, it steps to B and then C and
    /// returns 2.
    /// </summary>
    public int CalculateCount(Quest currentQuest, QuestManager questManager)
    {
        int questToCompleteCount = 0;

        Quest activeQuest = currentQuest;

        // With no active quest, the tooltip shows only the title and the count is 0.
        if (activeQuest == null)
        {
            UITooltipContent noQuestContent = new UITooltipContent { UseI2 = false, Title = Title, Description = "" };
            CounterTooltip.SetTooltipContent(noQuestContent);
            return questToCompleteCount;
        }

        // Checked once before the loop. If Quest is already complete, the loop is skipped, the
        // count stays 0 and the description is empty.
        bool questIsCompleted = questManager.CheckQuestIsComplete(Quest);
        while (activeQuest != Quest && !questIsCompleted)
        {
            // Stops at a quest with no usable next quest, so if Quest is never reached the result
            // is the number of steps to the end of the chain.
            if (activeQuest.NextQuests == null || activeQuest.NextQuests.Count <= 0 || activeQuest.NextQuests[0] == null)
            {
                break;
            };

            activeQuest = activeQuest.NextQuests[0];
            questToCompleteCount++;
        }

        // An incomplete quest gets the description label followed by the count, for example the
        // label then 2.
        UITooltipContent questCounterContent = new UITooltipContent { UseI2 = false, Title = Title, Description = questIsCompleted ? "" : string.Format("{0} {1}", Descryption, questToCompleteCount) };
        CounterTooltip.SetTooltipContent(questCounterContent);

        return questToCompleteCount;
    }
}
