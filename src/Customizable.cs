/*
 * Tracks one customizable object's committed ("current") and previewed ("viewed") material, shape
 * and part choices, and switches child renderers and models to match while a customization session
 * runs. CustomAwake subscribes handlers to CustomizationManager events and captures the starting
 * state from the scene. The change events then drive SetNewMaterial, SetModel, SetParts and
 * SetPartsColor, which update the viewed fields and report price, reputation and bought state
 * through AssignMeToShopList. OnEndCustomization reaches SetChanges, which either restores the
 * captured snapshot or re-reads the scene as the new current state. CollectData and Initialize
 * move current state and bought types to and from CustomizableSaveData, and OnDestroy removes the
 * subscriptions under the same flag checks.
 */
using System;
using System.Collections.Generic;
using Cinemachine;
using I2.Loc;
using SaveSystem;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;

public class Customizable : MonoBehaviour, IServiceLocatorComponent, IAwake, ILogger
{
    [ServiceLocatorComponent(true, false)]
    private CustomizationManager _customizationManager;

    [SerializeField] private Transform _models;

    [SerializeField] private CustomizationContainer _materialContainer;

    [SerializeField] private Room _room;

    [SerializeField] private CustomizableObjectType _customizableObjectType;

    [Space(10f)]
    [Header("Shape settings:")]
    [SerializeField]
    private bool _shapeshifter;

    [SerializeField] private ModelsContainer _modelsContainer;

    [SerializeField] private bool _hasCustomParts;

    [SerializeField] private List<CustomParts> _parts;

    /// <summary>
    /// The viewed type is what is shown during a preview, and the current type is the committed
    /// one. Comparing the two decides the currentStyle flag sent to the shop list and whether index
    /// 0 is reported to the manager.
    /// </summary>
    private MaterialType _viewedMaterialType = MaterialType.Default;

    private MaterialType _currentMaterialType;
    
    /// <summary>
    /// The viewed part lists start as copies of the current ones in CustomAwake and then grow by
    /// appends from SetParts and SetPartsColor. The current lists are filled in group order by the
    /// GetPrevious*ForParts methods and are saved.
    /// </summary>
    private List<MaterialType> _viewedMaterialTypeForParts = new List<MaterialType>();

    private List<MaterialType> _currentMaterialTypeForParts = new List<MaterialType>();

    private ShapeType _viewedShapeType;

    private ShapeType _currentShapeType;

    private List<int> _viewedShapeIndexForParts = new List<int>();

    private List<int> _currentShapeIndexForParts = new List<int>();

    /// <summary>
    /// These three lists are the snapshot that GetPreviousMaterial takes and SetPreviousMaterial
    /// restores. They hold the renderers, all their materials flattened into one list, and each
    /// renderer's material count, which is needed to slice the flat list back apart.
    /// </summary>
    private List<Material> _listOfMaterialsOnStart = new List<Material>();

    private List<Renderer> _listOfMeshOnStart = new List<Renderer>();

    private List<int> _materialCountsOnStart = new List<int>();

    /// <summary>
    /// Holds the types treated as owned. A type in this list is priced 0 by
    /// CheckForPriceByMaterialType and reported as bought. GetPreviousMaterial adds the committed
    /// type on each capture and skips types that are already present.
    /// </summary>
    private List<MaterialType> _boughtMaterialTypes = new List<MaterialType>();

    public string CustomizationGuid;

    /// <summary>
    /// Set only by SetCurrentMaterial; WasChanged compares it with the viewed type, not with the
    /// current type.
    /// </summary>
    private MaterialType _materialTypeOnStart;

    [field: ServiceLocatorComponent(true, false)]
    public ObbeRelLogger.Logger Logger { get; set; }
    
    public bool WasChanged => (_materialTypeOnStart != _viewedMaterialType);

    public MaterialType CurrentMaterialType => _currentMaterialType;
    
    public ServiceLocator MyServiceLocator { get; set; }
    
    public Room Room => _room;
    
    public CustomizableObjectType CustomizableObjectType => _customizableObjectType;

    public CustomizationContainer MaterialContainer => _materialContainer;

