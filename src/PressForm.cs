/*
 * A press container that turns its ingredients into a final product object. Initialize has to run
 * before Transform, because Transform reads the machine, _press and the shape layout that
 * Initialize stores. Transform checks the contents and either merges them into one chocolate base
 * or collapses them into a defective waste mass. It may add filling from an unlocked press filling
 * spot, then builds a final-product parameter set and empties the form. Finally it spawns the
 * product at the spawn point, attaches it to the drop target and trims the layout's shapes when
 * the machine should fail. CanBeInteractedWith and GetInfo serve player interaction and the info
 * panel.
 */
using I2.Loc;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(FinalProductDropItemTarget))]
public class PressForm : IngredientContainer, ITransformable, ICleanable
{
    [SerializeField] private int _defectiveQualityThreshold = 80;
    /// <summary>
    /// Below this Amount.Value, Transform discards the contents and makes no product.
    /// </summary>
    [SerializeField] private int _minAmountToTransform = 40;
    /// <summary>
    /// Minimum share of chocolate, in percent, that CheckProportions needs for quality 1.
    /// </summary>
    [SerializeField] private int _minPercentageOfChocolate = 40;
    [SerializeField] private IngredientType _finalProductIngredientType = IngredientType.ChocolateBar;
    [SerializeField] private FinalProductType _finalProductType = FinalProductType.ChocolateBar;
    [SerializeField] private UnityEvent OnTransformEnd;
    [SerializeField] private Transform _spawnPoint;

    [ServiceLocatorComponent]
    private NotificationsSystem _notificationsSystem;
    [ServiceLocatorComponent]
    private PopUpManager _popupManager;

    [SerializeField] private LocalizedString _mixedChocolateTypes;
    [SerializeField] private FinalProduct _finalProductPrefab;
    [SerializeField] private FormingPressFillingSpot _myFormingPressFillingSpot;
    [SerializeField] private FormingPressFillingSpot _bigFormingPressFillingSpot;
    /// <summary>
    /// For each power level status, a min/max count of shapes removed from the layout when the
    /// machine should fail.
    /// </summary>
    [SerializeField] private EnumValueList<PowerLevelStatus, int> _shapesModifierOnFail = new(0);
    [SerializeField] private ActionStat _madeChocolateBars;

    /// <summary>
    /// Layout given by Initialize; Transform builds a new ShapeLayoutSaveInfo from it for each
    /// product.
    /// </summary>
    private ShapeLayoutSaveInfo _shapeLayoutSaveInfo;
    private Machine _machine;

    private bool _canBeTransformed;
    public bool CanBeTransformed
    {
        // Derived from the contents: true only when there is at least one ingredient and not every
        // ingredient is waste.
        get
        {
            if (IngredientsParameters == null || IngredientsParameters.Count <= 0)
                return false;

            if (IngredientsParameters.All(ingredient => ingredient.UseType == IngredientUseType.Waste))
                return false;

            return true;
        }
        set => _canBeTransformed = value;
    }

    public override bool IsEmpty
    {
        // Empty only when the amount is at its minimum and no final product sits on the drop
        // target; a missing target counts as no product, through the null-conditional.
        get => Amount.Value <= Amount.Min && _finalProductDropItemTarget?.FinalProduct == null;
    }

    public BaseShape BaseShape { get; private set; }
    public ClampedValue Progress { get; set; }
    public ShowAdditionalInfo AdditionalInfo { get; set; }

    private Press _press;
    private FinalProductDropItemTarget _finalProductDropItemTarget;
    /// <summary>
    /// Remaining capacity, e.g. Max 100 and Value 70 leave 30 for filling.
    /// </summary>
    private int _maxSpaceAvailableForFilling => Amount.Max - Amount.Value;

    protected override void Start()
    {
        base.Start();

        if (ShowObjectInfo != null)
            AdditionalInfo = ShowObjectInfo;

        // TryGetComponent leaves the field null if the target is absent, which IsEmpty and
        // Transform both check for.
        TryGetComponent(out _finalProductDropItemTarget);
    }

