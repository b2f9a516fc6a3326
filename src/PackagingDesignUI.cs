/*
 * Runs the packaging design window. It shows element buttons sorted by reputation level and a
 * package dropdown that drives a dependent paper-material dropdown. A space bar shows current over
 * maximum place cost, and buttons forward camera, rotation, clearing and save/load actions to the
 * PackagingDesignController. InitializeWindow must run before anything else, because the other
 * methods use the controller it stores. The controller's RefreshBar event keeps the bar current
 * and is unsubscribed in OnDeleteWindow. Choosing a package sets it on the controller, then
 * rebuilds the paper dropdown, which applies its selected material to the controller.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Class that contains packaging design ui.
/// </summary>
public class PackagingDesignUI : MonoBehaviour, IWindow, IServiceLocatorComponent
{
    /// <summary>
    /// Supplies the packages listed in the package dropdown.
    /// </summary>
    [ServiceLocatorComponent(true)]
    private DesignerManager _designManager;

    /// <summary>
    /// Sampled with the bar's fill fraction, so an empty bar takes the gradient's left end and a
    /// full one its right end.
    /// </summary>
    [SerializeField] private Gradient _placeBarGradient = default;
    [SerializeField] private Button _backButton = default;
    [SerializeField] private TMP_Dropdown _paperPatternsDropdown = default;
    [SerializeField] private TMP_Dropdown _packagesDropdown = default;
    [SerializeField] private Transform _contentParent = default;
    [SerializeField] private Transform _contentElementsParent = default;
    [SerializeField] private PackagingDesignItemUI _packagingDesignItemPrefab = default;
    [SerializeField] private PackagingDesignElementUI _packagingElementUIPrefab = default;
    [SerializeField] private DesignSaveLoadUI _saveLoadShapeUI = default;
    [SerializeField] private Image _spaceBar = default;
    [SerializeField] private TextMeshProUGUI _spaceBarMax = default;
    [SerializeField] private TextMeshProUGUI _spaceBarCurrent = default;
    [SerializeField] private UITooltipTrigger _spaceBarTooltip = default;
    /// <summary>
    /// Step passed to the controller per rotate press; the left button negates it.
    /// </summary>
    [SerializeField] private float _rotateAngle = 45f;
    /// <summary>
    /// Step passed per camera press; the down button negates it.
    /// </summary>
    [SerializeField] private float _heightChange = 0.1f;

    /// <summary>
    /// Both animators use an OpenClose bool, and SwitchPanels always opens exactly one of the two.
    /// </summary>
    [SerializeField] private Animator _mainPanel = default;
    [SerializeField] private Animator _movementPanel = default;

    /// <summary>
    /// The paper patterns options.
    /// </summary>
    private List<OptionDataObject<PaperMaterial>> _paperPatternsOptionsList = new List<OptionDataObject<PaperMaterial>>();

    /// <summary>
    /// The packages options.
    /// </summary>
    private List<OptionDataObject<Package>> _packagesOptionsList = new List<OptionDataObject<Package>>();

    /// <summary>
    /// The packaging design controller.
    /// </summary>
    private PackagingDesignController _packagingDesignController;

    /// <summary>
    /// The save load ui created.
    /// </summary>
    private DesignSaveLoadUI _createdPackagingDesignSaveLoadUI;

    #region IServiceLocatorComponent
    public ServiceLocator MyServiceLocator { get; set; }
    #endregion

    #region IWindow
    public WindowManager Manager { get; set; }
    public GameObject MyObject
    {
        get { return gameObject; }
    }
    #endregion

    #region IWindow
    public int Priority { get; set; }
    public bool CanBeClosedByManager { get; set; }
    #endregion

    #region WindowFlags
    public bool IsOnTop { get; set; } = true;
    public bool ShouldActivateCursor { get; set; } = true;
    public bool ShouldDeactivateCrosshair { get; set; } = true;
    #endregion

    /// <summary>
    /// Null until the save/load window is first opened.
    /// </summary>
    public DesignSaveLoadUI CreatedPackagingDesignSaveLoadUI
    {
        get { return _createdPackagingDesignSaveLoadUI; }
    }

    /// <summary>
    /// The method to initialize the window.
    /// </summary>
    public void InitializeWindow(UnityEngine.Events.UnityAction onBack, List<PackagingElementInfo> designElements, PackagingDesignController designController)
	{
        _backButton.onClick.AddListener(onBack);
        _packagingDesignController = designController;
        // Items are spawned after the controller is stored, because each item takes the controller
        // and reads the player's reputation from it.
        SpawnDesignItems(designElements);

        // Subscribed before the first refresh so later cost changes also update the bar;
        // OnDeleteWindow removes the handler.
        _packagingDesignController.RefreshBar += RefreshPlaceBar;
        _spaceBarMax.text = string.Format("{0}", _packagingDesignController.MaxSpaceCost);
        RefreshPlaceBar();

        SwitchPanels(true);

        // Also fills the paper dropdown, through OnPackageDropdownValueChange.
        InitializePackageDropDown();
    }

    /// <summary>
    /// Initialize the paper dropdown.
    /// </summary>
    private void InitializePaperDropDown()
    {
        // Cleared before the null check, so a missing package leaves the dropdown and its list
        // empty instead of showing the previous package's papers.
        _paperPatternsDropdown.ClearOptions();
        _paperPatternsOptionsList.Clear();

        if (_packagingDesignController.CurrentPackage == null)
        {
            Debug.LogWarning($"Current package is null", _packagingDesignController);
            return;
        }

        List<TMP_Dropdown.OptionData> options = new List<TMP_Dropdown.OptionData>();

        foreach (PaperMaterial paperMaterial in _packagingDesignController.CurrentPackage.PaperMaterials)
        {
            TMP_Dropdown.OptionData optionData = new TMP_Dropdown.OptionData();
            optionData.text = paperMaterial.MaterialName;

            // The same OptionData instance goes into the dropdown and the list, which lets
            // OnPaperDropdownValueChange find the material by reference.
            OptionDataObject<PaperMaterial> paperOption = new OptionDataObject<PaperMaterial>(paperMaterial, optionData);
            _paperPatternsOptionsList.Add(paperOption);
            options.Add(optionData);
        }

        _paperPatternsDropdown.AddOptions(options);
        // Applies the current selection to the controller right after the options are rebuilt.
        OnPaperDropdownValueChange();
    }

    /// <summary>
    /// Initialize the package dropdown.
    /// </summary>
    private void InitializePackageDropDown()
    {
        _packagesDropdown.ClearOptions();
        _packagesOptionsList.Clear();

        List<TMP_Dropdown.OptionData> options = new List<TMP_Dropdown.OptionData>();

        foreach (Package package in _designManager.Packages)
        {
            TMP_Dropdown.OptionData optionData = new TMP_Dropdown.OptionData();
            optionData.text = package.PackageName;

            // Options are paired with packages by the OptionData instance, as for paper materials.
            OptionDataObject<Package> paperOption = new OptionDataObject<Package>(package, optionData);
            _packagesOptionsList.Add(paperOption);
            options.Add(optionData);
        }

        _packagesDropdown.AddOptions(options);
        OnPackageDropdownValueChange();
    }

    /// <summary>
    /// Call when the paper value has been chenged.
    /// </summary>
    public void OnPaperDropdownValueChange()
    {
        int itemIndex = _paperPatternsDropdown.value;
        // Matching compares OptionData by reference, e.g. index 2 returns the material built with
        // the third option; if the package has no materials the list is empty, the lambda never
        // runs and the null branch logs and returns.
        PaperMaterial selectedPatternMaterial = _paperPatternsOptionsList.FirstOrDefault(item => item.OptionData == _paperPatternsDropdown.options[itemIndex])?.OptionObject;

        if (selectedPatternMaterial == null)
        {
            Debug.Log("material is null");
            return;
        }
        _packagingDesignController.SetSelectedPaperPattern(selectedPatternMaterial);
    }

    /// <summary>
    /// Call when the package value have been changed.
    /// </summary>
    public void OnPackageDropdownValueChange()
    {
        int itemIndex = _packagesDropdown.value;
        // Same reference lookup as for paper; with no packages the result is null and nothing is
        // changed.
        Package selectedPackage = _packagesOptionsList.FirstOrDefault(item => item.OptionData == _packagesDropdown.options[itemIndex])?.OptionObject;

        if (selectedPackage == null)
        {
            Debug.Log("material is null");
            return;
        }
        // The package is set before the paper dropdown is rebuilt, because that rebuild reads
        // CurrentPackage.
        _packagingDesignController.SetCurrentPackage(selectedPackage);
        InitializePaperDropDown();
    }

    /// <summary>
    /// The method to spawn design items.
    /// </summary>
    private void SpawnDesignItems(List<PackagingElementInfo> designElements)
    {
        // Sorted ascending by reputation so unlocked items come first; equal levels keep their
        // input order.
        foreach (PackagingElementInfo element in designElements.OrderBy(element => element.ReputationLevel).ToList())
        {
            // An item is unlocked at or below the player's level, e.g. level 3 is unlocked for a
            // player at 3 and blocked for one at 2.
            bool unlock = element.ReputationLevel <= _packagingDesignController.GetPlayerReputationLevel();
            PackagingDesignItemUI chocolateDesignItem = Instantiate(_packagingDesignItemPrefab, _contentParent);
            chocolateDesignItem.InitializeDesignItem(element, _packagingDesignController, unlock);
        }
    }

    /// <summary>
    /// Call when the camera is up button.
    /// </summary>
    public void OnCameraUp()
    {
        _packagingDesignController.ChangeCameraHeight(_heightChange);
    }

    /// <summary>
    /// Call when the camera is down button.
    /// </summary>
    public void OnCameraDown()
    {
        _packagingDesignController.ChangeCameraHeight(-_heightChange);
    }

    /// <summary>
    /// Call when it should rotate right.
    /// </summary>
    public void OnRotateRight()
    {
        _packagingDesignController.RotateDesignObject(_rotateAngle);
    }

    /// <summary>
    /// Call when it should rotate left.
    /// </summary>
    public void OnRotateLeft()
    {
        _packagingDesignController.RotateDesignObject(-_rotateAngle);
    }

    /// <summary>
    /// The method to clear the placed elements.
    /// </summary>
    public void OnClear()
    {
        // Only children with a PackagingDesignElementUI are removed, together with the scene
        // element each one refers to; Destroy is deferred to frame end, so the loop still visits
        // every child.
        foreach (Transform item in _contentElementsParent)
        {
            PackagingDesignElementUI designItemUi = item.GetComponent<PackagingDesignElementUI>();
            if (designItemUi == null)
            {
                continue;
            }
            Destroy(designItemUi.DesignElement?.gameObject);
            Destroy(designItemUi.gameObject);
        }
    }

    /// <summary>
    /// The method to refresh the place bar.
    /// </summary>
    private void RefreshPlaceBar()
    {
        // Running tweens are stopped first so rapid refreshes don't stack; the scale tween is
        // completed, which returns the text to its end scale before it shakes again.
        _spaceBar.DOKill();
        _spaceBarCurrent.transform.DOKill(true);

        // Casting first keeps the fraction, e.g. 30 of 120 gives 0.25.
        float fillAmount = (float)_packagingDesignController.CurrentSpaceCost / _packagingDesignController.MaxSpaceCost;
        _spaceBar.DOFillAmount(fillAmount, 0.1f);
        _spaceBar.DOColor(_placeBarGradient.Evaluate(fillAmount), 0.1f);
        _spaceBarCurrent.text = string.Format("{0}", _packagingDesignController.CurrentSpaceCost);
        _spaceBarCurrent.transform.DOShakeScale(0.1f, 1f, 10, 90f);
    }

    /// <summary>
    /// Call when it should go back.
    /// </summary>
    public void OnBack()
    {
        // While an element is being taken, back does nothing; otherwise it only closes an open
        // save/load window.
        if (_packagingDesignController.IsElementTaking)
        {
            return;
        }

        if (_createdPackagingDesignSaveLoadUI != null)
        {
            Manager.DeleteWindow(_createdPackagingDesignSaveLoadUI);
        }
    }

    /// <summary>
    /// Call when the window has been deleted.
    /// </summary>
    public void OnDeleteWindow()
    {
        // Unsubscribing stops the controller from calling into this window after deletion.
        _packagingDesignController.RefreshBar -= RefreshPlaceBar;
    }

    /// <summary>
    /// The method to switch panels.
    /// </summary>
    public void SwitchPanels(bool mainPanel)
    {
        // The movement panel always gets the opposite state of the main panel.
        _mainPanel.SetBool("OpenClose", mainPanel);
        _movementPanel.SetBool("OpenClose", !mainPanel);
    }

    /// <summary>
    /// The method to open save load window.
    /// </summary>
    public void OnOpenSaveLoadWindow()
    {
        // An earlier save/load window is deleted first so only one exists at a time.
        if (_createdPackagingDesignSaveLoadUI != null)
        {
            Manager.DeleteWindow(_createdPackagingDesignSaveLoadUI);
        }

        _createdPackagingDesignSaveLoadUI = Manager.CreateWindow(_saveLoadShapeUI, WindowManager.PauseMenuBasePriority).GetComponent<DesignSaveLoadUI>();
        _createdPackagingDesignSaveLoadUI.Initialize(_packagingDesignController);
        // Movement is blocked once the save/load window is shown.
        _packagingDesignController.BlockMovement = true;
    }

    /// <summary>
    /// The method to spawn an element.
    /// </summary>
    public void SpawnElement(PackagingElementInfo elementInfo, PackagingDesignElement element)
    {
        // Both the info and the scene element are needed, because the UI entry and the element are
        // linked in both directions through Initialize and SetUIElement.
        if (elementInfo == null || element == null)
        {
            return;
        }
        PackagingDesignElementUI chocolateDesignElement = Instantiate(_packagingElementUIPrefab, _contentElementsParent);
        chocolateDesignElement.Initialize(elementInfo, element);
        element.SetUIElement(chocolateDesignElement);
    }
}
