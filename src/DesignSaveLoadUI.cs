/*
 * Save/load window shared by the chocolate, packaging and decorating designers. Initialize stores
 * the controller, fills the input with the localized default name and lists saved layouts.
 * CreateLoadItems picks the matching layout list from DesignerManager by the controller's runtime
 * type and casts each instantiated prefab to the matching load-item class, so _loadItemPrefab must
 * be of that class. OnSave hands the typed name to the controller and closes the window, and
 * closing clears the BlockMovement flag that the design windows set when opening it.
 */
using DG.Tweening;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DesignSaveLoadUI : MonoBehaviour, IWindow, IServiceLocatorComponent
{
    [ServiceLocatorComponent(true)]
    private DesignerManager _shapesManager;

    [SerializeField]
    private TMP_InputField _textInput;
    [SerializeField]
    private Transform _content;
    [SerializeField]
    private BaseDesignLoadShapeItem _loadItemPrefab;
    [SerializeField]
    private LocalizedString newBlueprintName;

    private BaseDesignController _designController;

    public ServiceLocator MyServiceLocator { get; set; }
    public WindowManager Manager { get; set; }
    public GameObject MyObject { get { return gameObject; } }
    public int Priority { get; set; }
    public bool CanBeClosedByManager { get; set; }
    public bool IsOnTop { get; set; }
    public bool ShouldActivateCursor { get; set; }
    public bool ShouldDeactivateCrosshair { get; set; } = true;

    public void Initialize(BaseDesignController chocolateDesignController)
    {
        _designController = chocolateDesignController;
        // The LocalizedString converts to its text in the current language.
        _textInput.text = newBlueprintName;
        CreateLoadItems();
    }

    private void CreateLoadItems()
    {
        // The first matching type wins; a controller of none of these types gets an empty list.
        if (_designController is ChocolateDesignController controller)
        {
            foreach (ShapeLayoutSaveInfo saveInfo in _shapesManager.ShapeLayouts)
            {
                // as gives null when the prefab is not this class.
                var item = Instantiate(_loadItemPrefab, _content) as ChocolateDesignLoadShapeItem;
                item.Initialize(controller, saveInfo, this);
            }
        }
        else if (_designController is PackagingDesignController packagingController)
        {
            foreach (PackagingLayoutSaveInfo saveInfo in _shapesManager.PackagingElementsLayouts)
            {
                var item = Instantiate(_loadItemPrefab, _content) as PackagingDesignLoadItem;
                item.Initialize(packagingController, saveInfo, this);
            }
        }
        else if (_designController is DecoratingDesignController decoratingController)
        {
            foreach (DecoratingLayoutSaveInfo saveInfo in _shapesManager.DecoratingElementsLayouts)
            {
                var item = Instantiate(_loadItemPrefab, _content) as DecoratingDesignLoadItem;
                item.Initialize(decoratingController, saveInfo, this);
            }
        }
    }

    public void OnSave()
    {
        _designController.Save(_textInput.text);
        CloseThisWindow();
    }

    public void CloseThisWindow()
    {
        // The window is removed first, then movement is allowed again.
        Manager.DeleteWindow(this);
        _designController.BlockMovement = false;
    }
}
