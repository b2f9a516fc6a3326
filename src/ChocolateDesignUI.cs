/*
 * Drives the chocolate design window. InitializeWindow wires the back button, subscribes to the
 * controller's RefreshBar event, builds the shape-type and base-shape dropdowns and draws the
 * space bar. Picking a shape type filters the stored DesignShapeInfo array and rebuilds the
 * catalogue of item buttons, sorted by reputation level and locked above the player's level.
 * Placed pieces get a row under _contentElementsParent through SpawnElement, and OnClear removes
 * those rows together with their scene objects. InitializeWindow must run before any other
 * handler, since they all use the controller it stores, and OnDeleteWindow removes the bar
 * subscription.
 */
using DG.Tweening;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ChocolateDesignUI : MonoBehaviour, IWindow, IServiceLocatorComponent
{
    /// <summary>
    /// Filled from the service locator; its BaseChocolates list feeds the base-shape dropdown.
    /// </summary>
    [ServiceLocatorComponent(true)]
    private DesignerManager _designManager;

    /// <summary>
    /// Degrees per rotate click; the left button sends the negative value.
    /// </summary>
    [SerializeField]
    private float _rotateAngle = 45f;
    /// <summary>
    /// Camera height step per click; the down button sends the negative value.
    /// </summary>
    [SerializeField]
    private float _heightChange = 0.1f;
    /// <summary>
    /// Space bar colour, sampled at the fill fraction from 0 to 1.
    /// </summary>
    [SerializeField]
    private Gradient _placeBarGradient;
    [SerializeField]
    private Button _backButton;
    [SerializeField]
    private Transform _contentParent;
    /// <summary>
    /// Holds the rows of placed pieces, kept apart from _contentParent, which holds the catalogue
    /// buttons.
    /// </summary>
    [SerializeField]
    private Transform _contentElementsParent;
    [SerializeField]
    private ChocolateDesignItemUI _chocolateDesignItemPrefab;
    [SerializeField]
    private ChocolateDesignShapeUI _chocolateDesignShapeUIPrefab;
    [SerializeField]
    private DesignSaveLoadUI _saveLoadShapeUI;
    [SerializeField]
    private ShapeTypeButton[] _shapeTypeButtons;
    [SerializeField]
    TMP_Dropdown _shapeTypeDropdown;
    [SerializeField]
    private TMP_Dropdown _baseShapesDropdown;
    [SerializeField]
    private Image _spaceBar;
    [SerializeField]
    private TextMeshProUGUI _spaceBarMax;
    [SerializeField]
    private TextMeshProUGUI _spaceBarCurrent;
    [SerializeField]
    private UITooltipTrigger _spaceBarTooltip;
    [SerializeField]
    private Animator _mainPanel;
    [SerializeField]
    private Animator _movementPanel;

    private ChocolateDesignController _chocolateDesignController;
    /// <summary>
    /// The save/load window this UI opened, or null; it is replaced each time the window is opened
    /// again.
    /// </summary>
    private DesignSaveLoadUI _createdChocolateDesignSaveLoadShapeUI;
    /// <summary>
    /// Full list kept so each type filter can be rebuilt from it.
    /// </summary>
    private DesignShapeInfo[] _allDesignShapes;
    /// <summary>
    /// Pairs each dropdown option with its enum value; lookups match on the OptionData instance, so
    /// the two lists must be built in the same loop.
    /// </summary>
    private List<OptionDataObject<ChocolateDesignShapeType>> _shapeTypeOptionList = new List<OptionDataObject<ChocolateDesignShapeType>>();

    private List<OptionDataObject<BaseChocolateShape>> _baseShapesOptionsList = new List<OptionDataObject<BaseChocolateShape>>();

    public ServiceLocator MyServiceLocator { get; set; }
    public WindowManager Manager { get; set; }
    public GameObject MyObject { get { return gameObject; } }
    public int Priority { get; set; }
    public bool CanBeClosedByManager { get; set; }
    public bool IsOnTop { get; set; } = true;
    public bool ShouldActivateCursor { get; set; } = true;
    public bool ShouldDeactivateCrosshair { get; set; } = true;

    public DesignSaveLoadUI CreatedChocolateDesignSaveLoadShapeUI => _createdChocolateDesignSaveLoadShapeUI;

    /// <summary>
    /// The controller is stored before the dropdowns are built, because building them spawns items
    /// that ask it for the player's reputation level and applies a base shape to it. Each call adds
    /// one more RefreshBar handler.
    /// </summary>
    public void InitializeWindow(UnityAction onBack, DesignShapeInfo[] designShapes, ChocolateDesignController designController)
    {
        _backButton.onClick.AddListener(onBack);
        _chocolateDesignController = designController;
        _chocolateDesignController.RefreshBar += RefreshPlaceBar;
        _allDesignShapes = designShapes;
        CreateShapeTypeDropdown();
        InitializeBaseShapeDropDown();
        _spaceBarMax.text = $"{_chocolateDesignController.MaxSpaceCost}";
        RefreshPlaceBar();
        SwitchPanels(true);
    }

    private void CreateShapeTypeDropdown()
    {
        // Both lists are cleared together so a rebuild leaves no stale pairs behind.
        _shapeTypeOptionList.Clear();
        _shapeTypeDropdown.ClearOptions();
        List<TMP_Dropdown.OptionData> optionList = new List<TMP_Dropdown.OptionData>();

        // One option per enum value, All included, in the order Enum.GetValues returns them.
        foreach (ChocolateDesignShapeType shapeType in System.Enum.GetValues(typeof(ChocolateDesignShapeType)))
        {
            var newOption = new TMP_Dropdown.OptionData();
            newOption.text = (string)TranslationKeys.GetTranslation(TranslationKeys.ShapeTypeCategory, shapeType.ToString());
            var data = new OptionDataObject<ChocolateDesignShapeType>(shapeType, newOption);
            _shapeTypeOptionList.Add(data);
            optionList.Add(newOption);
        }

        _shapeTypeDropdown.AddOptions(optionList);
        // Shows the catalogue for the current selection, so the list is filled as soon as the
        // dropdown is built.
        OnDropdownChange();
    }

    public void OnDropdownChange()
    {
        int index = _shapeTypeDropdown.value;
        // The == comparison is by reference, so two options with the same translated text still
        // map to their own shape types.
        var shapeType = _shapeTypeOptionList.FirstOrDefault(item => item.OptionData == _shapeTypeDropdown.options[index]).OptionObject;
        SpawnDesignItems(shapeType);
    }

    private void SpawnDesignItems(ChocolateDesignShapeType shapeType)
    {
        // All skips the filter and shows every shape.
        if (shapeType == ChocolateDesignShapeType.All)
        {
            SpawnDesignItems(_allDesignShapes);
            return;
        }

        // Example: with five shapes, two of the chosen type, two item buttons are created.
        DesignShapeInfo[] filtered = _allDesignShapes.Where(item => item.ChocolateDesignShapeType == shapeType).ToArray();
        SpawnDesignItems(filtered);
    }

    public void ChangeShapeType(ChocolateDesignShapeType shapeType)
    {
        SpawnDesignItems(shapeType);
    }

    private void SpawnDesignItems(DesignShapeInfo[] designShapes)
    {
        // Old buttons are removed first so switching type doesn't stack lists.
        ClearContent();

        // Ascending by ReputationLevel, so locked shapes end up last; OrderBy is stable, so equal
        // levels keep their array order.
        foreach (var shapeInfo in designShapes.OrderBy(element => element.ReputationLevel).ToList())
        {
            // Example: at player level 3, shapes of level 0 to 3 are unlocked and a level 4 shape
            // is shown locked.
            bool unlock = shapeInfo.ReputationLevel <= _chocolateDesignController.GetPlayerReputationLevel();
            var item = Instantiate(_chocolateDesignItemPrefab, _contentParent);
            item.InitializeDesignItem(shapeInfo, _chocolateDesignController, unlock);
        }
    }

    private void ClearContent()
    {
        // Collects item buttons at any depth under the content parent.
        var children = _contentParent.GetComponentsInChildren<ChocolateDesignItemUI>();

        if (children.Length == 0) { return; }

        foreach (var child in children)
        {
            // Destroy takes effect at the end of the frame, so old buttons stay until then while
            // the new ones are created in the same call.
            Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// The camera and rotate handlers only forward the configured step, with its sign chosen by the
    /// button.
    /// </summary>
    public void OnCameraUp()
    {
        _chocolateDesignController.ChangeCameraHeight(_heightChange);
    }

    public void OnCameraDown()
    {
        _chocolateDesignController.ChangeCameraHeight(-_heightChange);
    }

    public void OnRotateRight()
    {
        _chocolateDesignController.RotateDesignObject(_rotateAngle);
    }

    public void OnRotateLeft()
    {
        _chocolateDesignController.RotateDesignObject(-_rotateAngle);
    }

    public void OnClear()
    {
        // Only children carrying ChocolateDesignShapeUI are removed; any other child of the parent
        // stays.
        foreach (Transform child in _contentElementsParent)
        {
            var shape = child.GetComponent<ChocolateDesignShapeUI>();

            if (shape == null) { continue; }

            // The piece goes at once, so it gives its space back before a load counts the loaded ones.
            DestroyImmediate(shape.DesignElement?.gameObject);
            // The row itself goes at the end of the frame, so destroying inside this loop over the
            // transform's children does not disturb the iteration.
            Destroy(child.gameObject);
        }
    }

    private void RefreshPlaceBar()
    {
        // Running tweens are killed first so quick refreshes don't fight; DOKill(true) completes
        // the shake, so the scale is restored before a new shake starts.
        _spaceBar.DOKill();
        _spaceBarCurrent.transform.DOKill(true);
        // The cast makes the division floating point; example: 30 of 120 gives 0.25, so the bar
        // fills to a quarter and takes the gradient colour at 0.25.
        float fillValue = (float)_chocolateDesignController.CurrentSpaceCost / _chocolateDesignController.MaxSpaceCost;
        _spaceBar.DOFillAmount(fillValue, .1f);
        _spaceBar.DOColor(_placeBarGradient.Evaluate(fillValue), 0.1f);
        _spaceBarCurrent.text = $"{_chocolateDesignController.CurrentSpaceCost}";
        _spaceBarCurrent.transform.DOShakeScale(0.1f, 1, 10);
    }

    public void OnBack()
    {
        // Ignored while the controller reports an element being taken; otherwise it only closes an
        // open save/load window.
        if (_chocolateDesignController.IsElementTaking) { return; }

        if (_createdChocolateDesignSaveLoadShapeUI != null)
        {
            Manager.DeleteWindow(_createdChocolateDesignSaveLoadShapeUI);
        }
    }

    /// <summary>
    /// Needed so the controller stops calling into this window after it is deleted.
    /// </summary>
    public void OnDeleteWindow()
    {
        _chocolateDesignController.RefreshBar -= RefreshPlaceBar;
    }

    /// <summary>
    /// Only one save/load window exists at a time. Movement stays blocked until that window's
    /// CloseThisWindow clears BlockMovement.
    /// </summary>
    public void OnOpenSaveLoadWindow()
    {
        if (_createdChocolateDesignSaveLoadShapeUI != null)
        {
            Manager.DeleteWindow(_createdChocolateDesignSaveLoadShapeUI);
        }

        _createdChocolateDesignSaveLoadShapeUI = Manager.CreateWindow(_saveLoadShapeUI, WindowManager.PauseMenuBasePriority).GetComponent<DesignSaveLoadUI>();
        _createdChocolateDesignSaveLoadShapeUI.Initialize(_chocolateDesignController);
        _chocolateDesignController.BlockMovement = true;
    }

    /// <summary>
    /// true shows the main panel and enables the space-bar tooltip, false shows the movement panel;
    /// the two animators always get opposite values.
    /// </summary>
    public void SwitchPanels(bool mainPanel)
    {
        _spaceBarTooltip.enabled = mainPanel;
        _mainPanel.SetBool("OpenClose", mainPanel);
        _movementPanel.SetBool("OpenClose", !mainPanel);
    }

    /// <summary>
    /// Adds a row for a placed piece and links both ways: the row holds the shape, and the shape
    /// holds the row through SetUIElement. If either argument is null, nothing is created.
    /// </summary>
    public void SpawnElement(DesignShapeInfo shapeInfo, ChocolateDesignShape shape)
    {
        if (shapeInfo == null || shape == null)
        {
            return;
        }

        var element = Instantiate(_chocolateDesignShapeUIPrefab, _contentElementsParent);
        element.Initialize(shapeInfo, shape);
        shape.SetUIElement(element);
    }

    private void InitializeBaseShapeDropDown()
    {
        // Same pairing as the shape-type dropdown, filled from DesignerManager.BaseChocolates, and
        // it ends by applying the current selection to the controller.
        _baseShapesDropdown.ClearOptions();
        _baseShapesOptionsList.Clear();
        List<TMP_Dropdown.OptionData> optionList = new List<TMP_Dropdown.OptionData>();

        foreach (BaseChocolateShape shape in _designManager.BaseChocolates)
        {
            var option = new TMP_Dropdown.OptionData();
            option.text = shape.ShapeName;
            var optionObject = new OptionDataObject<BaseChocolateShape>(shape, option);
            _baseShapesOptionsList.Add(optionObject);
            optionList.Add(option);
        }

        _baseShapesDropdown.AddOptions(optionList);
        OnBaseShapeDropdownValueChange();
    }

    public void OnBaseShapeDropdownValueChange()
    {
        int index = _baseShapesDropdown.value;
        // The ?. makes an unmatched option give null, which is logged instead of being passed to
        // ChangeBaseShape.
        var baseShape = _baseShapesOptionsList.FirstOrDefault(item => item.OptionData == _baseShapesDropdown.options[index])?.OptionObject;

        if (baseShape == null)
        {
            Debug.Log("base shape is null");
            return;
        }

        _chocolateDesignController.ChangeBaseShape(baseShape);
    }

    public void SetShapeDropDown(string guid)
    {
        // An index in _baseShapesOptionsList equals the dropdown index, because both lists are
        // filled in the same loop.
        _baseShapesDropdown.value = _baseShapesOptionsList.FindIndex(shape => shape.OptionObject.Guid == guid);
    }
}
