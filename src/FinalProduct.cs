/*
 * Builds a finished chocolate product in the scene from ingredient parameters and saved layouts,
 * then reports its contents as rows for the info UI. The ingredient Initialize picks the
 * additives, filling and icing out of the parameter tree, spawns the base shape and any extra
 * shapes with the matching chocolate material, and sizes the icing decal. The packaging Initialize
 * spawns the package and sets IsPackaged, which then chooses the item data and decides whether
 * decorating or shipping is allowed. The save-data Initialize replays these steps in a fixed order
 * and redraws the icing decal last, while CollectData writes the same layouts back. GetInfo lists
 * the contents plainly, and GetInfoCompareToOrder colors each row by how it matches an order.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EPOOutline;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.HighDefinition;

/// <summary>
/// Unity adds a ShowIngredientInfo when this component is added, so the TryGetComponent call in
/// Initialize normally finds one.
/// </summary>
[RequireComponent(typeof(ShowIngredientInfo))]
public class FinalProduct : Ingredient, IDroppableOnTarget, IInteractable, IRigidbody
{
#region FIELDS_AND_VARIABLES

    /// <summary>
    /// These managers are read in Initialize, SetShape, SetDecorations, SetPackingLayout and the
    /// info builders with no null checks, so the locator must have filled them before any of those
    /// run.
    /// </summary>
    [ServiceLocatorComponent(true)] private DesignerManager _designManager;
    [ServiceLocatorComponent(true)] private VisualsManager _visualsManager;
    [ServiceLocatorComponent(true)] private VisualItemService _visualItemService;
    [ServiceLocatorComponent(true)] private PlayerManager _playerManager;

    /// <summary>
    /// SetIngredientParameters stores this value in the parameter set as the FinalProductType
    /// parameter, which GetInfo and GetInfoCompareToOrder then read back.
    /// </summary>
    [SerializeField] private FinalProductType _finalProductType;
    [SerializeField] private Transform _models;
    /// <summary>
    /// SetShape puts extra shapes under this transform and the base chocolate under the base holder
    /// below it. Neither one removes children that are already there.
    /// </summary>
    [SerializeField] private Transform _shapesContent;
    [SerializeField] private Transform _baseShapeHolder;
    /// <summary>
    /// ClearDecorations destroys only the DecoratingDesignElement children of this transform, so
    /// anything else placed under it stays.
    /// </summary>
    [SerializeField] private Transform _decoratingContent;
    [SerializeField] private Transform _packageContent;
    /// <summary>
    /// SetMaterial takes the first entry whose key is the current chocolate type and whose flag
    /// equals the IsTempered parameter.
    /// </summary>
    [SerializeField] private List<EnumObjectState<ChocolateType, Material, bool>> _chocolateMaterials;
    /// <summary>
    /// The decal stays as the prefab left it until UpdateIcingDecal activates it and gives it a
    /// per-product copy of its material.
    /// </summary>
    [SerializeField] private DecalProjector _icingDecal;
    /// <summary>
    /// These three shader property names receive the topping color, the topping smoothness and the
    /// nozzle index in UpdateIcingDecal.
    /// </summary>
    [SerializeField] private string _toppingColorVariableName;
    [SerializeField] private string _toppingSmoothnessVariableName;
    [SerializeField] private string _toppingIndexName;
    /// <summary>
    /// SetItemData writes the item data it chooses into this container.
    /// </summary>
    [SerializeField] private ItemDataContainer _itemDataContainer;
    /// <summary>
    /// The bool state of each entry is the packaged flag. SetItemData picks the entry by chocolate
    /// type and IsPackaged.
    /// </summary>
    [SerializeField] private List<EnumObjectState<ChocolateType, ItemData, bool>> _itemDatas;
    /// <summary>
    /// For each base shape, SetDecalSize takes its min value as the decal width and its max value
    /// as the decal height.
    /// </summary>
    [SerializeField] private EnumValueList<BaseShape, float> _DecalSizeList = new EnumValueList<BaseShape, float>(0);
    public ShowIngredientInfo AdditionalInfo => _showIngredientInfo;
    public DecoratingLayoutSaveInfo InfoLayoutDecoratingLayoutSaveInfo => _decoratingLayoutSaveInfo;

    /// <summary>
    /// Holds one entry per distinct decoration item data. Its instance is never replaced, only
    /// filled by Initialize and SetDecorations and emptied by ClearDecorations.
    /// </summary>
    public List<FinalProductDecoration> Decorations { get; } = new List<FinalProductDecoration>();

    private Transform _chocolateBase;
    /// <summary>
    /// These layouts are stored as they are given and returned unchanged by CollectData, so they
    /// are what gets saved.
    /// </summary>
    private PackagingLayoutSaveInfo _packagingLayoutSaveInfo;
    private DecoratingLayoutSaveInfo _decoratingLayoutSaveInfo;
    private ShapeLayoutSaveInfo _shapeLayoutSaveInfo;
    /// <summary>
    /// The ingredient Initialize overwrites this list through an out parameter, whatever that
    /// lookup returns.
    /// </summary>
    private List<IngredientParameters> _additives = new List<IngredientParameters>();

    /// <summary>
    /// Holds the first filling found in the parameter tree. It stays null when no filling is found
    /// on a fresh object.
    /// </summary>
    private IngredientParameters _filling;
    /// <summary>
    /// Holds the first icing from the parameter tree. AddIcing also creates it, and it is replaced
    /// from the save during loading.
    /// </summary>
    private IngredientParameters _icing;
    /// <summary>
    /// Stays -1 until the first AddIcing call or a save sets it. It reaches the decal shader as an
    /// int and is saved only when an icing exists.
    /// </summary>
    private int _nozzleIndex = -1;

    /// <summary>
    /// The ingredient Initialize replaces this through the out parameter of TryGetParameterValue.
    /// The packaging Initialize uses whatever value is current at that point.
    /// </summary>
    private ChocolateType _chocolateType = ChocolateType.Bitter;

    private ShowIngredientInfo _showIngredientInfo;

    /// <summary>
    /// SetPackingLayout is the only writer. It is true only after a known package prefab has been
    /// spawned, and it gates CanDecoring, CanShipping and the item data choice.
    /// </summary>
    public bool IsPackaged { get; private set; }

    /// <summary>
    /// While this is set, CanBeInteractedWith reports InUse and returns false.
    /// </summary>
    public bool IsInUse { get; set; }

    public Transform DecoratingContent => _decoratingContent;

    /// <summary>
    /// A value of -1 means no price. GetInfo shows a price row only for values above zero, and
    /// CollectData and the save-data Initialize carry the value through saves.
    /// </summary>
    public int SelectedPrice { get; set; } = -1;

    public ShapeLayoutSaveInfo ShapeLayoutSaveInfo => _shapeLayoutSaveInfo;

    public bool KinematicLocked { get; set; }
    [field: SerializeField] public Rigidbody Rigidbody { get; set; }
    public List<FailureReason> IgnoreReasons { get; set; }

#endregion

#region INITIALITAZION

    /// <summary>
    /// Returns without touching any state when the parameters are null. The ordering matters
    /// because the nested-ingredient list is read from the parameters held before the new ones are
    /// assigned: it is created if missing, then emptied.
    /// </summary>
    public void Initialize(IngredientParameters ingredientParameters, ShapeLayoutSaveInfo saveShapes,
        List<FinalProductDecoration> decorations = null)
    {
        if (ingredientParameters == null)
        {
            return;
        }

        // Leaves _showIngredientInfo null when the component is missing. AddIcing uses a
        // null-conditional call on it for that case.
        TryGetComponent(out _showIngredientInfo);

        IngredientParameters.IngredientsInside ??= new ObservableList<IngredientParameters>();
        {
            IngredientParameters.IngredientsInside.Clear();
        }

        _shapeLayoutSaveInfo = saveShapes;
        IngredientParameters = ingredientParameters;

        // The return value is ignored, so _additives becomes whatever the out parameter holds even
        // when no additive is found.
        IngredientUtilities.GetIngredientParametersWithUseType(IngredientParameters, IngredientUseType.Additive,
            out _additives);

        // The filling list is read only when the lookup succeeds. Otherwise _filling keeps its
        // previous value.
        if (IngredientUtilities.GetIngredientParametersWithUseType(IngredientParameters, IngredientUseType.Filling,
            out List<IngredientParameters> fillings))
        {
            _filling = fillings.FirstOrDefault();
        }

        if (IngredientUtilities.GetIngredientParametersWithUseType(IngredientParameters, IngredientUseType.Icing,
            out List<IngredientParameters> icings))
        {
            _icing = icings.FirstOrDefault();
        }

        // Supplied decorations are appended to the current entries, not replacing them.
        if (decorations != null)
        {
            Decorations.AddRange(decorations);
        }

        IngredientParameters.TryGetParameterValue(ParameterType.ChocolateType, out _chocolateType, true);
        // The base shape and the shapes must be spawned before the decal is sized. Both steps need
        // a non-null layout, and an unknown base Guid spawns nothing.
        if (_shapeLayoutSaveInfo != null)
        {
            SetShape(_shapeLayoutSaveInfo);
        }

        if (_shapeLayoutSaveInfo != null)
        {
            SetDecalSize(_shapeLayoutSaveInfo);
        }

        // IsPackaged is still false here unless the packaging Initialize ran earlier, so a fresh
        // product gets the unpackaged item data.
        SetItemData(_chocolateType, IsPackaged);
    }

    /// <summary>
    /// Stores the layout even when it is null, in which case SetPackingLayout sets IsPackaged to
    /// false. SetPackingLayout must run before SetItemData so that the new IsPackaged picks the
    /// right entry.
    /// </summary>
    public void Initialize(PackagingLayoutSaveInfo saveLayout)
    {
        _packagingLayoutSaveInfo = saveLayout;
        // Switches the outline of the ItemDetectable found through the service locator to ZOnly
        // drawing, if one is found.
        HideOutline();
        SetPackingLayout(_packagingLayoutSaveInfo);
        SetItemData(_chocolateType, IsPackaged);
    }

    protected override void SetIngredientParameters(IngredientParameters parameters)
    {
        // The base stores the parameters first, and then the product type is added to them, so the
        // type travels with every parameter set given to this product.
        base.SetIngredientParameters(parameters);

        IngredientParameters.AddParameter(ParameterType.FinalProductType, _finalProductType);
    }

    public void ClearDecorations()
    {
        foreach (var actualDecoration in _decoratingContent.GetComponentsInChildren<DecoratingDesignElement>())
        {
            // Unity defers Destroy until the end of the frame, so these objects still exist for
            // the rest of this frame. This is why SetDecorations gathers outlines one frame later.
            Destroy(actualDecoration.gameObject);
        }

        Decorations.Clear();
    }

    /// <summary>
    /// Does nothing for a null ingredient, one whose use type is not Icing, or a product with no
    /// Chocolate entry in its tree.
    /// </summary>
    public void AddIcing(IngredientParameters ingredient, int nozzleIndex, int portionSize = 1)
    {
        if (ingredient == null)
        {
            return;
        }

        if (ingredient.UseType != IngredientUseType.Icing)
        {
            return;
        }

        // Add Icing to Chocolate
        if (!IngredientUtilities.TryGetIngredientParameterForType(IngredientParameters, IngredientType.Chocolate,
            out IngredientParameters chocolate))
        {
            return;
        }

        // The portion size is written onto the passed ingredient before it is nested, so the
        // caller's object is changed as well.
        ingredient.PortionSize = portionSize;
        int chocolateAmount = chocolate.Amount.Value;
        chocolate.AddToIngredientsInside(ingredient, true);
        // The chocolate's own mass is not one of its children, so their sum drops it: it keeps
        // its mass plus the portion.
        chocolate.UpdateAmount(chocolateAmount + portionSize);
        IngredientParameters.UpdateAmount(-1);

        // Only the first icing sets the nozzle index and draws the decal. Later calls only add to
        // the amount, so portions of 2 and then 3 give an icing amount of 5, with the first nozzle
        // and the first type.
        if (_icing != null)
        {
            _icing.Amount.Value += portionSize;
        }
        else
        {
            // The new parameters are built from the given ingredient, with the amount set to just
            // this portion.
            _icing = new IngredientParameters(ingredient, false, true) {Amount = {Value = portionSize}};
            _nozzleIndex = nozzleIndex;
            UpdateIcingDecal();
        }

        // Refreshes the shown info text when the component exists.
        _showIngredientInfo?.UpdateText();
    }

    /// <summary>
    /// Does nothing without an icing, and draws nothing when the decal is missing or the visuals
    /// manager has no topping object for the icing type.
    /// </summary>
    private void UpdateIcingDecal()
    {
        if (_icing == null)
        {
            return;
        }

        if (_icingDecal != null &&
            _visualsManager.TryGetToppingObject(_icing.Type, out ToppingObject toppingObject))
        {
            // Building a new Material from the current one means the edits touch only this decal
            // and not the shared material asset.
            var material = new Material(_icingDecal.material);
            material.SetColor(_toppingColorVariableName, toppingObject.BaseColor);
            material.SetFloat(_toppingSmoothnessVariableName, toppingObject.Smoothness);
            material.SetInt(_toppingIndexName, _nozzleIndex);

            // This only turns the decal on. Nothing shown here turns it off again.
            _icingDecal.gameObject.SetActive(true);
            _icingDecal.material = material;
        }
    }

    /// <summary>
    /// Only stores the layout and spawns nothing; TrySetSelfDecorating spawns from it later. A null
    /// layout is ignored, so the layout stored earlier stays.
    /// </summary>
    public void SaveDecorations(DecoratingLayoutSaveInfo decoratingLayoutSaveInfo)
    {
        if (decoratingLayoutSaveInfo == null)
        {
            return;
        }

        _decoratingLayoutSaveInfo = decoratingLayoutSaveInfo;
    }

    /// <summary>
    /// Returns without change when the model is null, the material list is empty, no entry matches,
    /// or the model has no Renderer. In those cases the model keeps its prefab material.
    /// </summary>
    private void SetMaterial(Transform model)
    {
        if (model == null)
        {
            return;
        }

        if (_chocolateMaterials == null || _chocolateMaterials.Count <= 0)
        {
            return;
        }

        IngredientParameters.TryGetParameterValue(ParameterType.IsTempered, out bool isTempered, false);
        var material = _chocolateMaterials.FirstOrDefault(enumObjectState =>
            enumObjectState.Key == _chocolateType && enumObjectState.State == isTempered);
        if (material == null)
        {
            return;
        }

        var renderer = model.GetComponent<Renderer>();
        if (renderer == null)
        {
            return;
        }

        renderer.material = material.Value;
    }

    /// <summary>
    /// Re-spawns decorations from the stored layout. It returns false when there is no layout or it
    /// has no elements, and existing decorations are cleared in either case.
    /// </summary>
    public bool TrySetSelfDecorating() => SetDecorations(_decoratingLayoutSaveInfo);

    /// <summary>
    /// Clears before checking its input, so a null or empty layout still removes all current
    /// decorations and counts and then returns false.
    /// </summary>
    private bool SetDecorations(DecoratingLayoutSaveInfo decoratingLayoutSaveInfo)
    {
        ClearDecorations();

        if (decoratingLayoutSaveInfo == null)
        {
            return false;
        }

        if (decoratingLayoutSaveInfo.Elements.Count <= 0)
        {
            return false;
        }

        foreach (DecoratingElementSaveInfo decoration in decoratingLayoutSaveInfo.Elements)
        {
            {
                // A saved element whose item data Guid matches no DecoratingElementInfo is skipped
                // without spawning or counting.
                DecoratingElementInfo decorationInfo = _designManager.DecoratingElementsInfo.FirstOrDefault(item =>
                    item.ItemData.Guid == decoration.ItemDataGuid);
                if (decorationInfo != null)
                {
                    // Elements whose saved element Guid matches no design element are skipped.
                    var designElementPrefab =
                        decorationInfo.DesignElements.FirstOrDefault(element => element.Guid == decoration.ElementGuid);
                    if (designElementPrefab == null)
                    {
                        continue;
                    }

                    // Decorations are grouped by item data Guid. Three saved elements of one item
                    // give one entry that has received three AddAmount calls.
                    var alreadyAdded = Decorations.FirstOrDefault(item =>
                        item.ItemData.Guid == decorationInfo.ItemData.Guid);
                    if (alreadyAdded == null)
                    {
                        alreadyAdded = new FinalProductDecoration(decorationInfo.ItemData);
                        Decorations.Add(alreadyAdded);
                    }

                    alreadyAdded.AddAmount();

                    DecoratingDesignElement decoratingDesignElement = Instantiate(designElementPrefab);
                    decoratingDesignElement.Initialize(decorationInfo);

                    // SetParent keeps the world pose, but the next two lines overwrite the local
                    // pose, so saved positions and rotations are relative to the decorating
                    // content.
                    decoratingDesignElement.transform.SetParent(_decoratingContent);
                    decoratingDesignElement.transform.localPosition = decoration.Position.Vector3;
                    decoratingDesignElement.transform.localRotation = decoration.Rotation.Quaternion;

                    MyServiceLocator.ConnectObject(decoratingDesignElement.transform);
                }
            }
        }

        {
            // Outlines are gathered one frame later. This lets the elements destroyed by
            // ClearDecorations disappear before the gathering runs.
            StartCoroutine(DelayGetAllOutlinables());
        }

        return true;
    }

    /// <summary>
    /// Looks up the base by BaseGuid. When that Guid is unknown, neither the base nor any extra
    /// shape is spawned and outlines are not gathered.
    /// </summary>
    private void SetShape(ShapeLayoutSaveInfo saveShapesInfo)
    {
        var shape = _designManager.BaseChocolates.FirstOrDefault(shape => shape.Guid == saveShapesInfo.BaseGuid);
        if (shape == null)
        {
            return;
        }

        // Spawning directly under the base holder keeps the prefab's local pose relative to that
        // holder.
        _chocolateBase = Instantiate(shape.FinalProductPrefab, _baseShapeHolder).GetComponent<Transform>();
        MyServiceLocator.ConnectObject(_chocolateBase);

        // The base and each extra shape get the material for the current chocolate type and
        // tempered state, so the chocolate type must be read before this runs.
        SetMaterial(_chocolateBase);

        List<ShapeSaveInfo> shapes = saveShapesInfo.Shapes;
        if (shapes is {Count: > 0})
        {
            foreach (var shapeToLoad in saveShapesInfo.Shapes)
            {
                // A shape whose Guid matches no design shape info is skipped.
                var shapePrefab = _designManager.DesignShapesInfos.FirstOrDefault(item => item.Guid == shapeToLoad.Guid);
                if (shapePrefab != null)
                {
                    var chocolateShape = Instantiate(shapePrefab.ShapePrefab);
                    chocolateShape.transform.SetParent(_shapesContent);
                    chocolateShape.Initialize(shapePrefab);
                    chocolateShape.transform.localPosition = shapeToLoad.Position.Vector3;
                    chocolateShape.transform.localRotation = shapeToLoad.Rotation.Quaternion;
                    SetMaterial(chocolateShape.transform);

                    MyServiceLocator.ConnectObject(chocolateShape.transform);
                }
            }
        }

        // Outlines are gathered at once here, unlike in SetDecorations, because nothing was
        // destroyed first.
        _visualItemService.GetAllOutlinables();
    }

    /// <summary>
    /// Sizes the decal only when the decal, a non-empty size list and the layout are all present,
    /// and keeps the decal's current depth.
    /// </summary>
    public void SetDecalSize(ShapeLayoutSaveInfo saveShapesInfo)
    {
        if (_icingDecal == null)
        {
            return;
        }

        if (_DecalSizeList == null || _DecalSizeList.Count <= 0)
        {
            return;
        }

        if (saveShapesInfo == null)
        {
            return;
        }

        // Worked example: if a base shape's min is 0.05 and its max is 0.08, the decal size
        // becomes (0.05, 0.08, current z).
        float maxY = _DecalSizeList.GetMin(saveShapesInfo.BaseShapeType);
        float minY = _DecalSizeList.GetMax(saveShapesInfo.BaseShapeType);

        _icingDecal.size = new Vector3(maxY, minY, _icingDecal.size.z);
    }

    /// <summary>
    /// A null layout leaves IsPackaged false and spawns nothing.
    /// </summary>
    private void SetPackingLayout(PackagingLayoutSaveInfo layout)
    {
        if (layout == null)
        {
            IsPackaged = false;
            return;
        }

        // An unknown package Guid is read as an unpacked product, like a null layout.
        Package package = _designManager.Packages.FirstOrDefault(item => item.Guid == layout.PackageGuid);
        if (package == null)
        {
            IsPackaged = false;
            return;
        }
        DesignBaseItem packageDesignBaseItem = Instantiate(package.PackagePrefab);

        packageDesignBaseItem.transform.SetParent(_packageContent);
        packageDesignBaseItem.transform.localPosition = Vector3.zero;
        packageDesignBaseItem.transform.localRotation = Quaternion.identity;
        // When no paper material has the saved pattern, FirstOrDefault yields null and the
        // renderer receives a null material.
        packageDesignBaseItem.MaterialRenderer.material = package.PaperMaterials
            .FirstOrDefault(item => item.Pattern == layout.PaperPattern)?.Material;

        MyServiceLocator.ConnectObject(packageDesignBaseItem.transform);

        _visualItemService.GetAllOutlinables();

        // IsPackaged becomes true once the package exists, even if none of its elements can be
        // found afterwards.
        IsPackaged = true;

        if (layout.Elements.Count <= 0)
        {
            return;
        }

        // Packaging elements with an unknown Guid are skipped. The others are spawned from the
        // shared design element prefab into the package's content.
        foreach (PackagingElementSaveInfo element in layout.Elements)
        {
            PackagingElementInfo packagingElementInfo =
                _designManager.PackagingElementsInfo.FirstOrDefault(item => item.Guid == element.Guid);
            if (packagingElementInfo != null)
            {
                var decoratingDesignElement =
                    Instantiate(_designManager.DesignElement, packageDesignBaseItem.Content, true);
                decoratingDesignElement.Initialize(packagingElementInfo);
                Transform decoratingDesignElementTransform = decoratingDesignElement.transform;
                decoratingDesignElementTransform.SetParent(packageDesignBaseItem.Content);
                decoratingDesignElementTransform.localPosition = element.Position.Vector3;
                decoratingDesignElementTransform.localRotation = element.Rotation.Quaternion;
            }
        }
    }

    /// <summary>
    /// Recomputes the quality of the whole parameter set through IngredientUtilities. It does
    /// nothing when there are no parameters.
    /// </summary>
    public void RefreshQuality()
    {
        IngredientParameters mainIngredient = IngredientParameters;
        if (mainIngredient == null)
        {
            return;
        }

        IngredientUtilities.CalculateQualityBasedOnMainIngredientTypes(mainIngredient, true);
    }

    private IEnumerator DelayGetAllOutlinables()
    {
        // Yielding null resumes the coroutine on the next frame.
        yield return null;
        _visualItemService.GetAllOutlinables();
    }

#endregion

#region INTERACTION

    /// <summary>
    /// Rows come in this order: the chocolate header and its parameters, the product type, the
    /// filling, the icing, the additives, the decorations, the quality, the total weight, and the
    /// price when one is set.
    /// </summary>
    public override List<AdditionalInfoFieldContent> GetInfo()
    {
        List<AdditionalInfoFieldContent> contents = new List<AdditionalInfoFieldContent>();

        if (IngredientUtilities.TryGetIngredientParameterForType(
            IngredientParameters, IngredientType.Chocolate, out IngredientParameters chocolate))
        {
            if (chocolate.Parameters != null && chocolate.Parameters.Length > 0)
            {
                AdditionalInfoFieldContent additionalInfoFieldContent =
                    new AdditionalInfoFieldContent(
                        TranslationKeys.GetTranslation(TranslationKeys.IngredientsTypePrefix,
                            "Chocolate"),
                        string.Empty);
                contents.Add(additionalInfoFieldContent);
                foreach (var parameter in chocolate.Parameters)
                {
                    // IsSuitableForFilling is the one chocolate parameter left out of the listing.
                    if (parameter.Type != ParameterType.IsSuitableForFilling)
                    {
                        contents.Add(parameter.ToContent());
                    }
                }
            }
        }

        if (IngredientParameters.TryGetParameterValue(ParameterType.FinalProductType, out FinalProductType type, false))
        {
            AdditionalInfoFieldContent additionalInfoFieldContent =
                new AdditionalInfoFieldContent(TranslationKeys.IngredientsProductType,
                    TranslationKeys.GetTranslation(TranslationKeys.IngredientsProductTypePrefix, type.ToString()));
            contents.Add(additionalInfoFieldContent);
        }

        // A filling or icing whose type is None counts as absent and gives no row.
        if (_filling != null && _filling.Type != IngredientType.None)
        {
            AdditionalInfoFieldContent additionalInfoFieldContent =
                new AdditionalInfoFieldContent(
                    TranslationKeys.GetTranslation(TranslationKeys.IngredientsUseTypePrefix, "Filling"),
                    TranslationKeys.GetTranslation(TranslationKeys.IngredientsTypePrefix, _filling.Type.ToString()) + " (" +
                    TextFormater.FormatWeight(_filling.Amount.Value) + ")");
            contents.Add(additionalInfoFieldContent);
        }

        if (_icing != null && _icing.Type != IngredientType.None)
        {
            AdditionalInfoFieldContent additionalInfoFieldContent =
                new AdditionalInfoFieldContent(
                    TranslationKeys.GetTranslation(TranslationKeys.IngredientsUseTypePrefix, "Icing"),
                    TranslationKeys.GetTranslation(TranslationKeys.IngredientsTypePrefix, _icing.Type.ToString()) + " (" +
                    TextFormater.FormatWeight(_icing.Amount.Value) + ")");
            contents.Add(additionalInfoFieldContent);
        }

        // A header row with an empty value comes first, then one row per additive with an empty
        // title, showing the type and the formatted amount.
        if (_additives is {Count: > 0})
        {
            AdditionalInfoFieldContent additionalInfoFieldContent =
                new AdditionalInfoFieldContent(
                    TranslationKeys.GetTranslation(TranslationKeys.IngredientsUseTypePrefix,
                        "Additives") + ":",
                    string.Empty);
            contents.Add(additionalInfoFieldContent);

            foreach (var additive in _additives)
            {
                AdditionalInfoFieldContent content =
                    new AdditionalInfoFieldContent(string.Empty,
                        TranslationKeys.GetTranslation(TranslationKeys.IngredientsTypePrefix, additive.Type.ToString()) + " (" +
                        TextFormater.FormatWeight(additive.Amount.Value) + ")");
                contents.Add(content);
            }
        }

        if (Decorations is {Count: > 0})
        {
            AdditionalInfoFieldContent additionalInfoFieldContent =
                new AdditionalInfoFieldContent(
                    TranslationKeys.GetTranslation(TranslationKeys.IngredientsUseTypePrefix,
                        "Decorating") +
                    ":",
                    string.Empty);
            contents.Add(additionalInfoFieldContent);

            foreach (FinalProductDecoration actualDecoration in Decorations)
            {
                AdditionalInfoFieldContent content =
                    new AdditionalInfoFieldContent(string.Empty,
                        $"{actualDecoration.ItemData.GetItemName()} ({actualDecoration.Amount})");
                contents.Add(content);
            }
        }

        AdditionalInfoFieldContent qualityContent = new AdditionalInfoFieldContent(TranslationKeys.IngredientsQuality,
            TranslationKeys.GetTranslation(TranslationKeys.IngredientsQualityPrefix, IngredientParameters.Quality.ToString()));
        contents.Add(qualityContent);

        AdditionalInfoFieldContent infoFieldContent = new AdditionalInfoFieldContent(TranslationKeys.IngredientsTotalWeight,
            TextFormater.FormatWeight(IngredientParameters.Amount.Value));
        contents.Add(infoFieldContent);

        if (SelectedPrice > 0)
        {
            AdditionalInfoFieldContent priceFieldContent = new AdditionalInfoFieldContent(TranslationKeys.Price,
                TextFormater.FormatWeight(SelectedPrice));
            contents.Add(priceFieldContent);
        }

        return contents;
    }

    /// <summary>
    /// Returns silently when the service locator has no ItemDetectable.
    /// </summary>
    private void HideOutline()
    {
        if (!MyServiceLocator.TryGetServiceLocatorComponent(out ItemDetectable itemDetectable, false, true))
        {
            return;
        }

        itemDetectable.gameObject.GetComponent<Outlinable>().DrawingMode = OutlinableDrawingMode.ZOnly;
    }

    /// <summary>
    /// Always writes a value: false while packaged and true otherwise. A packaged product therefore
    /// cannot be decorated.
    /// </summary>
    public void CanDecoring(ReferenceValue<bool> available)
    {
        if (IsPackaged)
        {
            available.Value = false;
            return;
        }

        available.Value = true;
    }

    /// <summary>
    /// The mirror of CanDecoring: only a packaged product reports that it can be shipped.
    /// </summary>
    public void CanShipping(ReferenceValue<bool> available)
    {
        if (!IsPackaged)
        {
            available.Value = false;
            return;
        }

        available.Value = true;
    }

#endregion

#region SaveSystem

    /// <summary>
    /// Returns true only when both the shape layout and the packaging layout exist and neither one
    /// is marked as default.
    /// </summary>
    public bool CheckLuxury()
    {
        if (_shapeLayoutSaveInfo == null || _packagingLayoutSaveInfo == null)
        {
            return false;
        }

        if (_shapeLayoutSaveInfo.IsDefault || _packagingLayoutSaveInfo.IsDefault)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Fills the caller's object and returns that same object. The icing and the nozzle index are
    /// written only when an icing exists, so otherwise those fields keep whatever the object held.
    /// </summary>
    public FinalProductSaveData CollectData(FinalProductSaveData data)
    {
        data.IngredientSaveData = IngredientParameters.ConvertToSaveData();
        data.ShapeLayout = _shapeLayoutSaveInfo;
        data.PackagingLayout = _packagingLayoutSaveInfo;
        data.DecoratingLayout = _decoratingLayoutSaveInfo;
        data.SelectedPrice = SelectedPrice;

        if (_icing != null)
        {
            data.Icing = _icing.ConvertToSaveData();
            data.NoozleIndex = _nozzleIndex;
        }

        return data;
    }

    /// <summary>
    /// Replays the load in this order: price, parameters with shape, icing, packaging, decorations,
    /// and decal last. The decal comes last because the ingredient Initialize never draws it and
    /// the saved icing and nozzle are set only after it.
    /// </summary>
    public void Initialize(FinalProductSaveData save)
    {
        if (save == null)
        {
            return;
        }

        SelectedPrice = save.SelectedPrice;
        // No decorations list is passed here. Decorations come only from the decorating layout
        // further down.
        Initialize(save.IngredientSaveData.ConvertToIngredientParameters(), save.ShapeLayout);
        if (save.Icing != null)
        {
            // A saved icing replaces the icing that Initialize found in the parameter tree.
            // Without one, that found icing stays.
            _icing = save.Icing.ConvertToIngredientParameters();
            _nozzleIndex = save.NoozleIndex;
        }

        if (save.PackagingLayout != null)
        {
            Initialize(save.PackagingLayout);
        }

        if (save.DecoratingLayout != null)
        {
            SetDecorations(save.DecoratingLayout);
        }

        UpdateIcingDecal();
    }

    /// <summary>
    /// A null parent is ignored, so this cannot be used to detach the product. Unity keeps the
    /// world pose when parenting this way.
    /// </summary>
    public void SetParent(Transform newParent)
    {
        if (newParent == null)
        {
            return;
        }

        transform.SetParent(newParent);
    }

#endregion


    /// <summary>
    /// Worked example: a Bitter product that is not packaged takes the first entry keyed Bitter
    /// with state false. When no entry matches, a warning is logged and the container keeps its old
    /// item data.
    /// </summary>
    private void SetItemData(ChocolateType chocolateType, bool isPackaged)
    {
        if (_itemDatas == null || _itemDatas.Count <= 0)
        {
            return;
        }

        ItemData itemData = _itemDatas.FirstOrDefault(enumObjectState =>
            enumObjectState.Key == chocolateType && enumObjectState.State == isPackaged)?.Value;
        if (itemData == null)
        {
            Debug.LogWarning("Data is null");
            return;
        }

        _itemDataContainer.ItemData = itemData;
    }

    /// <summary>
    /// Builds a fresh reason set on each call. The two checks run independently, so both
    /// InInventory and InUse can be reported together, and the result is true only when the set is
    /// empty.
    /// </summary>
    public bool CanBeInteractedWith(out HashSet<FailureReason> failureReasons, ServiceLocator caller = null,
        ServiceLocator itemInHand = null, ServiceLocator itemInInteraction = null)
    {
        failureReasons = new HashSet<FailureReason>();
        
        {
            // InInventory needs three things: the caller has an IAI component, Utilities says the
            // item in hand is in the player's inventory, and the hand holds real item data rather
            // than EmptyHand.
            if (caller != null && caller.TryGetServiceLocatorComponent(out IAI _, true, true) &&
                Utilities.IsItemInInventory(_playerManager, itemInHand))
            {
                if (itemInHand != null &&
                    itemInHand.TryGetServiceLocatorComponent(out ItemDataContainer container, true, true) &&
                    container.ItemData != null && container.ItemData is not EmptyHand)
                {
                    failureReasons.Add(FailureReason.InInventory);
                }
            }
        }

        {
            if (IsInUse)
            {
                failureReasons.Add(FailureReason.InUse);
            }
        }

        return failureReasons.Count == 0;
    }

    /// <summary>
    /// Builds the same kinds of rows as GetInfo, each colored Success or Error by comparing it with
    /// the order. Rows the order asks for but the product lacks are added as Error rows, and so are
    /// rows the product has but the order does not ask for.
    /// </summary>
    public List<AdditionalInfoFieldContent> GetInfoCompareToOrder(Order order)
    {
        List<AdditionalInfoFieldContent> contents = new List<AdditionalInfoFieldContent>();

        if (IngredientUtilities.TryGetIngredientParameterForType(
            IngredientParameters, IngredientType.Chocolate, out IngredientParameters chocolate))
        {
            if (chocolate.Parameters != null && chocolate.Parameters.Length > 0)
            {
                AdditionalInfoFieldContent additionalInfoFieldContent =
                    new AdditionalInfoFieldContent(
                        TranslationKeys.GetTranslation(TranslationKeys.IngredientsTypePrefix,
                            "Chocolate"),
                        string.Empty);
                contents.Add(additionalInfoFieldContent);
                foreach (var parameter in chocolate.Parameters)
                {
                    if (parameter.Type != ParameterType.IsSuitableForFilling)
                    {
                        AdditionalInfoFieldContent content = parameter.ToContent();

                        // The first order ingredient that has this parameter type decides the
                        // color. When none has it, the row keeps the color that ToContent gave it.
                        foreach (IngredientParameters orderChocolateIngredient in order.OrderDeconstructed)
                        {
                            if (orderChocolateIngredient.TryGetParameter(parameter.Type, out IParameter orderParameter))
                            {
                                if (IngredientUtilities.AreParameterValuesEqual(parameter, orderParameter))
                                {
                                    content.ValueColor = _visualsManager.GetColor(ColorType.Success);
                                }
                                else
                                {
                                    content.ValueColor = _visualsManager.GetColor(ColorType.Error);
                                }

                                break;
                            }
                        }

                        contents.Add(content);
                    }
                }
            }
        }

        if (IngredientParameters.TryGetParameterValue(ParameterType.FinalProductType, out FinalProductType type, false))
        {
            AdditionalInfoFieldContent typeContent =
                new AdditionalInfoFieldContent(TranslationKeys.IngredientsProductType,
                    TranslationKeys.GetTranslation(TranslationKeys.IngredientsProductTypePrefix, type.ToString()));
            typeContent.ValueColor =
                type == order.FinalProductType ? _visualsManager.GetColor(ColorType.Success) : _visualsManager.GetColor(ColorType.Error);
            contents.Add(typeContent);
        }

        // The filling row appears only when the order asks for a filling, so a filling the order
        // does not ask for is not listed. When the product has none, a "---" row is shown in
        // Error.
        if (order.Filling != null && order.Filling.Key != IngredientType.None)
        {
            if (_filling != null && _filling.Type != IngredientType.None)
            {
                AdditionalInfoFieldContent additionalInfoFieldContent =
                    new AdditionalInfoFieldContent(
                        TranslationKeys.GetTranslation(TranslationKeys.IngredientsUseTypePrefix,
                            "Filling"),
                        TranslationKeys.GetTranslation(TranslationKeys.IngredientsTypePrefix, _filling.Type.ToString()) + " (" +
                        TextFormater.FormatWeight(_filling.Amount.Value) + ")");
                // The type must match and the amount must equal the order value cast to int. A
                // filling of 20 against an order of 20 is Success, and 25 against 20 is Error.
                additionalInfoFieldContent.ValueColor =
                    _filling.Type == order.Filling.Key && _filling.Amount.Value == (int) order.Filling.Value
                        ? _visualsManager.GetColor(ColorType.Success)
                        : _visualsManager.GetColor(ColorType.Error);
                contents.Add(additionalInfoFieldContent);
            }
            else
            {
                AdditionalInfoFieldContent additionalInfoFieldContent =
                    new AdditionalInfoFieldContent(
                        TranslationKeys.GetTranslation(TranslationKeys.IngredientsUseTypePrefix,
                            "Filling"),
                        "---");
                additionalInfoFieldContent.ValueColor = _visualsManager.GetColor(ColorType.Error);
                contents.Add(additionalInfoFieldContent);
            }
        }

        if (order.Icing != null && order.Icing.Key != IngredientType.None)
        {
            if (_icing != null && _icing.Type != IngredientType.None)
            {
                AdditionalInfoFieldContent additionalInfoFieldContent =
                    new AdditionalInfoFieldContent(
                        TranslationKeys.GetTranslation(TranslationKeys.IngredientsUseTypePrefix,
                            "Icing"),
                        TranslationKeys.GetTranslation(TranslationKeys.IngredientsTypePrefix, _icing.Type.ToString()) + " (" +
                        TextFormater.FormatWeight(_icing.Amount.Value) + ")");
                // The icing is judged by the same type and int-cast amount rule as the filling.
                additionalInfoFieldContent.ValueColor = _icing.Type == order.Icing.Key && _icing.Amount.Value == (int) order.Icing.Value
                    ? _visualsManager.GetColor(ColorType.Success)
                    : _visualsManager.GetColor(ColorType.Error);
                contents.Add(additionalInfoFieldContent);
            }
            else
            {
                AdditionalInfoFieldContent additionalInfoFieldContent =
                    new AdditionalInfoFieldContent(
                        TranslationKeys.GetTranslation(TranslationKeys.IngredientsUseTypePrefix,
                            "Icing"),
                        "---");
                additionalInfoFieldContent.ValueColor = _visualsManager.GetColor(ColorType.Error);
                contents.Add(additionalInfoFieldContent);
            }
        }

        // One shared header appears when either the order or the product has additives.
        if ((order.Additives is {Count: > 0}) || (_additives is {Count: > 0}))
        {
            AdditionalInfoFieldContent additionalInfoFieldContent =
                new AdditionalInfoFieldContent(
                    TranslationKeys.GetTranslation(TranslationKeys.IngredientsUseTypePrefix,
                        "Additives") + ":",
                    string.Empty);
            contents.Add(additionalInfoFieldContent);
        }

        if (order.Additives is {Count: > 0})
        {
            foreach (EnumValuePair<IngredientType, int> orderAdditive in order.Additives)
            {
                var foundAdditive = _additives.FirstOrDefault(x => x.Type == orderAdditive.Key);
                if (foundAdditive != null)
                {
                    AdditionalInfoFieldContent content =
                        new AdditionalInfoFieldContent(string.Empty,
                            TranslationKeys.GetTranslation(TranslationKeys.IngredientsTypePrefix, foundAdditive.Type.ToString()) + " (" +
                            TextFormater.FormatWeight(foundAdditive.Amount.Value) + ")" + $" ({TranslationKeys.GetTranslation(TranslationKeys.IngredientsConsistencyPrefix, foundAdditive.Consistency.ToString())})");
                    // When the order has no consistency entry for this type, TryGetValue leaves
                    // the default value, so the additive matches only if its own consistency is
                    // that default.
                    order.ConsistenciesForAdditives.TryGetValue(foundAdditive.Type, out Consistency consistency);
                    bool isCorrectConsistency = consistency == foundAdditive.Consistency;
                    content.ValueColor = (foundAdditive.Amount.Value == (int) orderAdditive.Value && isCorrectConsistency)
                        ? _visualsManager.GetColor(ColorType.Success)
                        : _visualsManager.GetColor(ColorType.Error);
                    contents.Add(content);
                }
                else
                {
                    AdditionalInfoFieldContent content = new AdditionalInfoFieldContent(string.Empty,
                        TranslationKeys.GetTranslation(TranslationKeys.IngredientsTypePrefix, orderAdditive.Key.ToString()) + " (0)");
                    content.ValueColor = _visualsManager.GetColor(ColorType.Error);
                    contents.Add(content);
                }
            }
        }

        if (_additives is {Count: > 0})
        {
            foreach (var additive in _additives)
            {
                // Product additives whose type the order does not list are shown in Error, as are
                // all product additives when the order has none.
                if ((order.Additives is {Count: > 0} && order.Additives.GetKeys().Contains(additive.Type)) == false)
                {
                    AdditionalInfoFieldContent content =
                        new AdditionalInfoFieldContent(string.Empty,
                            TranslationKeys.GetTranslation(TranslationKeys.IngredientsTypePrefix, additive.Type.ToString()) + " (" +
                            TextFormater.FormatWeight(additive.Amount.Value) + ")");
                    content.ValueColor = _visualsManager.GetColor(ColorType.Error);
                    contents.Add(content);
                }
            }
        }

        if ((order.Decorations is {Count: > 0}) || (Decorations is {Count: > 0}))
        {
            AdditionalInfoFieldContent additionalInfoFieldContent =
                new AdditionalInfoFieldContent(
                    TranslationKeys.GetTranslation(TranslationKeys.IngredientsUseTypePrefix,
                        "Decorating") +
                    ":",
                    string.Empty);
            contents.Add(additionalInfoFieldContent);
        }

        if (order.Decorations is {Count: > 0})
        {
            foreach (var orderDecoration in order.Decorations)
            {
                // Decorations are matched by item data with ==, so inside the found branch the
                // item data check always holds and only the amounts decide the color.
                var foundElement =
                    Decorations.FirstOrDefault(foundDecoration => foundDecoration.ItemData == orderDecoration.ItemData);

                if (foundElement != null)
                {
                    AdditionalInfoFieldContent content =
                        new AdditionalInfoFieldContent(string.Empty,
                            $"{foundElement.ItemData.GetItemName()} ({foundElement.Amount})");
                    content.ValueColor = (foundElement.ItemData == orderDecoration.ItemData &&
                                          orderDecoration.Amount == foundElement.Amount)
                        ? _visualsManager.GetColor(ColorType.Success)
                        : _visualsManager.GetColor(ColorType.Error);
                    contents.Add(content);
                }
                else
                {
                    AdditionalInfoFieldContent content = new AdditionalInfoFieldContent(string.Empty,
                        $"{orderDecoration.ItemData.GetItemName()} (0)");
                    content.ValueColor = _visualsManager.GetColor(ColorType.Error);
                    contents.Add(content);
                }
            }
        }

        if (Decorations is {Count: > 0})
        {
            foreach (var decoration in Decorations)
            {
                // Product decorations that the order does not list are added as Error rows, and so
                // are all product decorations when the order has none.
                if (order.Decorations is not {Count: > 0} ||
                    order.Decorations.Any(decor => decor.ItemData == decoration.ItemData) == false)
                {
                    AdditionalInfoFieldContent content =
                        new AdditionalInfoFieldContent(string.Empty,
                            $"{decoration.ItemData.GetItemName()} ({decoration.Amount})");
                    content.ValueColor = _visualsManager.GetColor(ColorType.Error);
                    contents.Add(content);
                }
            }
        }

        AdditionalInfoFieldContent qualityContent = new AdditionalInfoFieldContent(TranslationKeys.IngredientsQuality,
            TranslationKeys.GetTranslation(TranslationKeys.IngredientsQualityPrefix, IngredientParameters.Quality.ToString()));

        // Quality below the order's is Error, equal is Success, and above is Epic.
        qualityContent.ValueColor = IngredientParameters.Quality < order.Quality ?
            _visualsManager.GetColor(ColorType.Error) :
            (IngredientParameters.Quality == order.Quality ?
            _visualsManager.GetColor(ColorType.Success) :
            _visualsManager.GetColor(ColorType.Epic));
        contents.Add(qualityContent);

        AdditionalInfoFieldContent infoFieldContent = new AdditionalInfoFieldContent(TranslationKeys.IngredientsTotalWeight,
            TextFormater.FormatWeight(IngredientParameters.Amount.Value));
        // The total weight must equal the order's amount exactly to be shown as Success.
        infoFieldContent.ValueColor =
            IngredientParameters.Amount.Value == order.OrderParameters.Amount.Value
            ? _visualsManager.GetColor(ColorType.Success)
            : _visualsManager.GetColor(ColorType.Error);
        contents.Add(infoFieldContent);

        return contents;
    }

    /// <summary>
    /// Builds a header row in the same "&lt;translated title&gt;:" form, with an empty value, that
    /// both info builders use for additives and decorations.
    /// </summary>
    private AdditionalInfoFieldContent GetInfoForUseType(IngredientUseType useType, string title)
    {
        return new AdditionalInfoFieldContent(
            TranslationKeys.GetTranslation(TranslationKeys.IngredientsUseTypePrefix, title) + ":",
            string.Empty);
    }
}
