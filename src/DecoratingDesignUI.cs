/*
 * Drives the decorating design window. InitializeWindow stores the controller, builds one
 * catalogue button per decoration sorted by reputation level, fills stock counts from the
 * warehouse and subscribes the space bar to RefreshBar. Placed decorations get rows through
 * SpawnElement, and OnClear removes both the rows and their scene objects. OnConfirm shows a
 * yes/no modal first when the controller's final-product check returns true, and a failed confirm
 * produces a warning notification. Camera and rotation buttons forward fixed steps, and one
 * save/load window can be open at a time, with movement blocked until it closes.
 */
using DG.Tweening;
using I2.Loc;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DecoratingDesignUI : MonoBehaviour, IWindow, IServiceLocatorComponent
{
    [ServiceLocatorComponent(true)]
    private DesignerManager _designManager;
    /// <summary>
    /// Shows the warning when confirming fails.
    /// </summary>
    [ServiceLocatorComponent(true)]
    private NotificationsSystem _notificationsSystem;
    /// <summary>
    /// Source of the stock counts shown on catalogue buttons.
    /// </summary>
    [ServiceLocatorComponent(true)]
    private WarehouseManager _warehouseManager;
    /// <summary>
    /// Opens the yes/no modal on confirm.
    /// </summary>
    [ServiceLocatorComponent(true)]
    private ModalWindowManager _modalWindowManager;

    [SerializeField]
    private float _rotateAngle = 45f;
    [SerializeField]
    private float _heightChange = 0.1f;
    [SerializeField]
    private Gradient _placeBarGradient;
    /// <summary>
    /// Title and body of the confirm modal.
    /// </summary>
    [SerializeField]
    private LocalizedString _modalTitle;
    [SerializeField]
    private LocalizedString _modalDescription;
    /// <summary>
    /// Warning text shown when TryConfirmDecorating fails.
    /// </summary>
    [SerializeField]
    private LocalizedString _noDecorations;
    [SerializeField]
    private Button _backButton;
    [SerializeField]
    private Transform _contentParent;
    [SerializeField]
    private Transform _contentElementsParent;
    [SerializeField]
    private DecoratingDesignItemUI _decoratingDesignItemPrefab;
    [SerializeField]
    private DecoratingDesignElementUI _decoratingElementUIPrefab;
    [SerializeField]
    private DesignSaveLoadUI _saveLoadUI;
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

    private DecoratingDesignController _decoratingDesignController;
    private DesignSaveLoadUI _createdDesignSaveLoadUI;

    /// <summary>
    /// Catalogue buttons are kept here so RefreshAmount can update their counts without searching
    /// the hierarchy.
    /// </summary>
    private List<DecoratingDesignItemUI> _spawnedElements = new List<DecoratingDesignItemUI>();

    public ServiceLocator MyServiceLocator { get; set; }
    public WindowManager Manager { get; set; }
    public GameObject MyObject { get { return gameObject; } }
    public int Priority { get; set; }
    public bool CanBeClosedByManager { get; set; }
    public bool IsOnTop { get; set; } = true;
    public bool ShouldActivateCursor { get; set; } = true;
    public bool ShouldDeactivateCrosshair { get; set; } = true;

    public DesignSaveLoadUI CreatedDesignSaveLoadUI => _createdDesignSaveLoadUI;

    /// <summary>
    /// The controller is stored first because spawning checks the player's reputation level and the
    /// bar needs MaxSpaceCost.
    /// </summary>
    public void InitializeWindow(UnityAction onBack, DecoratingElementInfo[] designElements, DecoratingDesignController designController)
    {
        _backButton.onClick.AddListener(onBack);
        _decoratingDesignController = designController;
        SpawnDesignItems(designElements);
        _decoratingDesignController.RefreshBar += RefreshPlaceBar;
        _spaceBarMax.text = $"{_decoratingDesignController.MaxSpaceCost}";
        RefreshPlaceBar();
        SwitchPanels(true);
    }

    private void SpawnDesignItems(DecoratingElementInfo[] designElements)
    {
        // Ascending and stable, so locked decorations come last and equal levels keep their order.
        foreach (var shapeInfo in designElements.OrderBy(element => element.ItemData.ReputationLevel).ToList())
        {
            // Example: at player level 2, a level 2 decoration is unlocked and a level 3 one is
            // blocked.
            bool unlock = shapeInfo.ItemData.ReputationLevel <= _decoratingDesignController.GetPlayerReputationLevel();
            var item = Instantiate(_decoratingDesignItemPrefab, _contentParent);
            item.InitializeDesignItem(shapeInfo, _decoratingDesignController, unlock);
            _spawnedElements.Add(item);
        }

        // Counts are filled once, after all buttons exist.
        RefreshAmount();
    }

    /// <summary>
    /// A decoration with no warehouse stock entry shows 0 instead of keeping an old count.
    /// </summary>
    public void RefreshAmount()
    {
        foreach (var element in _spawnedElements)
        {
            if (_warehouseManager.TryGetStock(element.ElementInfo.ItemData, out WarehouseStock stock))
            {
                element.RefreshAmount(stock.Amount);
            }
            else
            {
                element.RefreshAmount(0);
            }
        }
    }

    public void OnCameraUp()
    {
        _decoratingDesignController.ChangeCameraHeight(_heightChange);
    }

    public void OnCameraDown()
    {
        _decoratingDesignController.ChangeCameraHeight(-_heightChange);
    }

    public void OnRotateRight()
    {
        _decoratingDesignController.RotateDesignObject(_rotateAngle);
    }

    public void OnRotateLeft()
    {
        _decoratingDesignController.RotateDesignObject(-_rotateAngle);
    }

    /// <summary>
    /// Same clearing as the chocolate window: only children with DecoratingDesignElementUI are
    /// removed, together with their linked scene element.
    /// </summary>
    public void OnClear()
    {
        foreach (Transform child in _contentElementsParent)
        {
            var element = child.GetComponent<DecoratingDesignElementUI>();

            if (element == null) { continue; }

            // The piece goes at once, so it gives its space back before a load counts the loaded ones.
            DestroyImmediate(element.DesignElement?.gameObject);
            Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// When the check returns true, Confirm is handed to the modal as its yes callback and the
    /// method returns, so confirming then happens only on yes; otherwise it confirms straight away.
    /// </summary>
    public void OnConfirm()
    {
        if (_decoratingDesignController.CheckDecorationsOnFinalProduct())
        {
            _modalWindowManager.CreateModalWindowYesNo(Confirm, null, _modalTitle, _modalDescription);
            return;
        }

        Confirm();
    }

    private void Confirm()
    {
        // A false result triggers the _noDecorations warning.
        if (!_decoratingDesignController.TryConfirmDecorating())
        {
            _notificationsSystem.SendCenterNotification(_noDecorations, NotificationType.Warning);
        }
    }

    private void RefreshPlaceBar()
    {
        // Same refresh as the chocolate window; example: 45 of 60 gives 0.75 for both the fill and
        // the gradient sample.
        _spaceBar.DOKill();
        _spaceBarCurrent.transform.DOKill(true);
        float fillValue = (float)_decoratingDesignController.CurrentSpaceCost / _decoratingDesignController.MaxSpaceCost;
        _spaceBar.DOFillAmount(fillValue, .1f);
        _spaceBar.DOColor(_placeBarGradient.Evaluate(fillValue), 0.1f);
        _spaceBarCurrent.text = $"{_decoratingDesignController.CurrentSpaceCost}";
        _spaceBarCurrent.transform.DOShakeScale(0.1f, 1, 10);
    }

    public void OnBack()
    {
        // Ignored while an element is being taken; otherwise it only closes an open save/load
        // window.
        if (_decoratingDesignController.IsElementTaking) { return; }

        if (_createdDesignSaveLoadUI != null)
        {
            Manager.DeleteWindow(_createdDesignSaveLoadUI);
        }
    }

    public void OnDeleteWindow()
    {
        // Stops the controller from calling into this window after it is deleted.
        _decoratingDesignController.RefreshBar -= RefreshPlaceBar;
    }

    public void SwitchPanels(bool mainPanel)
    {
        // The two animators always get opposite values, so only one panel is open.
        _mainPanel.SetBool("OpenClose", mainPanel);
        _movementPanel.SetBool("OpenClose", !mainPanel);
    }

    /// <summary>
    /// Any previous save/load window is deleted before a new one is made, and movement is blocked
    /// until that window's CloseThisWindow clears it.
    /// </summary>
    public void OnOpenSaveLoadWindow()
    {
        if (_createdDesignSaveLoadUI != null)
        {
            Manager.DeleteWindow(_createdDesignSaveLoadUI);
        }

        _createdDesignSaveLoadUI = Manager.CreateWindow(_saveLoadUI, WindowManager.PauseMenuBasePriority).GetComponent<DesignSaveLoadUI>();
        _createdDesignSaveLoadUI.Initialize(_decoratingDesignController);
        _decoratingDesignController.BlockMovement = true;
    }

    /// <summary>
    /// Adds a row for a placed decoration and links both ways through SetUIElement; nothing happens
    /// if either argument is null.
    /// </summary>
    public void SpawnElement(DecoratingElementInfo elementInfo, DecoratingDesignElement element)
    {
        if (elementInfo == null || element == null)
        {
            return;
        }

        var elementUI = Instantiate(_decoratingElementUIPrefab, _contentElementsParent);
        elementUI.Initialize(elementInfo, element);
        element.SetUIElement(elementUI);
    }
}