    public ModelsContainer ModelsContainer => _modelsContainer;

    public List<CustomParts> Parts => _parts;

    public bool Shapeshifter => _shapeshifter;

    public bool HasCustomParts => _hasCustomParts;

    /// <summary>
    /// Keeps an existing id and only generates a new GUID when the field is null or empty, so
    /// repeated calls do not change the id that CollectData writes into the save.
    /// </summary>
    public void SetGuid()
    {
        if (!string.IsNullOrEmpty(CustomizationGuid))
            return;
        
        CustomizationGuid = System.Guid.NewGuid().ToString();
    }

    private bool _guidIsEmpty => string.IsNullOrEmpty(CustomizationGuid);

    void Start() {
        (this as ILogger).TryRegisterLogger();
    }
    
    /// <summary>
    /// Reads the type from the first child renderer's material only. With no renderers it logs and
    /// leaves _materialTypeOnStart unchanged.
    /// </summary>
    public void SetCurrentMaterial()
    {
        var materials = GetComponentsInChildren<Renderer>();

        if (materials == null || materials.Length <= 0)
        {
            Logger?.Log(LogType.Log, nameof(Customizable), this,
                    $"There's no any renderers.",
                callingFunction: nameof(SetCurrentMaterial));
            return;
        }

        _materialTypeOnStart = _materialContainer.GetMaterialType(materials[0].material);
    }
    
    /// <summary>
    /// Handlers are subscribed before the initial capture. Shape handlers are added only for
    /// shapeshifters and part handlers only when _hasCustomParts is set, and OnDestroy repeats
    /// these same checks when unsubscribing.
    /// </summary>
    public void CustomAwake()
    {
        _customizationManager.OnChangeColor += SetNewMaterial;
        _customizationManager.OnStartCustomization += GetPreviousMaterial;
        _customizationManager.OnEndCustomization += SetChanges;
        _customizationManager.OnUpdateCustomizationMaterialInfo += SendColorInfoToCustomizationManager;
        _customizationManager.OnUpdateCustomizationShapeInfo += SendShapeInfoToCustomizationManager;
        
        _customizationManager.OnUpdateCustomizationMaterialInfoForParts +=
            SendColorInfoToCustomizationManagerForParts;
        
        _customizationManager.OnUpdateCustomizationShapeInfoForParts +=
            SendShapeInfoToCustomizationManagerForParts;

        if (_shapeshifter)
        {
            _customizationManager.OnChangeShapeType += SetModel;
        }

        if (_hasCustomParts)
        {
            _customizationManager.OnChangePartShape += SetParts;
            _customizationManager.OnChangePartColor += SetPartsColor;
        }

        // Captures the current material from the scene and then starts the preview equal to it, so
        // nothing counts as changed at the start.
        GetPreviousMaterial();

        _viewedMaterialType = _currentMaterialType;

        if (_shapeshifter)
        {
            GetPreviousShape();
            
            _viewedShapeType = _currentShapeType;
        }

        if (_hasCustomParts)
        {
            GetPreviousMaterialForParts();
            GetPreviousShapeForParts();

            // The viewed lists are copied rather than shared, so preview appends leave the current
            // lists untouched. If a current list is empty, its viewed list keeps its earlier
            // contents.
            if (_currentMaterialTypeForParts is { Count: > 0 })
            {
                _viewedMaterialTypeForParts = new List<MaterialType>(_currentMaterialTypeForParts);
            }
            
            if (_currentShapeIndexForParts is { Count: > 0 })
            {
                _viewedShapeIndexForParts = new List<int>(_currentShapeIndexForParts);
            }
        }
    }

    /// <summary>
    /// Applies the container's material array for type to every child renderer. When the container
    /// has no entry for type (null), the renderers and _viewedMaterialType are left as they were.
    /// SetModel calls this after a shape switch, and Initialize calls it when loading a save.
    /// </summary>
    private void SetNewMaterial(MaterialType type)
    {
        if (_materialContainer == null) return;
        
        var materials = GetComponentsInChildren<Renderer>();

        if (materials == null || materials.Length <= 0)
        {
            Logger?.Log(LogType.Log, nameof(Customizable), this,
                    $"There's no any renderers.",
                callingFunction: nameof(SetNewMaterial));
            return;
        }

        foreach (var material in materials)
        {
            if (_materialContainer.GetMaterials(type) != null)
            {
                material.materials = _materialContainer.GetMaterials(type);

                _viewedMaterialType = type;
            }
        }
    }

