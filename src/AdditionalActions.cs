/*
 * Builds a pop-up window of commands for an AI-usable interaction item. InitializeWindow checks
 * the item, asks an ActionFactory for the menu items that fit it (one set for an AI, another for
 * other items) and merges items that share an action name. WindowOpened turns the available items
 * into pooled buttons: folder buttons rebuild the list from their sub-items, and leaf buttons
 * either run their action and then the close callback, or open a slider for a value first. Each
 * set of buttons is handed to an AIActionsMenu, which the back button navigates with GoBack.
 * _aiActionsMenu is created only in InitializeWindow, so that call comes before any button
 * building.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using JetBrains.Annotations;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Behaviours.AI;

public class AdditionalActions : MonoBehaviour, IServiceLocatorComponent, IWindow
{
    /// <summary>
    /// Hashed once so the close path can set the trigger without looking up the string each time.
    /// </summary>
    private static readonly int Hide = Animator.StringToHash("Hide");

    public bool CanBeClosedByManager { get; set; } = true;
    public bool IsOnTop { get; set; } = true;
    public bool ShouldActivateCursor { get; set; } = true;
    public bool ShouldDeactivateCrosshair { get; set; } = true;

    /// <summary>
    /// Buttons and sliders in the current view; each finished set is passed to _aiActionsMenu.Add.
    /// </summary>
    private readonly List<Selectable> _selectables = new List<Selectable>();
    /// <summary>
    /// Texts instantiated for slider values and the no-commands message; ClearTexts destroys their
    /// GameObjects and empties the list.
    /// </summary>
    private readonly List<TMP_Text> _texts = new List<TMP_Text>();
    /// <summary>
    /// Top-level items built in InitializeWindow; WindowOpened reads them to build the first level
    /// of buttons.
    /// </summary>
    private readonly List<AICommandMenuItem> _aiMenuItems = new List<AICommandMenuItem>();

    [ServiceLocatorComponent] private PlayerManager _playerManager;
    [ServiceLocatorComponent] private LocationsManager _locationsManager;
    [ServiceLocatorComponent] private MachinesManager _machinesManager;
    [ServiceLocatorComponent] private AIController _aiController;
    [ServiceLocatorComponent] private AIUpgradeManager _aiUpgradeManager;

    [SerializeField] private ObjectPoolUtility _objectPoolUtility;
    [SerializeField] private Transform _contentParent;
    [SerializeField] private Animator _animator;
    [SerializeField] private Slider _sliderPrefab;
    [SerializeField] private TMP_Text _textPrefab;
    [SerializeField] private Button _backButton;

    /// <summary>
    /// Stored by CheckIfActionIsValid before its later checks, so it is set even when validation
    /// then fails.
    /// </summary>
    private ServiceLocator _interactionItem;
    private IAIUsable _aiUsable;
    private UnityAction _onCloseAction;
    /// <summary>
    /// Created on the first InitializeWindow call that passes validation and reused on later calls.
    /// </summary>
    private ActionFactory _actionFactory;
    private List<IAIAction> _actions;

    private AIActionsMenu _aiActionsMenu;

    public WindowManager Manager { get; set; }
    public GameObject MyObject => gameObject;
    public int Priority { get; set; }
    public ServiceLocator MyServiceLocator { get; set; }

    public void InitializeWindow(List<IAIAction> actions, ServiceLocator interactionItem, UnityAction onCloseAction)
    {
        _onCloseAction = onCloseAction;
        // A copy, so later changes to the caller's list do not change this window's actions.
        _actions = new List<IAIAction>(actions);
        // ClearTexts is handed to the menu as a callback, so the menu can remove slider and
        // message texts.
        _aiActionsMenu = new AIActionsMenu(this, ClearTexts) { ObjectPoolUtility = _objectPoolUtility };
        if (_backButton != null)
        {
            _backButton.onClick.AddListener(OnBackButton);
            _backButton.onClick.AddListener(RefreshBackButton);
            // Sets the back button's first state from the freshly created, still unused menu.
            RefreshBackButton();
        }

        var isValid = CheckIfActionIsValid(interactionItem, out var isAI);
        // On failure nothing is added to _aiMenuItems, so WindowOpened finds no available items
        // and shows only the no-commands text.
        if (!isValid) return;

        if (_actionFactory == null)
        {
            _actionFactory = new ActionFactory(_aiController, _locationsManager, _machinesManager, _playerManager);
        }

        // A target that is not an AI gets its own actions plus move-to and use-item-on-item
        // commands.
        if (!isAI)
        {
            // Null or empty action lists are skipped rather than passed to the factory.
            if (_actions is { Count: > 0 })
            {
                _aiMenuItems.AddRange(_actionFactory.CreateAIActionsFromActions(_actions, _interactionItem));
            }

            _aiMenuItems.Add(_actionFactory.CreateMoveTo(_interactionItem));
            _aiMenuItems.Add(_actionFactory.CreateUseItemOnItemCommandMenuNew(_interactionItem));
        }
        else
        {
            // While the AI is in maintenance, in temporary maintenance or docked, only the
            // docking-station and clear-all commands below are added.
            if (!_aiController.IsInMaintenanceMode && !_aiController.IsInTemporaryMaintenanceMode &&
                !_aiController.IsInDockingStation)
            {
                if (_interactionItem != null)
                {
                    if (_actions is { Count: > 0 })
                    {
                        _aiMenuItems.AddRange(_actionFactory.CreateAIActionsFromActions(_actions, _interactionItem));
                    }
                }

                _aiMenuItems.Add(_actionFactory.CreateUseUsableItemsCommandMenuNew());
                _aiMenuItems.Add(_actionFactory.CreateUseControllableItemsCommandMenuNew());
                _aiMenuItems.Add(_actionFactory.CreateFactoryMaintenanceCommandMenu());
            }

            _aiMenuItems.Add(_actionFactory.CreateSendToDockingStation());
            _aiMenuItems.Add(_actionFactory.CreateClearAllCommandsMenu());
        }

        GroupMenuItems();
    }

    /// <summary>
    /// Merges items with equal tooltip ActionName: for each item with a tooltip, every later match
    /// gives its sub-items to the first one and is removed. j is stepped back after each removal
    /// because the next element shifts into slot j. Example: [A(sub x), B, A(sub y)] becomes [A(sub
    /// x, y), B]. Items without a tooltip are never merged.
    /// </summary>
    private void GroupMenuItems()
    {
        if (_aiMenuItems == null || _aiMenuItems.Count <= 0) return;

        for (var i = 0; i < _aiMenuItems.Count; i++)
        {
            var aiCommandMenuItem = _aiMenuItems[i];
            if (aiCommandMenuItem.Tooltip != null)
            {
                for (var j = i + 1; j < _aiMenuItems.Count; j++)
                {
                    var iterator = _aiMenuItems[j];
                    if (iterator.Tooltip != null &&
                        iterator.Tooltip.ActionName.Equals(aiCommandMenuItem.Tooltip.ActionName))
                    {
                        if (iterator.HasSubMenuItems)
                        {
                            aiCommandMenuItem.SubMenuItems.AddRange(iterator.SubMenuItems);
                        }

                        _aiMenuItems.Remove(iterator);
                        j--;
                    }
                }
            }
        }

        foreach (var aiCommandMenuItem in _aiMenuItems)
        {
            foreach (var aiCommandMenuItemToRemove in _aiMenuItems.Where(aiCommandMenuItemToIterate =>
                             aiCommandMenuItemToIterate != aiCommandMenuItem)
                         .Where(aiCommandMenuItemToIterate =>
                             aiCommandMenuItemToIterate.Tooltip != null && aiCommandMenuItem.Tooltip != null &&
                             aiCommandMenuItemToIterate.Tooltip.ActionName.Equals(aiCommandMenuItem.Tooltip
                                 .ActionName)))
            {
                aiCommandMenuItemToRemove.SubMenuItems.AddRange(aiCommandMenuItemToRemove.SubMenuItems);
                _aiMenuItems.Remove(aiCommandMenuItem);
            }
        }
    }

    private void WindowOpened()
    {
        // Builds the top level, then adds the fallback text if nothing is available.
        CreateButtons(_aiMenuItems);
        TryShowNoCommandsAvailableText();
    }

    /// <summary>
    /// When no item is available it returns before ClearAll, so the current selectables stay. Only
    /// available items get buttons; a folder button calls this method again with its sub-items, so
    /// each click adds one menu level.
    /// </summary>
    private void CreateButtons(List<AICommandMenuItem> aiCommandMenuItems)
    {
        if (aiCommandMenuItems == null || aiCommandMenuItems.Count <= 0) return;

        if (aiCommandMenuItems.All(menuItem => !menuItem.IsAvailable)) return;
        ClearAll();

        foreach (var aiCommandMenuItem in aiCommandMenuItems.Where(aiCommandMenuItem => aiCommandMenuItem.IsAvailable))
        {
            if (aiCommandMenuItem.HasSubMenuItems)
            {
                CreateFolderButton(aiCommandMenuItem);
            }
            else
            {
                CreateButton(aiCommandMenuItem);
            }
        }

        // The finished level is registered with the menu so GoBack can return to it.
        _aiActionsMenu.Add(_selectables);
    }

    private void CreateButton(AICommandMenuItem aiCommandMenuItem)
    {
        if (aiCommandMenuItem?.Action == null) return;
        if (_objectPoolUtility == null) return;

        // The cast gives null for other tooltip types, and then the tooltip's string form in
        // localizedString is shown instead.
        var actionTooltip = aiCommandMenuItem.Tooltip as ActionTooltip;
        LocalizedString localizedString = aiCommandMenuItem.Tooltip?.ToString();
        var button = CreateAndConfigureButton(actionTooltip, localizedString, aiCommandMenuItem.HasSubMenuItems,
            aiCommandMenuItem.IsAvailable);

        // Commands that need a value open the slider view; the action runs only from its OK
        // button.
        if (aiCommandMenuItem.NeedsValueToPass)
        {
            button.onClick.AddListener(() => { CreateSliderWindow(aiCommandMenuItem); });
        }
        else
        {
            // The action runs first and the close callback second, because UnityEvent calls
            // listeners in the order they were added.
            button.onClick.AddListener(() =>
                aiCommandMenuItem.Action.Perform(
                    _playerManager.MyServiceLocator, aiCommandMenuItem.Action.InteractionItem, MyServiceLocator));
            button.onClick.AddListener(_onCloseAction);
        }

        if (_backButton != null)
        {
            button.onClick.AddListener(RefreshBackButton);
        }
    }

    /// <summary>
    /// A folder button shows the tooltip name with a folder mark; clicking it replaces the view
    /// with the sub-item buttons.
    /// </summary>
    private void CreateFolderButton(AICommandMenuItem aiCommandMenuItem)
    {
        if (!aiCommandMenuItem.HasSubMenuItems) return;

        var actionTooltip = aiCommandMenuItem.Tooltip as ActionTooltip;
        var button = CreateAndConfigureButton(actionTooltip, default, aiCommandMenuItem.HasSubMenuItems);
        button.onClick.AddListener(() => { CreateButtons(aiCommandMenuItem.SubMenuItems); });

        if (_backButton != null)
        {
            button.onClick.AddListener(RefreshBackButton);
        }
    }

    private static void SetLocalizedButtonText(Button button, ActionTooltip tooltip = null,
        LocalizedString localizedString = default,
        bool isFolder = false)
    {
        if (button == null) return;

        // The prefab's Localize component is turned off so it does not replace the text set below.
        button.GetComponentInChildren<Localize>().enabled = false;
        var text = button.GetComponentInChildren<TextMeshProUGUI>();
        string translationValue;
        if (tooltip != null)
        {
            translationValue = tooltip.LocalizedActionName;
            // When the translation comes back empty, the raw term is shown instead.
            if (string.IsNullOrEmpty(tooltip.LocalizedActionName))
            {
                translationValue = tooltip.LocalizedActionName.mTerm;
            }
        }
        else
        {
            // No tooltip: the LocalizedString passed in supplies the text, as for the slider's OK
            // button.
            translationValue = localizedString;
        }

        text.text = translationValue;

        if (isFolder)
        {
            AddFolderIcon(button);
        }
    }

    private static void AddFolderIcon(Button button)
    {
        if (button == null) return;

        var text = button.GetComponentInChildren<TextMeshProUGUI>();
        if (text == null) return;

        // Appends " >" to mark a folder, for example "Items" becomes "Items >".
        text.text += " >";
    }

    /// <summary>
    /// Clears the current view and builds a slider, a value text and, when usable, an OK button,
    /// then registers them as a new menu level so back can leave the slider.
    /// </summary>
    private void CreateSliderWindow(AICommandMenuItem commandMenuItem)
    {
        ClearAll();

        var slider = CreateSlider();
        var text = CreateText();
        ConfigureSlider(slider, text, commandMenuItem);

        _aiActionsMenu.Add(_selectables);
    }

    private Slider CreateSlider()
    {
        // Sliders are instantiated under the content parent rather than taken from the button
        // pool.
        var slider = Instantiate(_sliderPrefab, _contentParent);
        _selectables.Add(slider);

        return slider;
    }

    private TMP_Text CreateText()
    {
        var text = Instantiate(_textPrefab, _contentParent);
        _texts.Add(text);

        return text;
    }

    /// <summary>
    /// Resets the slider to zero, locks it and shows the empty-vessel text.
    /// </summary>
    private static void DisableSlider(Slider slider, TMP_Text text)
    {
        slider.value = 0;
        slider.enabled = false;
        text.text = TranslationKeys.EmptyVessel;
    }

    /// <summary>
    /// Takes range and start value from the item's AIUsable and sends the start value to the action
    /// at once, so the action holds a value even if the slider is never moved. A Weight slider that
    /// starts at its minimum is disabled with no OK button. Example: weight range 0–10 starting at
    /// 3 sets the action to 3, shows the amount and enables OK; starting at 0 shows the
    /// empty-vessel text.
    /// </summary>
    private void ConfigureSlider(Slider slider, TMP_Text text, AICommandMenuItem commandMenuItem)
    {
        if (commandMenuItem?.Action == null) return;
        if (slider == null) return;
        if (text == null) return;

        slider.minValue = Convert.ToSingle(commandMenuItem.AIUsable.GetMinValue());
        slider.maxValue = Convert.ToSingle(commandMenuItem.AIUsable.GetMaxValue());
        slider.value = Convert.ToSingle(commandMenuItem.AIUsable.GetValue());

        var aiUsable = commandMenuItem.Action;
        if (!slider.value.Equals(slider.minValue) || !commandMenuItem.ValueFormat.Equals(ValueFormat.Weight))
        {
            aiUsable.SetValue(slider.value);
            UpdateSliderText(text, slider.value, commandMenuItem.ValueFormat);
            slider.onValueChanged.AddListener(value => { aiUsable.SetValue(value); });
            slider.onValueChanged.AddListener(value =>
            {
                UpdateSliderText(text, value, commandMenuItem.ValueFormat);
            });
        }
        else
        {
            DisableSlider(slider, text);
            return;
        }

        // A Weight value must be above its minimum; other formats start with OK enabled.
        var isButtonInteractable = !commandMenuItem.ValueFormat.Equals(ValueFormat.Weight) ||
                                   slider.value > slider.minValue;
        var button = CreateAndConfigureButton(null, TranslationKeys.OK, false, isButtonInteractable);
        // OK is re-enabled or disabled on each slider change, by the same rule IsSliderValueValid
        // applies.
        slider.onValueChanged.AddListener(value =>
        {
            button.interactable =
                IsSliderValueValid(value, slider.minValue, slider.maxValue, commandMenuItem.ValueFormat);
        });
        // The close callback is added before Perform, so it runs first.
        button.onClick.AddListener(_onCloseAction);
        button.onClick.AddListener(() =>
            aiUsable.Perform(_playerManager.MyServiceLocator, aiUsable.InteractionItem, MyServiceLocator));
    }

    /// <summary>
    /// Weight accepts (min, max] and other formats [min, max]. Example with 0–10: Weight rejects 0
    /// and accepts 0.5, Percentage accepts 0.
    /// </summary>
    private static bool IsSliderValueValid(float value, float minValue, float maxValue, ValueFormat valueFormat)
    {
        return valueFormat switch
        {
            ValueFormat.Weight => value > minValue && value <= maxValue,
            _ => value >= minValue && value <= maxValue
        };
    }

    /// <summary>
    /// Formats other than Percentage and Weight keep the text they already had.
    /// </summary>
    private static void UpdateSliderText(TMP_Text text, float value, ValueFormat valueFormat = ValueFormat.Weight)
    {
        text.text = valueFormat switch
        {
            ValueFormat.Percentage => $"{TranslationKeys.Value}: {TextFormater.FormatPercentage(value)}",
            ValueFormat.Weight => $"{TranslationKeys.Amount}: {TextFormater.FormatWeight(value, true)}",
            _ => text.text
        };
    }

    /// <summary>
    /// Returns null when no pool is set. Each button comes from the pool, gets the requested
    /// interactable state and is recorded in _selectables before its label is set.
    /// </summary>
    private Button CreateAndConfigureButton([CanBeNull] ActionTooltip actionTooltip = null,
        LocalizedString localizedString = default,
        bool isFolder = false, bool isInteractable = true)
    {
        if (_objectPoolUtility == null) return null;

        var button = _objectPoolUtility.Pool.Get().GetComponent<Button>();
        button.interactable = isInteractable;
        _selectables.Add(button);
        SetLocalizedButtonText(button, actionTooltip, localizedString, isFolder);

        return button;
    }

    /// <summary>
    /// Clears the view, starts the Hide animation and empties the menu's levels.
    /// </summary>
    public void OnCloseButton()
    {
        ClearAll();
        _animator.SetTrigger(Hide);
        _aiActionsMenu?.Clear();
    }

    public void OnBackButton()
    {
        _aiActionsMenu?.GoBack();
    }

    /// <summary>
    /// Both OnBack and OnDeleteWindow only invoke the close callback from InitializeWindow, if one
    /// was given.
    /// </summary>
    public void OnBack()
    {
        _onCloseAction?.Invoke();
    }

    private void ClearAll()
    {
        ClearSelectables();
        ClearTexts();
    }

    /// <summary>
    /// Only drops the references; the GameObjects themselves are not destroyed here.
    /// </summary>
    private void ClearSelectables()
    {
        if (_selectables is not { Count: > 0 }) return;

        _selectables.Clear();
    }

    private void ClearTexts()
    {
        if (_texts is not { Count: > 0 }) return;

        foreach (var text in _texts)
        {
            Destroy(text.gameObject);
        }

        _texts.Clear();
    }

    /// <summary>
    /// Shows the message when the list is null, empty or has no available item.
    /// </summary>
    private void TryShowNoCommandsAvailableText()
    {
        if(_aiMenuItems is { Count: > 0 })
        {
            if (_aiMenuItems.Any(menuItem => menuItem.IsAvailable)) return;
        }
        
        var text = CreateText();
        text.gameObject.name = "NoCommandsAvailableText";
        text.text = TranslationKeys.NoAvailableAICommands;
    }

    private void RefreshBackButton()
    {
        if (_backButton == null) return;
        if (_aiActionsMenu == null) return;

        // The back button is shown and usable only when the menu has levels and First is false.
        var isButtonActive = !_aiActionsMenu.IsEmpty && !_aiActionsMenu.First;
        _backButton.interactable = isButtonActive;
        _backButton.gameObject.SetActive(isButtonActive);
    }

    public void OnDeleteWindow()
    {
        _onCloseAction?.Invoke();
    }

    /// <summary>
    /// Destroys one selectable's GameObject; null is ignored.
    /// </summary>
    public void DestroySelectable(Selectable selectable)
    {
        if (selectable == null) return;

        Destroy(selectable.gameObject);
    }

    /// <summary>
    /// Valid needs an IAIUsable on the item. An IAI component makes it an AI target and returns
    /// true. A usable that is not an IAction is valid as it is. An IAction must also have an
    /// AIShowMoreActions component that is usable or controllable by the AI.
    /// </summary>
    private bool CheckIfActionIsValid(ServiceLocator interactionItem, out bool isAI)
    {
        isAI = false;
        if (interactionItem == null) return false;

        _interactionItem = interactionItem;
        if (!_interactionItem.TryGetServiceLocatorComponent(out _aiUsable)) return false;

        var isAIInteraction = _interactionItem.TryGetServiceLocatorComponent<IAI>(out var aI);
        if (isAIInteraction)
        {
            isAI = true;
            return true;
        }

        if (_aiUsable is not IAction) return true;

        if (!_aiUsable.MyServiceLocator
            .TryGetServiceLocatorComponent<AIShowMoreActions>(out var aiShowMoreActions)) return false;

        return aiShowMoreActions != null &&
               (aiShowMoreActions.IsUsableByAI || aiShowMoreActions.IsControllableByAI);
    }
}
