/*
 * Fuel ingredient that turns its amount into a pool of calories and burns that pool down in steps.
 * It also acts as an interactable and, optionally, as an AI-usable item. CustomStart and
 * SetFuelParameters derive the calories per unit and the total from burn time, the power manager's
 * consumption rate and the amount. TryRemoveFuel then subtracts calories and rewrites the amount
 * from what remains. The item registers with the AI usable items manager on Awake, OnEnable and
 * InitializeFuel, and unregisters on disable and destroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class IngredientFuel : Ingredient, IStartable, IAIUsable, IInteractable
{
    [ServiceLocatorComponent] protected PowerManager _powerManager;
    [ServiceLocatorComponent] protected PlayerManager _playerManager;
    [ServiceLocatorComponent] protected AIUsableItemsManager _aiUsableItemsManager;


    [SerializeField] protected FuelType _type;
    [SerializeField] protected int _burningTimeInMinutes = 10;
    [SerializeField, Range(0.1f, 5f)] protected float _energyOutput = 1f;
    [SerializeField, Range(1, 15)] protected int _combustionWaste = 1;

    /// <summary>
    /// _caloricAmount holds the calories left, and _caloricModifier holds the calories per unit of
    /// amount.
    /// </summary>
    private int _caloricAmount;
    private int _caloricModifier = 1;

    public FuelType Type => _type;
    public float EnergyOutput => _energyOutput;
    public float CombustionWaste => _combustionWaste;

    #region IAIUsable

    [field: SerializeField] public List<FailureReason> IgnoreReasons { get; set; }
    [field: SerializeField] public bool IsControllableByAI { get; set; }
    [field: SerializeField] public bool IsUsableByAI { get; set; }
    [field: SerializeField] public bool HasAdditionalOperations { get; set; }
    [field: SerializeField] public bool ClampRangeToCurrentValue { get; set; }
    [field: SerializeField] public List<AdditionalOperation> AdditionalOperations { get; set; }

    public ReferenceValue ValueForAI { get; set; }

    public Action OnDisconnectValue { get; set; }

    #endregion


    /// <summary>
    /// Sets the calorie fields directly, without recomputing them, so the values passed in are
    /// kept. A later CustomStart would recompute them from the amount.
    /// </summary>
    public void InitializeFuel(IngredientParameters parameters, int caloricAmount, int caloricModifier, int combustionWaste, float energyOutput)
    {
        IngredientParameters = parameters;

        _caloricAmount = caloricAmount;
        _caloricModifier = caloricModifier;
        _combustionWaste = combustionWaste;
        _energyOutput = energyOutput;

        RegisterUsableItem();
    }

    protected override void Awake()
    {
        base.Awake();

        RegisterUsableItem();
    }

    public void CustomStart()
    {
        CalculateCaloricAmount();
    }

    public void OnEnable()
    {
        RegisterUsableItem();
    }
    public void OnDisable()
    {
        UnregisterUsableItem();
    }

    public void OnDestroy()
    {
        UnregisterUsableItem();
    }


    public bool TryRemoveFuel(int amount, out int combustionWaste)
    {
        combustionWaste = 0;

        // When the fuel is already empty nothing is removed, and the method returns true, the same
        // result as a burn that empties it.
        if (IngredientParameters.Amount.Value <= 0 || _caloricAmount <= 0)
            return true;

        // For example, with a modifier of 3 and 600 calories, removing 4 leaves 596, and the
        // amount becomes ceil(198.7) = 199.
        _caloricAmount -= amount;
        // The reported waste is the fixed per-fuel value, whatever amount was removed.
        combustionWaste = _combustionWaste;

        // The amount follows the calories left, one unit per started multiple of the modifier.
        IngredientParameters.Amount.Value = Mathf.CeilToInt((float)_caloricAmount / _caloricModifier);

        return _caloricAmount <= 0;
    }

    private int CalculateCaloricAmount()
    {
        // An invalid burn time falls back to 10 minutes and an empty amount to 200, so the amount
        // used as a divisor below is positive.
        if (_burningTimeInMinutes <= 0)
            _burningTimeInMinutes = 10;

        if (IngredientParameters.Amount.Value <= 0)
            IngredientParameters.Amount.Value = 200;

        var rate = _powerManager == null ? 1 : _powerManager.ConsumptionRate;
        // For example, 10 minutes at rate 1 with amount 200 gives 600 / 200 = 3, so 600 calories.
        // Rounding can shift the total: amount 400 gives 1.5, which rounds to 2, so 800 calories.
        _caloricModifier = Mathf.RoundToInt(_burningTimeInMinutes * (60f / rate) / IngredientParameters.Amount.Value);
        _caloricAmount = IngredientParameters.Amount.Value * _caloricModifier;

        return _caloricAmount;
    }

    public void SetFuelParameters(FuelType fuelType, int amount, int energyOutput)
    {
        _type = fuelType;
        // The amount is written before recomputing, so the new calories are derived from it;
        // energyOutput arrives as an int and is stored as a float.
        IngredientParameters.Amount.Value = amount;
        _energyOutput = energyOutput;

        CalculateCaloricAmount();
    }

    protected override void SetIngredientParameters(IngredientParameters parameters)
    {
        // Reads the amount from the IngredientParameters property; when called from Awake or
        // Initialize, that is the same object that is passed in.
        parameters.AddParameter<FuelType>(ParameterType.FuelType, _type);
        parameters.AddParameter<int>(ParameterType.Amount, IngredientParameters.Amount.Value);
        parameters.AddParameter<float>(ParameterType.EnergyOutput, _energyOutput);
    }

    public IngredientFuelSaveData CollectSaveData()
    {
        return new IngredientFuelSaveData(IngredientParameters.ConvertToSaveData(), _caloricAmount, _caloricModifier, _combustionWaste, _energyOutput);
    }

    /// <summary>
    /// Lists only the burn time, formatted as hh:mm:ss from the configured minutes (10 becomes
    /// 00:10:00), not the parameters that the base lists.
    /// </summary>
    public override List<AdditionalInfoFieldContent> GetInfo()
    {
        var values = new List<AdditionalInfoFieldContent>();

        if (IngredientParameters == null)
        {
            AdditionalInfoFieldContent emptyInfo = new AdditionalInfoFieldContent(TranslationKeys.Empty, string.Empty);
            values.Add(emptyInfo);
        }

        if (IngredientParameters != null)
        {
            TimeSpan timeSpan = TimeSpan.FromMinutes(_burningTimeInMinutes);
            AdditionalInfoFieldContent burnTimeInfo = new AdditionalInfoFieldContent(TranslationKeys.IngredientFuelBurnTime, string.Format("{0:hh\\:mm\\:ss}", timeSpan));
            values.Add(burnTimeInfo);
        }

        return values;
    }

    public void RegisterUsableItem()
    {
        // This runs from Awake, OnEnable and InitializeFuel, so it may be called several times
        // during the item's life.
        if (_aiUsableItemsManager == null)
            return;


        // Only items flagged as usable or controllable by AI are registered, while unregistering
        // runs for every item.
        if (!IsUsableByAI && !IsControllableByAI)
            return;

        _aiUsableItemsManager.RegisterItem(this);
    }

    public void UnregisterUsableItem()
    {
        if (_aiUsableItemsManager == null)
            return;

        _aiUsableItemsManager.UnregisterItem(this);
    }

    public bool CanBeInteractedWith(
        out HashSet<FailureReason> failureReasons,
        ServiceLocator caller = null,
        ServiceLocator itemInHand = null,
        ServiceLocator itemInInteraction = null)
    {
        failureReasons = new HashSet<FailureReason>();

        // An AI caller is refused when the held item is in the player's inventory and is a real
        // item rather than an empty hand.
        if (caller != null
            && caller.TryGetServiceLocatorComponent(out IAI _)
            && Utilities.IsItemInInventory(_playerManager, itemInHand)
            && itemInHand != null
            && itemInHand.TryGetServiceLocatorComponent(out ItemDataContainer itemDataContainer)
            && itemDataContainer.ItemData != null
            && itemDataContainer.ItemData is not EmptyHand)
        {
            failureReasons.Add(FailureReason.InInventory);
        }

        // Any caller is refused while the target furnace's doors are closed, and both reasons can
        // be reported together.
        if (itemInInteraction != null
            && itemInInteraction.TryGetServiceLocatorComponent(out Furnace furnace)
            && !furnace.AreDoorOpen)
        {
            failureReasons.Add(FailureReason.DoorIsClosed);
        }

        return failureReasons.Count == 0;
    }
}
