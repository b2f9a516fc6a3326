/*
 * Runs the packaging design mode: it spawns the chosen package prefab under a spawn point, lets
 * the player add, clone, rotate and restyle decal elements on it, and saves or loads layouts
 * through the design manager. Placed elements are children of the spawned object's Content
 * transform, so destroying that object also destroys them unless they are detached first. The
 * space budget (_currentSpaceCost against _maxSpaceCost) grows here on each spawn, clone or load
 * and shrinks in each element's OnDestroy. StartUse must run first because it creates the spawned
 * object, and CreateWindow must run before any call that touches the created UI.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using DG.Tweening;
using Logger = ObbeRelLogger.Logger;

public class PackagingDesignController : BaseDesignController
{
    #region Variables
    
    [field: Space(10)]
    [SerializeField] private PackagingDesignUI _packagingDesignUIPrefab;
    [SerializeField] private DesignBaseItem _spawnPrefab;
    [SerializeField] private Transform _spawnPoint;
    
    private PackagingDesignUI _createdPackagingDesignUI;
    /// <summary>
    /// The live package instance; its Content transform holds every placed element and is what Save
    /// walks.
    /// </summary>
    private DesignBaseItem _spawnedDesignObject;
    public DesignBaseItem SpawnedDesignObject { get => _spawnedDesignObject; }

    private Package _currentPackage;
    public Package CurrentPackage => _currentPackage;

    /// <summary>
    /// Accumulated target yaw in degrees, reseeded from the spawned prefab's rotation in StartUse
    /// and SetCurrentPackage.
    /// </summary>
    private float _angle;

    private PaperPattern _selectedPaperPattern;
    
    #endregion
    
    /// <summary>
    /// Skips the base ray logic entirely while the save/load panel exists.
    /// </summary>
    protected override void CheckRay()
    {
        if (_createdPackagingDesignUI.CreatedPackagingDesignSaveLoadUI != null) return;
        
        base.CheckRay();
    }
    
    #region Base

    /// <summary>
    /// CreateWindow adds the OnStart/OnEnd handlers and DeleteWindow removes them; a second
    /// CreateWindow without DeleteWindow would attach PauseBegin and PauseEnd twice.
    /// </summary>
    BlockingWindowOpener<PackagingDesignUI> _windowOpener = new BlockingWindowOpener<PackagingDesignUI>();

    /// <summary>
    /// The first package is the default; with no packages it logs and returns before base.StartUse
    /// runs.
    /// </summary>
    public override void StartUse()
    {
        var _packages = _designManager.Packages;
        
        if (_packages != null && _packages.Length > 0)
        {
            _currentPackage = _designManager.Packages[0];
        }
        else
        {
            Debug.LogWarning("No packaging in the manager");
            return;
        }

        _spawnedDesignObject = Instantiate(_currentPackage.PackagePrefab, _spawnPoint);
        
        // Ground height comes from Content's world y, so SpawnElement raycasts onto that surface.
        SetGroundHeight(_spawnedDesignObject.Content.transform.position.y);
        
        // Increments in RotateDesignObject are relative to the prefab's authored yaw, e.g. 180
        // plus 90 tweens to 270.
        _angle = _spawnedDesignObject.transform.rotation.eulerAngles.y;

        base.StartUse();
    }

    /// <summary>
    /// Destroying the package also destroys its elements, which refund their cost through
    /// OnDestroy.
    /// </summary>
    public override void StopUse()
    {
        base.StopUse();
        ClearCurrentElement();
        _selectedElement = null;
        _windowOpener.UnblockPlayer();
        Destroy(_spawnedDesignObject.gameObject);
    }

    public override void OnBack()
    {
        base.OnBack();
        _createdPackagingDesignUI.SwitchPanels(true);
        if (_createdPackagingDesignUI != null)
        {
            
            _createdPackagingDesignUI.OnBack();
        }
    }

    /// <summary>
    /// True shows the no-selection panel state; SetCurrentElement passes false for the editing
    /// state.
    /// </summary>
    public override void ClearCurrentElement()
    {
        base.ClearCurrentElement();
        _createdPackagingDesignUI.SwitchPanels(true);
    }
    
    public override void SetCurrentElement(BaseDesignElement newElement)
    {
        base.SetCurrentElement(newElement);
        _createdPackagingDesignUI.SwitchPanels(false);
    }

    /// <summary>
    /// Opens the UI under the design input state, then gives it the exit-modal callback, the
    /// element catalogue and this controller so it can call back here.
    /// </summary>
    public override void CreateWindow()
    {
        if (_windowOpener == null)
        {
            return;
        }        
        
        _windowOpener.OnStart += PauseBegin;
        _windowOpener.OnEnd += PauseEnd;

        _windowOpener.OnOpenWindow(_packagingDesignUIPrefab, out _createdPackagingDesignUI, new PlayerInputDesignState(_playerInputBlocker.InputManager));
        
        if (_createdPackagingDesignUI == null)
        {
            return;
        }
        _createdPackagingDesignUI.InitializeWindow(CreateExitModalWindow, _designManager.PackagingElementsInfo, this);
    }

    /// <summary>
    /// The old instance dies with its children, the UI list is cleared, and a fresh copy of
    /// _currentPackage's prefab is spawned.
    /// </summary>
    private void RestartDesignObject()
    {
        Destroy(_spawnedDesignObject.gameObject);
        _createdPackagingDesignUI.OnClear();
        _spawnedDesignObject = Instantiate(_currentPackage.PackagePrefab, _spawnPoint);
    }

    /// <summary>
    /// A new package type drops all elements with the old object and clears the UI list. The same
    /// type detaches the Content children to the scene root first, so they outlive the destroy and
    /// are returned for reparenting.
    /// </summary>
    private void RestartDesignObjectDurningSetNewPackage(out BaseDesignElement[] elements, bool isNewShape)
    {
        if (isNewShape)
        {
            elements = new List<BaseDesignElement>().ToArray();
            _createdPackagingDesignUI.OnClear();
        }
        else
        {
            elements = _spawnedDesignObject.Content.GetComponentsInChildren<BaseDesignElement>();       
        }
        
        foreach (var element in elements)
        {
            element.transform.parent = null;
        }
        
        Destroy(_spawnedDesignObject.gameObject);
    }

    /// <summary>
    /// DOKill stops a running tween so the new one starts from the current pose; because the target
    /// is absolute, two quick +90 calls from 0 end at 180.
    /// </summary>
    public override void RotateDesignObject(float angle)
    {
        _angle += angle;
        _spawnedDesignObject.transform.DOKill();
        
        _spawnedDesignObject.transform.DORotate(Vector3.up * _angle, 0.5f);
    }
    
    public override void DeleteWindow()
    {
        _windowOpener.OnStart -= PauseBegin;
        _windowOpener.OnEnd -= PauseEnd;
    }

    /// <summary>
    /// The remembered pattern is what Save writes into the layout.
    /// </summary>
    public void SetSelectedPaperPattern(PaperMaterial paperMaterial)
    {
        _selectedPaperPattern = paperMaterial.Pattern;
        _spawnedDesignObject.MaterialRenderer.material = paperMaterial.Material;
    }
    
    #endregion

    #region Element Cloning and Spawning

    /// <summary>
    /// Non-packaging elements, a full budget or a failed instantiation fall back to
    /// base.SpawnCloneElement. Budget example: PlaceCost 3 with 8 of 10 used gives 11 &gt; 10, so
    /// IsMaxSpace runs and nothing is cloned here.
    /// </summary>
    protected override BaseDesignElement SpawnCloneElement(BaseDesignElement elementToClone)
    {
        if (elementToClone is not PackagingDesignElement element)
        {
            return base.SpawnCloneElement(elementToClone);
        }

        if (element.ElementInfo.PlaceCost + _currentSpaceCost > _maxSpaceCost)
        {
            IsMaxSpace();
            return base.SpawnCloneElement(elementToClone);
        }
        
        _currentSpaceCost += element.ElementInfo.PlaceCost;
        RefreshBar?.Invoke();
        
        PackagingDesignElement designElement = Instantiate(_designManager.DesignElement, element.transform.position, element.transform.rotation);

        if (designElement == null)
        {
            return base.SpawnCloneElement(elementToClone);;

        }

        designElement.transform.SetParent(_spawnedDesignObject.Content);
        // Zeroing local y after parenting sets the clone flat on Content while keeping its x/z
        // offset.
        designElement.transform.localPosition = new Vector3(designElement.transform.localPosition.x, 0, designElement.transform.localPosition.z);
        
        designElement.Initialize(element.ElementInfo, this);
        _createdPackagingDesignUI.SpawnElement(element.ElementInfo, designElement);
        _createdPackagingDesignUI.SwitchPanels(false);
        designElement.SelectThisElementFromUI();

        _changed = true;
        return designElement;
    }

    /// <summary>
    /// Places the new element where the mouse ray meets the horizontal plane at _groundLevel,
    /// rotated like the package, then selects it through the UI.
    /// </summary>
    public void SpawnElement(PackagingElementInfo elementInfo)
    {
        // a element can't be spawned if there is already one selected
        if (_currentElement != null)
        {
            return;
        }

        if (elementInfo.PlaceCost + _currentSpaceCost > _maxSpaceCost)
        {
            IsMaxSpace();
            return;
        }
        
        _currentSpaceCost += elementInfo.PlaceCost;
        RefreshBar?.Invoke();

        var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        var groundPlane = new Plane(Vector3.up, _groundLevel);
        

        // Plane.Raycast returns false when the ray is parallel to the plane or points away from
        // it.
        if (!groundPlane.Raycast(ray, out var position))
        {
            return;
        }
        Vector3 groundPoint = ray.GetPoint(position);
        
        _selectedElement = Instantiate(_designManager.DesignElement, groundPoint, _spawnedDesignObject.transform.rotation);
        _selectedElement.transform.SetParent(_spawnedDesignObject.Content);
        _selectedElement.transform.localPosition = new Vector3(_selectedElement.transform.localPosition.x, 0, _selectedElement.transform.localPosition.z);

        if (_selectedElement is not PackagingDesignElement element)
        {
            return;
        }

        element.Initialize(elementInfo, this);
        _createdPackagingDesignUI.SpawnElement(elementInfo, element);
        _createdPackagingDesignUI.SwitchPanels(false);
        _selectedElement.SelectThisElementFromUI();

        _changed = true;
    }

    #endregion

    #region Save/Load

    /// <summary>
    /// Records the package type, Guid, paper pattern and each Content child's local pose, hands the
    /// record to the design manager and marks the design unchanged.
    /// </summary>
    public override void Save(string elementName)
    {
        // Create
        var packaging = new PackagingLayoutSaveInfo();
        packaging.PackagingName = elementName;
        packaging.PackageType = _currentPackage.PackageType;
        packaging.PackageGuid = _currentPackage.Guid;
        packaging.PaperPattern = _selectedPaperPattern;

        foreach (Transform element in _spawnedDesignObject.Content)
        {
            if (!element.TryGetComponent<PackagingDesignElement>(out var designElement))
            {
                return;
            }
            
            if (designElement == null)
            {
                continue;
            }

            var elementInfo = new PackagingElementSaveInfo(designElement);
            packaging.AddElement(elementInfo);
        }

        // Save
        Logger?.Log( UnityEngine.LogType.Log, "Packaging Design Controller",this, "Controller saved " + packaging.PackagingName + " layout", "", nameof(Save));
        _designManager.AddPackagingLayout(packaging);
        
        _changed = false;
    }

    /// <summary>
    /// Looks up the package by Guid and stops with an error if none matches. It then respawns that
    /// package, applies the paper material for the saved pattern, and rebuilds each element whose
    /// Guid is still in the catalogue. Unknown Guids are skipped and add no cost.
    /// </summary>
    public void LoadElements(PackagingLayoutSaveInfo saveInfo)
    {
        Package package = _designManager.Packages.FirstOrDefault(item => item.Guid == saveInfo.PackageGuid);
        if (package == null)
        {
            Logger?.Log( UnityEngine.LogType.Error, "Packaging Design Controller",this, "Package " + saveInfo.PackageGuid + " not found", "", nameof(LoadElements));
            return;
        }
        _currentPackage = package;
        
        // The restart spawns the saved package's prefab.
        RestartDesignObject();
        
        if (_spawnedDesignObject.MaterialRenderer != null)
        {
            _spawnedDesignObject.MaterialRenderer.material =
                _currentPackage.PaperMaterials.FirstOrDefault(item => item.Pattern == saveInfo.PaperPattern).Material;
            _selectedPaperPattern = saveInfo.PaperPattern;
        }
        
        var elements = saveInfo.Elements;
        
        if (elements != null && elements.Count > 0)
        {
            foreach (var elementToLoad in saveInfo.Elements)
            {
                var elementInfo = _designManager.PackagingElementsInfo.FirstOrDefault(item => item.Guid == elementToLoad.Guid);
                if (elementInfo != null)
                {

                    var element = Instantiate(_designManager.DesignElement);
                    
                    element.Initialize(elementInfo, this);
                    element.transform.SetParent(_spawnedDesignObject.Content);
                    // The saved local pose is relative to Content, so elements land correctly
                    // wherever the package sits or faces.
                    element.transform.localPosition = elementToLoad.Position.Vector3;
                    element.transform.localRotation = elementToLoad.Rotation.Quaternion;
                    _createdPackagingDesignUI.SpawnElement(elementInfo, element);
                    
                    _currentSpaceCost += element.ElementInfo.PlaceCost;
                }
            }
        }

        Logger?.Log( UnityEngine.LogType.Log, "Packaging Design Controller",this, "Controller saved " + saveInfo.PackagingName + " layout", "", nameof(LoadElements));
        RefreshBar?.Invoke();
        _changed = false;
    }
    
    /// <summary>
    /// Same-type swaps keep the detached elements: each drops to the new ground height in world
    /// space and is reparented to the new Content. On a type change the array is empty, and the old
    /// elements are destroyed and refund their cost.
    /// </summary>
    public void SetCurrentPackage(Package package)
    {
        bool isNewShape = _currentPackage.PackageType != package.PackageType;
        RestartDesignObjectDurningSetNewPackage(out var elements, isNewShape);
        _currentPackage = package;
        _spawnedDesignObject = Instantiate(_currentPackage.PackagePrefab, _spawnPoint);
        SetGroundHeight(_spawnedDesignObject.Content.transform.position.y);

        foreach (var element in elements)
        {
            element.transform.position = new Vector3(element.transform.position.x, GroundLevel.y, element.transform.position.z);
            element.transform.SetParent(_spawnedDesignObject.Content);
        }
        _angle = _spawnedDesignObject.transform.rotation.eulerAngles.y;
    }
    
    public void DeletePackageFromSavedList(PackagingLayoutSaveInfo saveInfo)
    {
        _designManager.RemovePackagingLayout(saveInfo);
    }
        
    #endregion
}