    /// <summary>
    /// Room.AllRooms matches any room, and the object type must also match. MaterialType.None
    /// cancels the preview by restoring the snapshot, MaterialType.Current shows the committed
    /// type, and any other value previews that type.
    /// </summary>
    private void SetNewMaterial(Room room, CustomizableObjectType objectType, MaterialType type)
    {
        if (_materialContainer == null) return;

        if (room == Room.AllRooms || _room == room)
        {
            if (_customizableObjectType != objectType) return;
            
            if (type == MaterialType.None)
            {
                SetPreviousMaterial();

                // The cancel path reports a zero price with currentStyle true and bought false.
                // The reputation level is read here, before the reset below, so it comes from the
                // type that was being previewed.
                _customizationManager?.AssignMeToShopList(
                    _room,
                    _customizableObjectType, 
                    currentStyle: true,
                    price: 0,
                    reputationLevel: _materialContainer.GetReputationLevelOfMaterial(_viewedMaterialType),
                    bought: false
                );
                
                // The preview now equals the committed type again. The return skips the general
                // shop-list report at the end of the method.
                _viewedMaterialType = _currentMaterialType;
                return;
            }

            var materials = GetComponentsInChildren<Renderer>();

            if (materials == null || materials.Length <= 0)
            {
                Logger?.Log(LogType.Log, nameof(Customizable), this,
                        $"There's no any renderers.",
                    callingFunction: nameof(SetNewMaterial));
                return;
            }
            
            if (type == MaterialType.Current)
            {
                foreach (var material in materials)
                {
                    material.materials = _materialContainer.GetMaterials(_currentMaterialType);
                    
                    _viewedMaterialType = _currentMaterialType;
                }
            }
            else
            {
                foreach (var material in materials)
                {
                    material.materials = _materialContainer.GetMaterials(type);
                    
                    _viewedMaterialType = type;
                }
            }
            
            // The price comes from CheckForPriceByMaterialType, so owned types cost 0. For
            // example, previewing an unowned type whose storage price is 50 reports price 50,
            // currentStyle false and bought false. Previewing the committed type reports price 0,
            // currentStyle true and bought true, because GetPreviousMaterial marked that type as
            // bought.
            _customizationManager?.AssignMeToShopList(
                room: _room,
                obj: _customizableObjectType,
                price: CheckForPriceByMaterialType(_viewedMaterialType),
                reputationLevel: _materialContainer.GetReputationLevelOfMaterial(_viewedMaterialType),
                currentStyle: _viewedMaterialType == _currentMaterialType,
                bought: _boughtMaterialTypes.Contains(_viewedMaterialType));
        }
    }

    /// <summary>
    /// Ends a session. With false, the snapshot is put back. With true, the renderers, active shape
    /// and active part models are re-read as the committed state, which also refreshes the
    /// snapshot. In both cases the preview is then reset to the current material type.
    /// </summary>
    private void SetChanges(bool choice)
    {
        if (!choice)
        {
            SetPreviousMaterial();
        }
        else
        {
            GetPreviousMaterial();
            GetPreviousShape();
            
            // These append to the part lists, so the lists are cleared first to hold only this
            // session's state.
            _currentMaterialTypeForParts.Clear();
            _currentShapeIndexForParts.Clear();
            GetPreviousMaterialForParts();
            GetPreviousShapeForParts();
        }

        ResetViewedMaterialType();
    }

