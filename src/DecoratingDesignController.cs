/*
 * Runs the decorating mode of a design table: a final product accepted by
 * TryConnectIngredientToDesignTable becomes the edited object, CreateWindow opens the decorating
 * window and rebuilds decorations already saved on the product, and StartUse moves the product's
 * base onto the design layer. Spawning and cloning create random variants of a decorating item
 * under the product's DecoratingContent and charge its place cost against the space budget.
 * TryConfirmDecorating takes the needed items from the warehouse and saves the layout onto the
 * product, Save stores it as a named layout in the design manager, and StopUse hands the product
 * to the local player when a quick-access slot is free.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

public class DecoratingDesignController : BaseDesignController
{
    /// <summary>
    /// Warehouse from which TryConfirmDecorating takes one item per newly added decoration, and to
    /// which it returns those items if any item is missing.
    /// </summary>
    [ServiceLocatorComponent(true, false)]
    private WarehouseManager _warehouseManager;
    
    [SerializeField, Space(10f)]
    private DecoratingDesignUI _decoratingDesignUIPrefab;
    [SerializeField]
    private Transform _placePoint;
    [SerializeField]
    private LocalizedString _success;
    private DecoratingDesignUI _createdDesignUI;
    /// <summary>
    /// The final product being decorated. TryConnectIngredientToDesignTable sets it, and StopUse
    /// clears it after handing the product back.
    /// </summary>
    private FinalProduct _editedFinalProduct;
    /// <summary>
    /// Layout the product already carries. CreateWindow sets it from the product's saved
    /// decorations and each successful confirm replaces it, while StartUse resets it to null.
    /// Decorations matching it cost no warehouse items.
    /// </summary>
    private DecoratingLayoutSaveInfo _startDecorating;
    /// <summary>
    /// Working copy of the starting layout's entries. Each entry matched during a confirm is
    /// removed, so a second decoration of the same item is charged again.
    /// </summary>
    private List<DecoratingElementSaveInfo> _decoratingInside;
    private BlockingWindowOpener<DecoratingDesignUI> _windowOpener = new BlockingWindowOpener<DecoratingDesignUI>();
    /// <summary>
    /// Target yaw built up by RotateDesignObject and seeded from the product's current rotation in
    /// StartUse.
    /// </summary>
    private float _angle;
    /// <summary>
    /// The product's base item, found in StartUse. StopUse puts it back on the Default layer.
    /// </summary>
    private DesignBaseItem _designBaseItem;

    protected override void CheckRay()
    {
        // Scene ray checks are suspended while the save/load window created from the decorating UI
        // exists.
        if (_createdDesignUI.CreatedDesignSaveLoadUI != null)
        {
            return;
        }

        base.CheckRay();
    }

    public override void StartUse()
    {
        _angle = _editedFinalProduct.transform.rotation.eulerAngles.y;
        // If the product has no DesignBaseItem, the method returns before base.StartUse and the
        // mode does not start.
        if (!_editedFinalProduct.MyServiceLocator.TryGetServiceLocatorComponent<DesignBaseItem>(out _designBaseItem,
                false, true))
        {
            return;
        }

        // The base item moves to the same design layer that decorating elements are put on in
        // Initialize, and StopUse restores Default.
        _designBaseItem.gameObject.layer = LayerMask.NameToLayer("Design Layer");
        _startDecorating = null;
        // The ground height is the decorating content's world Y, which feeds the placement plane
        // used by SpawnElement.
        SetGroundHeight(_editedFinalProduct.DecoratingContent.transform.position.y);
        base.StartUse();
    }

    public override void StopUse()
    {
        base.StopUse();
        // Any element still being handled is dropped and the selection cleared before the product
        // is dealt with.
        ClearCurrentElement();
        _selectedElement = null;

        if (!_playerManager.LocalPlayer.TryGetServiceLocatorComponent<PickingUpItemControllerForPlayer>(out var pickingUpItemControllerForPlayer, false, true))
        {
            return;
        }

        // When every quick-access slot is full, the method returns before the product is marked,
        // moved back to the Default layer or picked up, and the references are kept.
        if (!pickingUpItemControllerForPlayer.QuickAccessItemBar.IsAnySlotEmpty())
        {
            return;
        }
        
        // The locator is captured before the product is changed, and the product's own
        // PickupAction then moves it to the local player.
        var targetServiceLocator = _editedFinalProduct.MyServiceLocator;
        _editedFinalProduct.TrySetSelfDecorating();
        _designBaseItem.gameObject.layer = LayerMask.NameToLayer("Default");
        
        if (targetServiceLocator.TryGetServiceLocatorComponent<PickupAction>(out var pickupAction, false, true))
        {
            pickupAction.Perform(_playerManager.LocalPlayer, targetServiceLocator, MyServiceLocator);
        }
        
        _designBaseItem = null;
        _editedFinalProduct = null;
        _windowOpener.UnblockPlayer();
    }

    public override void OnBack()
    {
        base.OnBack();
        _createdDesignUI.SwitchPanels(true);
        if (_createdDesignUI != null)
        {
            _createdDesignUI.OnBack();
        }
    }

    /// <summary>
    /// The window's panels follow the selection: clearing the current element switches with true
    /// and setting one switches with false, the same convention the spawn paths use.
    /// </summary>
    public override void ClearCurrentElement()
    {
        base.ClearCurrentElement();
        _createdDesignUI.SwitchPanels(true);
    }

    public override void SetCurrentElement(BaseDesignElement newElement)
    {
        base.SetCurrentElement(newElement);
        _createdDesignUI.SwitchPanels(false);
    }

    public override void CreateWindow()
    {
        if (_windowOpener == null)
        {
            return;
        }

        // Pause handlers are added on each call and removed only in DeleteWindow, so each
        // CreateWindow must be paired with a DeleteWindow or a later call subscribes them a second
        // time.
        _windowOpener.OnStart += PauseBegin;
        _windowOpener.OnEnd += PauseEnd;
        _windowOpener.OnOpenWindow(_decoratingDesignUIPrefab, out _createdDesignUI, new PlayerInputDesignState(_playerInputBlocker.InputManager));
        if (_createdDesignUI == null)
        {
            return;
        }

        _createdDesignUI.InitializeWindow(CreateExitModalWindow, _designManager.DecoratingElementsInfo, this);
        // Decorations already saved on the product are rebuilt as editable elements and kept as
        // the starting layout for the next confirm.
        if (_editedFinalProduct.InfoLayoutDecoratingLayoutSaveInfo != null)
        {
            _startDecorating = _editedFinalProduct.InfoLayoutDecoratingLayoutSaveInfo;
            LoadElements(_startDecorating);
        }
    }
    
    private void RestartDesignObject()
    {
        // Empties both the product's decorations and the window's element list, so LoadElements
        // starts from a bare product.
        _editedFinalProduct.ClearDecorations();
        _createdDesignUI.OnClear();
    }

    public override void RotateDesignObject(float angle)
    {
        // Angles build up in _angle, so two quick 90 degree turns from 0 target 180 even though
        // the first half-second tween is killed before it finishes.
        _angle += angle;
        _editedFinalProduct.transform.DOKill();
        _editedFinalProduct.transform.DORotate(Vector3.up * _angle, 0.5f);
    }

    public override void DeleteWindow()
    {
        _windowOpener.OnStart -= PauseBegin;
        _windowOpener.OnEnd -= PauseEnd;
    }

    protected override BaseDesignElement SpawnCloneElement(BaseDesignElement elementToClone)
    {
        // Elements of other types, and every failure path below, fall back to the base clone.
        if (elementToClone is not DecoratingDesignElement decoratingDesignElement)
        {
            return base.SpawnCloneElement(elementToClone);
        }
        
        // The clone must fit the budget. With a cost of 3, 8 already used and a maximum of 10, the
        // total of 11 exceeds 10, so IsMaxSpace reports it and no decorating clone is made.
        if (decoratingDesignElement.ElementInfo.PlaceCost + _currentSpaceCost > _maxSpaceCost)
        {
            IsMaxSpace();
            return base.SpawnCloneElement(elementToClone);
        }

        _currentSpaceCost += decoratingDesignElement.ElementInfo.PlaceCost;
        RefreshBar?.Invoke();
        // The clone is a random variant of the item rather than a copy of the source's variant,
        // and with three variants Random.Range(0, 3) returns 0, 1 or 2. It starts at the source's
        // world position and rotation.
        var decoratingElement = Instantiate(decoratingDesignElement.ElementInfo.DesignElements[Random.Range(0,decoratingDesignElement.ElementInfo.DesignElements.Length)], decoratingDesignElement.transform.position, decoratingDesignElement.transform.rotation);
        
        if (decoratingElement == null)
        {
            return base.SpawnCloneElement(elementToClone);
        }

        // Parenting under the decorating content makes the clone move with the product and be
        // picked up by AddElementsToDecorating when saving.
        decoratingElement.transform.SetParent(_editedFinalProduct.DecoratingContent);
        decoratingElement.transform.localPosition = new Vector3(decoratingElement.transform.localPosition.x, decoratingElement.transform.localPosition.y, decoratingElement.transform.localPosition.z);
        decoratingElement.Initialize(decoratingDesignElement.ElementInfo, this);
        // As in SpawnElement, the clone gets a list row, the panel switches to the
        // selected-element view and the clone becomes the selected element.
        _createdDesignUI.SpawnElement(decoratingDesignElement.ElementInfo, decoratingElement);
        _createdDesignUI.SwitchPanels(false);
        decoratingElement.SelectThisElementFromUI();
        _changed = true;
        return decoratingElement;
    }

    public void SpawnElement(DecoratingElementInfo elementInfo)
    {
        // Nothing spawns while another element is current.
        if (_currentElement != null)
        {
            return;
        }
        
        if (elementInfo.PlaceCost + _currentSpaceCost > _maxSpaceCost)
        {
            IsMaxSpace();
            return;
        }

        // The cost is charged before the ray test. The element appears where the mouse ray meets a
        // horizontal plane built from _groundLevel, and if the ray misses that plane nothing is
        // spawned.
        _currentSpaceCost += elementInfo.PlaceCost;
        RefreshBar?.Invoke();
        var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        var plane = new Plane(Vector3.up, _groundLevel);

        if (!plane.Raycast(ray, out var distanceToPlane))
        {
            return;
        }
        
        var position = ray.GetPoint(distanceToPlane);
        // A random variant is spawned with the product's rotation and then reparented under the
        // decorating content.
        _selectedElement = Instantiate(elementInfo.DesignElements[Random.Range(0,elementInfo.DesignElements.Length)], position, _editedFinalProduct.transform.rotation);
        _selectedElement.transform.SetParent(_editedFinalProduct.DecoratingContent);
        // Local Y is forced to 0.01, keeping the hit point's X and Z, so the element sits just
        // above the content's origin height.
        _selectedElement.transform.localPosition = new Vector3(_selectedElement.transform.localPosition.x, 0.01f, _selectedElement.transform.localPosition.z);
        
        if (_selectedElement is not DecoratingDesignElement decoratingSelectedElement)
        {
            return;
        }
        
        decoratingSelectedElement.Initialize(elementInfo, this);
        _createdDesignUI.SpawnElement(elementInfo, decoratingSelectedElement);
        _createdDesignUI.SwitchPanels(false);
        _selectedElement.SelectThisElementFromUI();
        _changed = true;
    }

    public bool CheckDecorationsOnFinalProduct()
    {
        // Returns true only when the product carries a saved layout with at least one element.
        if (_editedFinalProduct.InfoLayoutDecoratingLayoutSaveInfo == null)
        {
            return false;
        }

        var elements = _editedFinalProduct.InfoLayoutDecoratingLayoutSaveInfo.Elements;
        return elements != null && elements.Count > 0;
    }

    public bool TryConfirmDecorating()
    {
        // The layout is gathered under a fixed name, and only decorations not covered by the
        // starting layout cost warehouse items.
        DecoratingLayoutSaveInfo saveInfo = new DecoratingLayoutSaveInfo
        {
            DecoratingName = "Decorating"
        };
        _decoratingInside = null;
        
        Logger?.Log(LogType.Log, "Decorating Design Controller", this, $"Controller trying confirm decorating...");

        if (_startDecorating != null)
        {
            // Entries are matched by item GUID only, once each. A start with one item A and a new
            // layout with two A decorations charges a single A, and moving or swapping the variant
            // of an existing A costs nothing.
            _decoratingInside = new List<DecoratingElementSaveInfo>(_startDecorating.Elements);
        }

        AddElementsToDecorating(saveInfo);
        var takenIngredientsFromInventory = new List<ItemDataContainer>();

        foreach (var element in saveInfo.Elements)
        {
            if (_startDecorating != null)
            {
                if (_decoratingInside is { Count: > 0 })
                {
                    var existingElement = _decoratingInside.FirstOrDefault(item => item.ItemDataGuid == element.ItemDataGuid);

                    if (existingElement != null)
                    {
                        _decoratingInside.Remove(existingElement);
                        continue;
                    }
                }
            }
            
            // When a needed item is missing, every item taken so far in this call is returned to
            // the warehouse and nothing is saved.
            if (!_warehouseManager.TryGetInventoryItem(element.ItemDataGuid, out var takenItem))
            {
                foreach (var takenIngredient in takenIngredientsFromInventory)
                {
                    _warehouseManager.AddItemToInventory(takenIngredient, true);
                }

                Logger?.Log(LogType.Log, "Decorating Design Controller", this, $"Failed! No ingredients in warehouse!");
                return false;
            }
            
            takenIngredientsFromInventory.Add(takenItem);
            _warehouseManager.RemoveItemFromInventory(takenItem, true);
        }
        
        // The taken items' objects are destroyed only after every needed item was found.
        foreach (var takenIngredient in takenIngredientsFromInventory)
        {
            Destroy(takenIngredient.gameObject);
        }
        
        // The confirmed layout becomes the new starting layout, so confirming again without
        // changes finds every entry already paid for and charges nothing.
        ConfirmDecorating(saveInfo);
        _startDecorating = saveInfo;
        _createdDesignUI.RefreshAmount();
        _notificationsSystem.SendCenterNotification(_success, NotificationType.Information);
        Logger?.Log(LogType.Log, "Decorating Design Controller", this, $"Success!");
        _changed = false;
        return true;
    }

    private void ConfirmDecorating(DecoratingLayoutSaveInfo saveInfo)
    {
        _editedFinalProduct.SaveDecorations(saveInfo);
    }

    public override void Save(string elementName)
    {
        // Stores the current decorations as a named layout in the design manager, without taking
        // warehouse items or saving onto the product.
        DecoratingLayoutSaveInfo saveInfo = new DecoratingLayoutSaveInfo
        {
            DecoratingName = elementName
        };

        AddElementsToDecorating(saveInfo);
        Logger?.Log(LogType.Log, "Decorating Design Controller", this, $"Controller saved {saveInfo.DecoratingName} layout");
        _designManager.AddDecoratingLayout(saveInfo);
        _changed = false;
    }

    public void LoadElements(DecoratingLayoutSaveInfo saveInfo)
    {
        // Existing decorations are cleared first. Each saved entry is then matched to its item by
        // item GUID, and entries whose item is unknown are skipped.
        RestartDesignObject();
        
        if (saveInfo.Elements is { Count: > 0 })
        {
            foreach (var elementToLoad in saveInfo.Elements)
            {
                var decoratingInfo = _designManager.DecoratingElementsInfo.FirstOrDefault(item => item.ItemData.Guid == elementToLoad.ItemDataGuid);
                
                if (decoratingInfo != null)
                {
                    // Entries whose variant is no longer in the item's element list are skipped too.
                    var designElement = decoratingInfo.DesignElements.FirstOrDefault(element => element.Guid == elementToLoad.ElementGuid);
                    if (designElement == null)
                    {
                        continue;
                    }
                    var decoratingElement = Instantiate(designElement);
                    decoratingElement.Initialize(decoratingInfo, this);
                    decoratingElement.transform.SetParent(_editedFinalProduct.DecoratingContent);
                    // Position is restored as local to the decorating content and rotation as
                    // world rotation, the same way DecoratingElementSaveInfo records them.
                    decoratingElement.transform.localPosition = elementToLoad.Position.Vector3;
                    decoratingElement.transform.rotation = elementToLoad.Rotation.Quaternion;
                    _createdDesignUI.SpawnElement(decoratingInfo, decoratingElement);
                    // Each loaded element adds its place cost, and the bar is refreshed once after
                    // the loop.
                    _currentSpaceCost += decoratingElement.ElementInfo.PlaceCost;
                }
            }
        }

        Logger?.Log(LogType.Log, "Decorating Design Controller", this, $"Controller loaded {saveInfo.DecoratingName} layout");
        RefreshBar?.Invoke();
        // A freshly loaded layout counts as unchanged.
        _changed = false;
    }

    private void AddElementsToDecorating(DecoratingLayoutSaveInfo saveInfo)
    {
        if (saveInfo == null)
        {
            return;
        }

        // Whether or not a child matches a starting entry, one entry built from that child is
        // added, so the list follows the decorating children in order. Matched starting entries
        // are removed from the clone so each is used at most once.
        List<DecoratingElementSaveInfo> clonedDecoratingInside = null;

        if (_decoratingInside is { Count: > 0 })
        {
            clonedDecoratingInside = new List<DecoratingElementSaveInfo>(_decoratingInside);
        }

        foreach (Transform child in _editedFinalProduct.DecoratingContent)
        {
            // Children without a DecoratingDesignElement are left out of the layout.
            if (!child.TryGetComponent<DecoratingDesignElement>(out var decoratingDesignElement)
                || decoratingDesignElement == null)
            {
                continue;
            }
            
            var elementToSave = new DecoratingElementSaveInfo(decoratingDesignElement);

            if (clonedDecoratingInside is { Count: > 0 })
            {
                var existingElement = clonedDecoratingInside.FirstOrDefault(item => item.ItemDataGuid == elementToSave.ItemDataGuid);


                if (existingElement != null)
                {
                    clonedDecoratingInside.Remove(existingElement);
                    saveInfo.RemoveElement(existingElement);
                    existingElement = new DecoratingElementSaveInfo(decoratingDesignElement);
                    saveInfo.AddElement(existingElement);
                    continue;
                }
            }
            
            saveInfo.AddElement(elementToSave);
        }
    }

    public override bool TryConnectIngredientToDesignTable(Ingredient ingredient)
    {
        // Only final products can be decorated. Any other ingredient is refused and the current
        // product is kept.
        if (ingredient is not FinalProduct finalProduct)
        {
            return false;
        }

        _editedFinalProduct = finalProduct;
        return true;
    }
    
    public void DeleteDecoratingFromSavedList(DecoratingLayoutSaveInfo saveInfo)
    {
        _designManager.RemoveDecoratingLayout(saveInfo);
    }
}