    /// <summary>
    /// _press is set only when the machine is a Press; Transform reads it whenever the chocolate is
    /// marked suitable for filling.
    /// </summary>
    public void Initialize(Machine machine, ShapeLayoutSaveInfo saveShapes)
    {
        _shapeLayoutSaveInfo = saveShapes;
        _machine = machine;

        if (_machine is Press press)
            _press = press;
    }

    /// <summary>
    /// A base shape is accepted only while the form is empty and the shape differs from the current
    /// one; returns whether it changed.
    /// </summary>
    public bool TrySetBaseShape(BaseShape baseShape)
    {
        if (!IsEmpty)
        {
            return false;
        }

        if (BaseShape == baseShape)
            return false;

        BaseShape = baseShape;
        return true;
    }

    /// <summary>
    /// Returns without change when the form is empty or holds neither chocolate nor unusable mass;
    /// when failed is true it only logs.
    /// </summary>
    public void Transform(bool failed = false)
    {
        if (IngredientsParameters == null || IngredientsParameters.Count <= 0)
            return;

        if (IngredientsParameters.All(ingredient => ingredient.Type != IngredientType.Chocolate && ingredient.Type != IngredientType.UnusableMass))
            return;

        if (failed)
        {
            Debug.Log("Tempered process is failed");
            Logger?.Log(ObbeRelLogger.LogType.GameFlow, "Press Form", this, "[Notification] Transform to chocolate process is failed");
            return;
        }

        // Too little material, e.g. 30 against the default minimum of 40: contents are cleared and
        // no product is made.
        if (Amount.Value < _minAmountToTransform)
        {
            ((ITransformable)this).ClearIngredients();
            ((ITransformable)this).RefreshAmount();

            return;
        }

        // With several ingredients, the contents either collapse into one defective waste mass or
        // get nested inside a single base ingredient.
        if (IngredientsParameters != null && IngredientsParameters.Count > 1)
        {
            // Defective when more than one chocolate basic ingredient is present or any waste is
            // present.
            if (IsThereMoreThanOneTypeOfChocolate(IngredientsParameters.Where(ingredient => ingredient.UseType == IngredientUseType.BasicIngredient).ToList(), out var failureReasons) || IngredientsParameters.Any(ingredient => ingredient.UseType == IngredientUseType.Waste))
            {
                // Summed before ClearIngredients runs; this total becomes the amount of the
                // defective mass.
                int enduedAmount = IngredientsParameters.Sum(ingredient => (int)ingredient.Amount);

                // Only mixed chocolate raises the popup and notification; waste alone turns the
                // batch defective without them.
                if (failureReasons != null && failureReasons.Count > 0 && failureReasons.Contains(FailureReason.MoreThanOneTypeOfChocolate))
                {
                    _popupManager.AddPopUpToBlockingQueue(PopupType.MixedChocolateTypes, false, false);
                    _notificationsSystem.SendNotificationFailureReasons(FailureReason.MoreThanOneTypeOfChocolate);
                }

                ((ITransformable)this).ClearIngredients();

                // The whole batch becomes one unusable, defective, solid mass.
                IngredientParameters defectiveChocolateParameters = new(IngredientType.UnusableMass,
                                                                        IngredientUseType.Waste,
                                                                        IngredientQuality.Defective,
                                                                        Consistency.Whole, PhysicalForm.Solid,
                                                                        enduedAmount, 0,
                                                                        IngredientUtilities.GetAverageTemperature(IngredientsParameters),
                                                                        200f,
                                                                        IngredientsParameters, false, true);
                IngredientsParameters.Add(defectiveChocolateParameters);

                ((ITransformable)this).RefreshAmount();

                Logger?.Log(ObbeRelLogger.LogType.GameFlow, "Press Form", this, $"{transform.name} created {defectiveChocolateParameters.Type}");
            }
            else
            {
                // Chocolate is preferred as the base; unusable mass is the fallback when no
                // chocolate is present.
                IngredientParameters ingredientParameters =
                    IngredientsParameters.FirstOrDefault(ingredient => ingredient.Type == IngredientType.Chocolate) ??
                    IngredientsParameters.FirstOrDefault(ingredient => ingredient.Type == IngredientType.UnusableMass);

                if (ingredientParameters == null)
                    return;

                // Runs backwards so RemoveAt does not shift entries not yet visited; every other
                // ingredient ends up nested in the base.
                for (int i = IngredientsParameters.Count - 1; i >= 0; i--)
                {
                    if (IngredientsParameters[i] != ingredientParameters)
                    {
                        // Filling and icing are nested as non-interactable, all other ingredients
                        // as interactable.
                        bool interactable = IngredientsParameters[i].UseType != IngredientUseType.Filling && IngredientsParameters[i].UseType != IngredientUseType.Icing;
                        ingredientParameters.AddToIngredientsInside(IngredientsParameters[i], false, interactable);
                        IngredientsParameters.RemoveAt(i);
                    }
                }

                Logger?.Log(ObbeRelLogger.LogType.GameFlow, "Press Form", this, $"{transform.name} created {ingredientParameters.Type}");
            }
        }

        // With no chocolate left, e.g. after collapse into defective mass, the three flags keep
        // their false defaults.
        IngredientUtilities.TryGetIngredientParameterForType(IngredientsParameters, IngredientType.Chocolate, out IngredientParameters chocolateIngredient);

        bool isTempered = false;
        bool isCrystallized = false;
        bool isSuitableForFilling = false;
        chocolateIngredient?.TryGetParameterValue(ParameterType.IsTempered, out isTempered, false);
        chocolateIngredient?.TryGetParameterValue(ParameterType.IsCrystallized, out isCrystallized, false);
        chocolateIngredient?.TryGetParameterValue(ParameterType.IsSuitableForFilling, out isSuitableForFilling, false);

        // Filling is added only for chocolate marked suitable; the big spot wins over the regular
        // one, and neither is used while locked.
        if (isSuitableForFilling)
        {
            if (_press.IsBigFormingPressFillingSpotUnlocked)
            {
                AddFilling(_bigFormingPressFillingSpot);
            }
            else if (_press.IsFormingPressFillingSpotUnlocked)
            {
                AddFilling(_myFormingPressFillingSpot);
            }
        }

        // Quality is cast from 1 when CheckProportions passes and from 0 otherwise; the amount is
        // the form's current total.
        IngredientParameters mixIngredientParameters = new IngredientParameters(_finalProductIngredientType,
                                                                            IngredientUseType.FinalProduct,
                                                                            (IngredientQuality)(CheckProportions() ? 1 : 0),
                                                                            Consistency.Whole, PhysicalForm.Solid,
                                                                            Amount.Value, 0,
                                                                            IngredientUtilities.GetAverageTemperature(IngredientsParameters),
                                                                            200f,
                                                                            IngredientsParameters, false, true);
        // Sets the temperature to 20, replacing the averaged temperature passed to the
        // constructor.
        mixIngredientParameters.SetTemperature(20f);
        mixIngredientParameters.AddParameter(ParameterType.FinalProductType, _finalProductType);
        mixIngredientParameters.TrySetParameterValue(ParameterType.IsCrystallized, isCrystallized);
        mixIngredientParameters.TrySetParameterValue(ParameterType.IsTempered, isTempered);

        ((ITransformable)this).ClearIngredients();
        ((ITransformable)this).RefreshAmount();

        // The product is connected to the scene service locator, then attached to this form's drop
        // target if it has a pickup action.
        FinalProduct finalProduct = Instantiate(_finalProductPrefab, _spawnPoint.position, _spawnPoint.rotation);
        SceneServiceLocator.Instance.ConnectObject(finalProduct.transform);
        if (_finalProductDropItemTarget != null && finalProduct.MyServiceLocator.TryGetServiceLocatorComponent(out PickupAction pickupAction, true))
        {
            _finalProductDropItemTarget.TryAttachContainer(finalProduct, pickupAction, false);
        }

        // Random shape removal below is applied to this new instance, not to _shapeLayoutSaveInfo.
        ShapeLayoutSaveInfo saveShapes = new(_shapeLayoutSaveInfo);
        // Runs only when the machine should fail and its power level has a range. Random.Range
        // with ints excludes the upper bound, hence the +1, so a range of (1, 3) removes 1 to 3
        // shapes.
        if (_machine != null && _machine.CheckIfShouldFail(out _, out _) && _shapesModifierOnFail.TryGetMinMax(_machine.CurrentPowerLevelStatus, out var result))
        {
            int removeBy = UnityEngine.Random.Range(result.Item1, result.Item2 + 1);
            saveShapes.RemoveRandomShapes(removeBy);
        }

        finalProduct.Initialize(mixIngredientParameters, saveShapes, null);

        if (finalProduct.TryGetComponent(out Rigidbody rigidbody))
        {
            // A kinematic body is not moved by physics.
            rigidbody.isKinematic = true;
        }

        OnTransformEnd?.Invoke();
        UpdateStats(mixIngredientParameters);

        if (_machine is Press press)
        {
            press.SetAchievementStat();
        }

        Logger?.Log(ObbeRelLogger.LogType.GameFlow, "Press Form", this, $"{transform.name} created {mixIngredientParameters}");
    }