    /// <summary>
    /// Hides every shape model, then shows each model whose ShapeType matches; ShapeType.Current
    /// stands for the committed shape. If no entry matches, all models stay hidden and
    /// _viewedShapeType keeps its old value.
    /// </summary>
    private void SetModel(Room room, CustomizableObjectType objectType, ShapeType type)
    {
        if (_room != room || _customizableObjectType != objectType) return;
        
        if (!_shapeshifter) return;
        if (_modelsContainer == null) return;

        foreach (var shape in _modelsContainer.Shapes)
        {
            shape.Model.SetActive(false);
        }
        
        if (type == ShapeType.Current)
        {
            foreach (var shape in _modelsContainer.Shapes)
            {
                if (shape.ShapeType == _currentShapeType)
                {
                    shape.Model.SetActive(true);

                    _viewedShapeType = _currentShapeType;
                }
            }
        }
        else
        {
            foreach (var shape in _modelsContainer.Shapes)
            {
                if (shape.ShapeType == type)
                {
                    shape.Model.SetActive(true);

                    _viewedShapeType = type;
                }
            }
        }
        
        // Reapplies the viewed material so that the renderers now active under this object show it
        // as well.
        SetNewMaterial(_viewedMaterialType);

        // The shape's price and reputation come from the models container. Bought is fixed to
        // false, and currentStyle is true when the shown shape is the committed one.
        _customizationManager?.AssignMeToShopList(
            _room,
            _customizableObjectType, 
            _modelsContainer.GetPriceOfShape(_viewedShapeType),
            _modelsContainer.GetReputationLevelOfShape(_viewedShapeType),
            _viewedShapeType == _currentShapeType,
            bought: false
        );
    }
    
    /// <summary>
    /// Shows the part model whose GameObject name equals modelName within the part group whose item id
    /// equals itemId, and hides the rest of that group.
    /// </summary>
    private void SetParts(Room room, CustomizableObjectType objectType, string itemId, string modelName)
    {
        if (room != _room || objectType != _customizableObjectType) return;
        if (itemId == null) return;

        if (!HasCustomParts) return;

        foreach (var part in _parts)
        {
            if (part.ItemData.Id == itemId)
            {
                // j is the model's position inside its group. The position of the model that is
                // shown gets appended to the viewed index list, so repeated calls make that list
                // longer instead of replacing an entry.
                int j = 0;

                foreach (var model in part.Parts)
                {
                    model.SetActive(false);

                    if (model.name == modelName)
                    {
                        model.SetActive(true);

                        _viewedShapeIndexForParts.Add(j);
                    }

                    j++;
                }
            }
        }
    }