    /// <summary>
    /// Adds up the additive, filling and icing amounts nested in the chocolate, plus any top-level
    /// filling, and takes their percentage against the chocolate amount via GetPercentageOf. If
    /// that gives 30, then 100 - 30 = 70, which meets the default minimum of 40.
    /// </summary>
    private bool CheckProportions()
    {
        if (IngredientsParameters == null || IngredientsParameters.Count <= 0)
            return false;

        // Without chocolate the check fails, so the product gets quality 0.
        if (!IngredientUtilities.TryGetIngredientParameterForType(IngredientsParameters, IngredientType.Chocolate, out var mass))
        {
            return false;
        }

        var sumMass = mass.Amount.Value;
        var sumIngredient = mass.IngredientsInside == null || mass.IngredientsInside.Count <= 0 ? 0 : mass.IngredientsInside.Where(ingredient => ingredient.UseType == IngredientUseType.Additive || ingredient.UseType == IngredientUseType.Filling || ingredient.UseType == IngredientUseType.Icing).Sum(ingredient => (int)ingredient.Amount);

        // A filling still at the top level, not yet nested, also counts toward the non-chocolate
        // share.
        if (IngredientsParameters.Count > 1 && IngredientUtilities.TryGetIngredientParameterForUseType(IngredientsParameters, IngredientUseType.Filling, out var filling))
            sumIngredient += filling.Amount.Value;

        var percentage = Utilities.GetPercentageOf(sumIngredient, sumMass);

        return (100 - percentage) >= _minPercentageOfChocolate;
    }

    public override List<AdditionalInfoFieldContent> GetInfo()
    {
        // Rows: an Empty entry, or each ingredient's content; total weight and average temperature
        // only with several ingredients; capacity whenever the amount is clamped.
        List<AdditionalInfoFieldContent> infoFieldsAndContent = new();

        if (IngredientsParameters == null || IngredientsParameters.Count <= 0)
        {
            AdditionalInfoFieldContent emptyFormField = new AdditionalInfoFieldContent(TranslationKeys.Empty, string.Empty);
            infoFieldsAndContent.Add(emptyFormField);
        }
        else
        {
            foreach (IngredientParameters ingredient in IngredientsParameters)
            {
                infoFieldsAndContent.AddRange(ingredient.ToContent(false, IngredientsParameters.Count == 1));
            }

            if (IngredientsParameters.Count > 1)
            {
                AdditionalInfoFieldContent ingredientsTotalWeightField = new AdditionalInfoFieldContent(TranslationKeys.IngredientsTotalWeight, TextFormater.FormatWeight(Amount.Value));
                AdditionalInfoFieldContent ingredientsTotalTemperatureField = new AdditionalInfoFieldContent(TranslationKeys.IngredientsTemperature, TextFormater.FormatTemperature(IngredientUtilities.GetAverageTemperature(IngredientsParameters)));

                infoFieldsAndContent.Add(ingredientsTotalWeightField);
                infoFieldsAndContent.Add(ingredientsTotalTemperatureField);
            }
        }

        if (Amount.IsClamped)
        {
            AdditionalInfoFieldContent formCapacityField = new AdditionalInfoFieldContent(TranslationKeys.Capacity, TextFormater.FormatWeight(Amount.Max), _parameterColor);
            infoFieldsAndContent.Add(formCapacityField);
        }

        return infoFieldsAndContent;
    }