    /// <summary>
    /// Sets the storage's material array for materialType on every model of the matching group. The
    /// outer loop runs once per material that the storage lists, so the same array is assigned
    /// repeatedly and materialType is appended once per model per pass. For example, 4 listed
    /// materials and 3 models give 12 appends.
    /// </summary>
    private void SetPartsColor(Room room, CustomizableObjectType objectType, string itemId, MaterialType materialType)
    {
        if (room != _room || objectType != _customizableObjectType) return;
        if (itemId == null) return;
        
        if (!HasCustomParts) return;

        foreach (var part in _parts)
        {
            if (part.ItemData.Id == itemId)
            {
                foreach (var material in part.MaterialStorage.GetListOfMaterials())
                {
                    foreach (var model in part.Parts)
                    {
                        model.GetComponent<Renderer>().materials = part.MaterialStorage.GetMaterials(materialType);

                        _viewedMaterialTypeForParts.Add(materialType);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs from CustomAwake, on OnStartCustomization, and when a session is accepted. It clears
    /// the snapshot before refilling it. With no renderers the snapshot stays empty and the current
    /// type keeps its old value.
    /// </summary>
    private void GetPreviousMaterial()
    {
        _listOfMaterialsOnStart.Clear();
        _listOfMeshOnStart.Clear();
        _materialCountsOnStart.Clear();

        var materials = GetComponentsInChildren<Renderer>();
        
        if (materials == null || materials.Length <= 0)
        {
            Logger?.Log(LogType.Log, nameof(Customizable), this,
                    $"There's no any renderers.",
                callingFunction: nameof(GetPreviousMaterial));
            return;
        }
        
        // Only the first renderer decides the current type. A material that matches no storage
        // entry yields MaterialType.None.
        _currentMaterialType = _materialContainer.GetMaterialType(materials[0].material);

        foreach (var material in materials)
        {
            _listOfMeshOnStart.Add(material);
            // Materials from all renderers go into one flat list; the per-renderer counts let
            // SetPreviousMaterial give each renderer its own part of that list.
            var rendererMaterials = material.materials;
            _listOfMaterialsOnStart.AddRange(rendererMaterials);
            _materialCountsOnStart.Add(rendererMaterials.Length);
        }

        // The committed type counts as owned, so later previews of it are priced 0 and reported as
        // bought.
        if (_boughtMaterialTypes.Contains(_currentMaterialType)) return;
        
        _boughtMaterialTypes.Add(_currentMaterialType);
        
    }

    /// <summary>
    /// Scans this transform's direct children, not the models container, and takes the name of the
    /// first active child as the current shape. A name missing from the container gives
    /// ShapeType.None. The shop-list report at the end runs only when no direct child is active.
    /// </summary>
    private void GetPreviousShape()
    {
        if (!_shapeshifter) return;
        if (_modelsContainer == null) return;
        
        var models = new List<GameObject>();
        
        foreach (Transform model in transform)
        {
            models.Add(model.gameObject);
        }
        
        foreach (var child in models)
        {
            if (child.activeInHierarchy)
            {
                _currentShapeType = _modelsContainer.GetShapeTypeOfShape(child.name);
                
                return;
            }
        }
        
        _customizationManager?.AssignMeToShopList(
            _room,
            _customizableObjectType, 
            _modelsContainer.GetPriceOfShape(_currentShapeType), 
            _modelsContainer.GetReputationLevelOfShape(_currentShapeType),
            _viewedMaterialType == _currentMaterialType,
            bought: false
        );
    }

    /// <summary>
    /// Appends one material type for each active, non-null model, in group order and then model
    /// order, and does not clear the list first. Each active part model is expected to carry a
    /// Renderer.
    /// </summary>
    private void GetPreviousMaterialForParts()
    {
        if (!_hasCustomParts) return;
        if (_parts.Count == 0) return;

        foreach (var part in _parts)
        {
            if (part.Parts is { Count: > 0 })
            {
                foreach (var model in part.Parts)
                {
                    if (model == null) continue;
                    
                    if (model.activeInHierarchy)
                    {
                        _currentMaterialTypeForParts.Add(part.MaterialStorage.GetMaterialType(model.GetComponent<Renderer>().material));
                    }
                }
            }
        }
    }

    /// <summary>
    /// count runs across all groups rather than restarting per group, and the method returns at the
    /// first active model, so at most one index is added. For example, group A with 3 inactive
    /// models followed by group B whose first model is active adds 3.
    /// </summary>
    private void GetPreviousShapeForParts()
    {
        if (!HasCustomParts) return;
        if (_parts.Count == 0) return;
        
        int count = 0;

        foreach (var part in _parts)
        {
            foreach (var model in part.Parts)
            {
                if (model == null)
                {
                    count++;
                    continue;
                }
                
                if (!model.activeInHierarchy)
                {
                    count++;
                    continue;
                }
                
                _currentShapeIndexForParts.Add(count);

                return;
            }
        }
    }

    private void SetPreviousMaterial()
    {
        var materials = GetComponentsInChildren<Renderer>();

        if (materials == null || materials.Length <= 0)
        {
            Logger?.Log(LogType.Log, nameof(Customizable), this,
                    $"There's no any renderers.",
                callingFunction: nameof(SetPreviousMaterial));
            return;
        }

        // Walks the captured renderer list and gives each captured renderer its own materials;
        // the captured renderers take the place of the live ones.
        var offset = 0;
        // Nothing is restored when the snapshot is empty. For example, counts [2, 3] give the
        // slices GetRange(0, 2) and GetRange(2, 3), so the second renderer receives flat entries 2
        // to 4.
        for (var i = 0; i < _listOfMeshOnStart.Count; i++)
        {
            if (_listOfMeshOnStart != null && _listOfMeshOnStart.Count > 0)
            {
                if (_listOfMaterialsOnStart != null && _listOfMaterialsOnStart.Count > 0)
                {
                    if (i == 0) materials = _listOfMeshOnStart.ToArray();
                    _listOfMeshOnStart[i].materials =
                        _listOfMaterialsOnStart.GetRange(offset, _materialCountsOnStart[i]).ToArray();
                    offset += _materialCountsOnStart[i];
                }
            }
        }

        // Part models are then hidden and re-shown only when some renderer in materials has the
        // same name. That array is the captured renderer list if a restore ran, and otherwise the
        // live renderers.
        if (!HasCustomParts) return;

        foreach (var model in _parts)
        {
            foreach (var part in model.Parts)
            {
                if (part == null)
                {
                    Debug.LogWarning($"{gameObject} has null object in list of parts to customization");
                    continue;
                }

                part.SetActive(false);
                
                foreach (var material in materials)
                {
                    if (material.name == part.name)
                    {
                        part.SetActive(true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sends index 0 when the preview equals the committed type, and otherwise the preview's
    /// position in the material storage.
    /// </summary>
    private void SendColorInfoToCustomizationManager(Room room, CustomizableObjectType customizableObjectType)
    {
        if (room != _room || customizableObjectType != _customizableObjectType) return;
        
        if (_viewedMaterialType == _currentMaterialType)
        {
            _customizationManager.SetIndexForMaterialType(0);
        }
        else
        {
            _customizationManager.SetIndexForMaterialType(_materialContainer.GetIndexOfMaterial(_viewedMaterialType));
        }
    }

    /// <summary>
    /// Uses the same rule for shapes: index 0 when the preview equals the committed shape,
    /// otherwise the position from the models container.
    /// </summary>
    private void SendShapeInfoToCustomizationManager(Room room, CustomizableObjectType customizableObjectType)
    {
        if (room != _room || customizableObjectType != _customizableObjectType) return;
        
        if (!_shapeshifter) return;
        
        if (_viewedShapeType == _currentShapeType)
        {
            _customizationManager.SetIndexForShapeType(0);
        }
        else
        {
            _customizationManager.SetIndexForShapeType(_modelsContainer.GetIndexOfShape(_viewedShapeType));
        }
    }

    /// <summary>
    /// For the requested group, sends the storage index of each active model's material type.
    /// Several active models produce several calls, one per model.
    /// </summary>
    private void SendColorInfoToCustomizationManagerForParts(Room room, CustomizableObjectType customizableObjectType,
        string itemDataId)
    {
        if (room != _room || customizableObjectType != _customizableObjectType) return;
        
        if (!_hasCustomParts) return;
        if (_parts.Count == 0) return;

        foreach (var model in _parts)
        {
            if (model.Parts is { Count: > 0 })
            {
                if (model.ItemData.Id != itemDataId) continue;

                foreach (var part in model.Parts)
                {
                    if (part == null) continue;

                    if (part.activeInHierarchy)
                    {
                        _customizationManager.SetIndexForMaterialTypeForParts(model.MaterialStorage.GetIndexOfMaterial(
                            model.MaterialStorage.GetMaterialType(part.GetComponent<Renderer>().material)));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sends the position of each active model within the requested group through the
    /// shape-index setter.
    /// </summary>
    private void SendShapeInfoToCustomizationManagerForParts(Room room, CustomizableObjectType customizableObjectType,
        string itemDataId)
    {
        if (room != _room || customizableObjectType != _customizableObjectType) return;
        
        if (!_hasCustomParts) return;
        if (_parts.Count == 0) return;

        foreach (var model in _parts)
        {
            int i;
            
            if (model.Parts is { Count: > 0 })
            {
                if (model.ItemData.Id != itemDataId) continue;
                
                // i counts only the null or inactive models seen so far and does not advance after
                // an active one. For example, models [inactive, active, inactive, active] send 1
                // and then 2.
                i = 0;
                
                foreach (var part in model.Parts)
                {
                    if (part == null)
                    {
                        i++;
                    }
                    else
                    {
                        if (!part.activeInHierarchy)
                        {
                            i++;
                        }
                        else
                        {
                            _customizationManager.SetIndexForShapeTypeForParts(i);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Owned types cost 0. Otherwise the storage price is used, which is -1 for a type missing from
    /// the storage or an entry left at its default.
    /// </summary>
    private int CheckForPriceByMaterialType(MaterialType materialType)
    {
        if (_boughtMaterialTypes.Contains(materialType)) return 0;
        
        return _materialContainer.GetPriceOfMaterial(materialType);
    }

    private void ResetViewedMaterialType()
    {
        _viewedMaterialType = _currentMaterialType;
    }

    /// <summary>
    /// Unsubscribes under the same flag checks as CustomAwake, so the pairs match as long as the
    /// serialized flags are not changed at runtime.
    /// </summary>
    private void OnDestroy()
    {
        _customizationManager.OnChangeColor -= SetNewMaterial;
        _customizationManager.OnStartCustomization -= GetPreviousMaterial;
        _customizationManager.OnEndCustomization -= SetChanges;
        _customizationManager.OnUpdateCustomizationMaterialInfo -= SendColorInfoToCustomizationManager;
        _customizationManager.OnUpdateCustomizationShapeInfo -= SendShapeInfoToCustomizationManager;
        
        _customizationManager.OnUpdateCustomizationMaterialInfoForParts -=
            SendColorInfoToCustomizationManagerForParts;
        
        _customizationManager.OnUpdateCustomizationShapeInfoForParts -=
            SendShapeInfoToCustomizationManagerForParts;

        if (_shapeshifter)
        {
            _customizationManager.OnChangeShapeType -= SetModel;
        }

        if (_hasCustomParts)
        {
            _customizationManager.OnChangePartShape -= SetParts;
            _customizationManager.OnChangePartColor -= SetPartsColor;
        }
    }

    /// <summary>
    /// The lists are copied so later edits here do not alter the returned save. Viewed preview
    /// state is not included.
    /// </summary>
    public CustomizableSaveData CollectData()
    {
        return new CustomizableSaveData()
        {
            Guid = CustomizationGuid,
            CurrentMaterialType = _currentMaterialType,
            CurrentShapeType = _currentShapeType,
            CurrentMaterialTypeForParts = new List<MaterialType>(_currentMaterialTypeForParts),
            CurrentShapeIndexForParts = new List<int>(_currentShapeIndexForParts),
            BoughtMaterialTypes = new List<MaterialType>(_boughtMaterialTypes),
        };
    }

    /// <summary>
    /// A null save leaves the scene state as it is. Material and shape are reapplied only when they
    /// differ from what is current. SetModel receives this object's own room and type so its filter
    /// passes, and it returns early for non-shapeshifters. Part lists and owned types are replaced,
    /// not merged.
    /// </summary>
    public void Initialize(CustomizableSaveData save)
    {
        if (save == null) return;
        
        if (_currentMaterialType != save.CurrentMaterialType)
        {
            _currentMaterialType = save.CurrentMaterialType;
            
            SetNewMaterial(save.CurrentMaterialType);
        }

        if (_currentShapeType != save.CurrentShapeType)
        {
            _currentShapeType = save.CurrentShapeType;
            
            SetModel(_room, _customizableObjectType, save.CurrentShapeType);
        }

        _currentMaterialTypeForParts = new List<MaterialType>(save.CurrentMaterialTypeForParts);
        _currentShapeIndexForParts = new List<int>(save.CurrentShapeIndexForParts);
        _boughtMaterialTypes = new List<MaterialType>(save.BoughtMaterialTypes);
    }
}

/// <summary>
/// Serializable record that CollectData writes and Initialize reads back. Guid carries the object's
/// CustomizationGuid.
/// </summary>
[Serializable]
public class CustomizableSaveData
{
    public String Guid = default;
    public MaterialType CurrentMaterialType = default;
    public ShapeType CurrentShapeType = default;
    public List<MaterialType> CurrentMaterialTypeForParts = new List<MaterialType>();
    public List<int> CurrentShapeIndexForParts = new List<int>();
    public List<MaterialType> BoughtMaterialTypes = default;
}