    public bool CheckIfCanBeCleaned()
    {
        // Cleaning is offered whenever any ingredient is present, waste included.
        return IngredientsParameters != null && IngredientsParameters.Count > 0;
    }

    private void UpdateStats(IngredientParameters finalProduct)
    {
        // Products with zero amount are not counted.
        if (finalProduct.Amount == 0)
            return;

        _statsManager.AddStat(_madeChocolateBars, new ChocolateStatData(finalProduct.Quality));
    }

    /// <summary>
    /// Mixed types means more than one chocolate entry among the basic ingredients. failureReasons
    /// is a new set on every call and stays empty when the result is false.
    /// </summary>
    private static bool IsThereMoreThanOneTypeOfChocolate(List<IngredientParameters> basicIngredients, out HashSet<FailureReason> failureReasons)
    {
        failureReasons = new HashSet<FailureReason>();

        if (basicIngredients == null || basicIngredients.Count <= 0)
        {
            return false;
        }

        if (basicIngredients.Count(ingredient => ingredient.Type == IngredientType.Chocolate) > 1)
        {
            failureReasons.Add(FailureReason.MoreThanOneTypeOfChocolate);
            return true;
        }

        return failureReasons.Count > 0;
    }

    /// <summary>
    /// Collects every blocking reason instead of stopping at the first: not upright, moving, an AI
    /// caller holding a non-empty item from the player's inventory, or holding a press form shape
    /// upgrade module. Interaction is allowed only when no reason was found.
    /// </summary>
    public override bool CanBeInteractedWith(out HashSet<FailureReason> failureReasons, ServiceLocator caller = null, ServiceLocator itemInHand = null, ServiceLocator itemInInteraction = null)
    {
        failureReasons = new HashSet<FailureReason>();

        if (!IsUpright)
            failureReasons.Add(FailureReason.IncorrectRotation);

        if (IsMoving)
            failureReasons.Add(FailureReason.IsMoving);

        // InInventory is added only if every condition in this chain holds; a null caller or item,
        // or a missing data container, skips it.
        if (caller != null)
            if (caller.TryGetServiceLocatorComponent(out IAI _, true))
                if (Utilities.IsItemInInventory(_playerManager, itemInHand))
                    if (itemInHand != null)
                        if (itemInHand.TryGetServiceLocatorComponent(out ItemDataContainer data, true))
                            if (data.ItemData != null)
                                if (data.ItemData is not EmptyHand)
                                    failureReasons.Add(FailureReason.InInventory);

        if (itemInHand != null && itemInHand.TryGetComponent(out UpgradeModuleForPressFormShape _))
        {
            failureReasons.Add(FailureReason.InvalidTarget);
        }

        if (failureReasons.Count > 0)
        {
            foreach (FailureReason failureReason in failureReasons)
            {
                Logger?.Log(ObbeRelLogger.LogType.Info, "Ingredient Container", this, $"{transform.name} can't be interacted with because: {failureReason}");
            }
        }

        return failureReasons.Count == 0;
    }

    private void AddFilling(FormingPressFillingSpot formingPressFillingSpot)
    {
        // Checked before the spot, so a full form logs a warning even when the spot is null.
        if (_maxSpaceAvailableForFilling <= 0)
        {
            Debug.LogWarning("There is no place for filling in " + transform.name);
            return;
        }

        if (formingPressFillingSpot == null)
            return;

        if (formingPressFillingSpot.Failed)
            return;

        if (formingPressFillingSpot.IsEmpty)
            return;

        // The current free space is passed as the limit for the pour.
        if (!formingPressFillingSpot.FillForm(this, _maxSpaceAvailableForFilling))
            return;

        if (!IngredientUtilities.TryGetIngredientParameterForType(IngredientsParameters, IngredientType.Chocolate, out var chocolate))
            return;

        if (!IngredientUtilities.TryGetIngredientParameterForUseType(IngredientsParameters, IngredientUseType.Filling, out var filling))
            return;

        // After pouring, the filling is nested in the chocolate as non-interactable and removed
        // from the top-level list, as in Transform.
        chocolate.AddToIngredientsInside(filling, false, false);
        IngredientsParameters.Remove(filling);
    }
}
