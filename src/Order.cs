/*
 * Builds a customer order for a chocolate product in one of three ways: by drawing it at random
 * from an NPC's weighted preferences and a difficulty setting, by rebuilding it from an existing
 * order's choices, or by restoring bare fields from save data. Both building paths fill the
 * ingredient tree in _orderParameters. The first AddIngredient call creates the final-product
 * root, the recipe chocolate is nested under it, and filling, icing and additives go inside the
 * chocolate when one exists. SetWeights then gives out weights in a fixed order (filling,
 * additives, icing, chocolate components), so the chocolate components take what is left of the
 * orders manager's MaxWeight. GetInfo turns the finished tree into UI rows, and Clone round-trips
 * through OrderSaveInfo and the rebuilding constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using Manufacture;

/// <summary>
/// Serializable so Unity can show and store the [SerializeField] fields; the manager references and
/// the parameter tree below are not serialized and exist only after a building constructor has run.
/// </summary>
[Serializable]
public class Order : IHasInfo
{
    /// <summary>
    /// Number of products ordered; generation redraws it inclusively within the difficulty's
    /// Quantity range, and it scales the extra on-time allowance.
    /// </summary>
    [SerializeField] private int _quantity = 1;
    /// <summary>
    /// DifficultyLevel.None acts as "not chosen", and the building constructors then ask the orders
    /// manager for a level.
    /// </summary>
    [SerializeField] private DifficultyLevel _difficultyLevel;

    /// <summary>
    /// A key of None means no filling; a value of 0 means no weight yet, so SetWeightOfFilling
    /// draws one and writes it back here, and a rebuilt order reuses it.
    /// </summary>
    [SerializeField] private EnumValuePair<IngredientType, int> _filling = new EnumValuePair<IngredientType, int>(IngredientType.None, 0);
    /// <summary>
    /// Same convention as _filling: key None means no icing and a value of 0 lets SetWeightOfIcing
    /// draw a weight.
    /// </summary>
    [SerializeField] private EnumValuePair<IngredientType, int> _icing = new EnumValuePair<IngredientType, int>(IngredientType.None, 0);
    /// <summary>
    /// Additive types with their weights; a positive sum of values makes SetWeightOfAdditives reuse
    /// those weights instead of drawing a new budget.
    /// </summary>
    [SerializeField] private EnumValueList<IngredientType, int> _additives = new EnumValueList<IngredientType, int>(0);
    /// <summary>
    /// Stays empty until SetConsistencyForUseType draws a consistency for each additive; once
    /// filled it is reused, which keeps consistencies stable when an order is rebuilt or restored.
    /// </summary>
    [SerializeField] private EnumEnumList<IngredientType, Consistency> _consistenciesForAdditives = new EnumEnumList<IngredientType, Consistency>(Consistency.Whole);
    /// <summary>
    /// Drawn by GenerateDecorations; the rebuilding path takes the source order's list object
    /// itself, while the save constructor builds new decoration objects.
    /// </summary>
    [SerializeField] private List<FinalProductDecoration> _decorations = new List<FinalProductDecoration>();
    [SerializeField] private IngredientQuality _quality = IngredientQuality.Basic;

    /// <summary>
    /// Stored on the root ingredient as the FinalProductType parameter, where GetInfo reads it
    /// back.
    /// </summary>
    [SerializeField] private FinalProductType _finalProductType = FinalProductType.ChocolateBar;
    /// <summary>
    /// Type of the root ingredient created by the first AddIngredient call in each building path.
    /// </summary>
    [SerializeField] private IngredientType _finalProductIngredientType = IngredientType.ChocolateBar;

    /// <summary>
    /// Picks the chocolate recipe through RecipeManager.TryGetRecipe, both when the chocolate is
    /// added and when its component weights are set.
    /// </summary>
    [SerializeField] private ChocolateType _chocolateType;

    [SerializeField] private bool _orderOnTime = false; // Was order placed as "on time"?
    /// <summary>
    /// Allowed time in seconds (GetInfo and the time display use TimeSpan.FromSeconds); the Range
    /// attribute only bounds the inspector slider, and generation may write larger values.
    /// </summary>
    [SerializeField, Range(0, 3600)] private int _orderTime = 0;

    /// <summary>
    /// The NPC that placed the order; the save constructor leaves it null, so Clone sets it before
    /// rebuilding.
    /// </summary>
    private NPCInfo _npcInfo;
    /// <summary>
    /// Root of the ingredient tree; null until a building path runs, and reset to null at the start
    /// of each so the first AddIngredient creates a new root.
    /// </summary>
    private IngredientParameters _orderParameters;
    private RecipeManager _recipeManager;
    private OrdersManager _ordersManager;

    private OrderStatus _orderStatus;

    /// <summary>
    /// Optional; every log call is null-conditional, so a null logger only silences logging.
    /// </summary>
    private ObbeRelLogger.Logger _logger;
    /// <summary>
    /// Looked up again through SceneServiceLocator on each GetInfo call and used for row colours.
    /// </summary>
    private VisualsManager _visualsManager;
    private ReputationManager _reputationManager;

    private TimeSpan _eventTimeSpan;
    private string _eventTimeConverted = string.Empty;

    public OrderStatus OrderStatus {
        get { return _orderStatus; }
        set { _orderStatus = value; }
    }
    /// <summary>
    /// Empty string instead of null when no NPC is attached, which is the case for orders restored
    /// from save data.
    /// </summary>
    public string NPCInfoName => _npcInfo != null ? _npcInfo.Name : string.Empty;
    public NPCInfo NPCInfo => _npcInfo;
    /// <summary>
    /// Index into the NPC's OrderDialogues, redrawn by every SetNPCInfo call.
    /// </summary>
    public int OrderDialogueID { get; private set; } = 0;
    public IngredientParameters OrderParameters => _orderParameters;
    /// <summary>
    /// Set as a side effect of TryGetOrderDifficultySetting; null on orders restored from save
    /// data, and GetInfo reads it without a check.
    /// </summary>
    public OrderDifficultySetting Difficulty { get; private set; }
    public int Quantity => _quantity;
    /// <summary>
    /// Flattened copy of the ingredient tree, taken after weights are set; GetInfo lists the
    /// additives from it.
    /// </summary>
    public List<IngredientParameters> OrderDeconstructed { get; private set; } = new List<IngredientParameters>();
    public List<FinalProductDecoration> Decorations => _decorations;
    public FinalProductType FinalProductType => _finalProductType;
    public IngredientType FinalProductIngredientType => _finalProductIngredientType;
    public DifficultyLevel DifficultyLevel => _difficultyLevel;
    public EnumValuePair<IngredientType, int> Filling => _filling;
    public EnumValuePair<IngredientType, int> Icing => _icing;
    public EnumValueList<IngredientType, int> Additives => _additives;
    public EnumEnumList<IngredientType, Consistency> ConsistenciesForAdditives => _consistenciesForAdditives;
    public IngredientQuality Quality => _quality;
    public ChocolateType ChocolateType => _chocolateType;

    public bool OrderOnTime => _orderOnTime;
    public int OrderTime => _orderTime;

    /// <summary>
    /// Parameterless constructor; it leaves every field at its initializer and builds no ingredient
    /// tree.
    /// </summary>
    public Order() { }

    /// <summary>
    /// Generates a new random order. On any missing dependency it logs and returns early, which
    /// leaves an order with no managers, no Difficulty and no ingredient tree.
    /// </summary>
    public Order(NPCInfo npcInfo, OrdersManager ordersManager, RecipeManager recipeManager, ObbeRelLogger.Logger logger, ReputationManager reputationManager, DifficultyLevel difficultyLevel = DifficultyLevel.None)
    {
        if (logger != null)
        {
            _logger = logger;
        }
        else
        {
            Debug.LogWarning("Logger is null while creating order by: " + npcInfo.Name);
        }

        // Logged before the null checks below; the message interpolates npcInfo.Name.
        _logger?.Log(ObbeRelLogger.LogType.Info, "Order", this, $"Creating order by: {npcInfo.Name}");

        if (npcInfo == null)
        {
            _logger?.Log(ObbeRelLogger.LogType.Error, "Order", this, "NPC Info is null while creating order");
            return;
        }

        if (recipeManager == null)
        {
            _logger?.Log(ObbeRelLogger.LogType.Error, "Order", this, "Recipe Manager is null while creating order");
            return;
        }

        if (ordersManager == null)
        {
            _logger?.Log(ObbeRelLogger.LogType.Error, "Order", this, "Orders Manager is null while creating order");
            return;
        }

        if (reputationManager == null)
        {
            _logger?.Log(ObbeRelLogger.LogType.Error, "Order", this, "Reputation Manager is null while creating order");
            return;
        }

        // The managers are stored before generation because TryGetOrderDifficultySetting reads
        // _ordersManager from the field, not from a parameter.
        _ordersManager = ordersManager;
        _recipeManager = recipeManager;
        _reputationManager = reputationManager;

        // A passed level wins; None defers to the orders manager, for example an Easy argument
        // keeps Easy while None takes whatever GetDifficultyLevel returns.
        _difficultyLevel = difficultyLevel == DifficultyLevel.None ? _ordersManager.GetDifficultyLevel() : difficultyLevel;

        // Must run before GenerateOrder, because TryGetOrderDifficultySetting logs _npcInfo.Name
        // and would otherwise read a null field.
        SetNPCInfo(npcInfo);
        GenerateOrder(_npcInfo, _ordersManager, _recipeManager, _reputationManager, _difficultyLevel);

        _logger?.Log(ObbeRelLogger.LogType.Info, "Order", this, $"Order by: {npcInfo.Name} has been created");
    }

    /// <summary>
    /// Rebuilds an order from another order's choices (types, weights, decorations, time, quantity)
    /// and recomputes the ingredient tree and any missing weights with the given managers; Clone
    /// uses it after a save round-trip.
    /// </summary>
    public Order(Order order, OrdersManager ordersManager, RecipeManager recipeManager, ObbeRelLogger.Logger logger, ReputationManager reputationManager)
    {
        if (logger != null)
        {
            _logger = logger;
        }
        else
        {
            Debug.LogWarning($"Logger is null while creating order from order by: {order?.NPCInfo?.Name}");
        }

        if (order == null)
        {
            _logger?.Log(ObbeRelLogger.LogType.Error, "Order", this, "Order is null while creating order");
            return;
        }

        if (order.NPCInfo == null)
        {
            _logger?.Log(ObbeRelLogger.LogType.Error, "Order", this, "NPC Info is null while creating order");
            return;
        }

        if (recipeManager == null)
        {
            _logger?.Log(ObbeRelLogger.LogType.Error, "Order", this, "Recipe Manager is null while creating order");
            return;
        }

        if (ordersManager == null)
        {
            _logger?.Log(ObbeRelLogger.LogType.Error, "Order", this, "Orders Manager is null while creating order");
            return;
        }

        if (reputationManager == null)
        {
            _logger?.Log(ObbeRelLogger.LogType.Error, "Order", this, "Reputation Manager is null while creating order");
            return;
        }

        _logger?.Log(ObbeRelLogger.LogType.Info, "Order", this, $"Creating order by: {order.NPCInfo.Name} from order");

        _ordersManager = ordersManager;
        _recipeManager = recipeManager;
        _reputationManager = reputationManager;

        // The source order's level is kept unless it is None; then the orders manager supplies
        // one, the same rule as the generating constructor.
        _difficultyLevel = order.DifficultyLevel == DifficultyLevel.None ? _ordersManager.GetDifficultyLevel() : order.DifficultyLevel;

        // Also redraws OrderDialogueID, so a rebuilt order can get a different dialogue line from
        // its source.
        SetNPCInfo(order.NPCInfo);
        GenerateOrder(order, _ordersManager, _recipeManager, _reputationManager, _difficultyLevel);

        _logger?.Log(ObbeRelLogger.LogType.Info, "Order", this, $"Order by: {order.NPCInfo.Name} from order has been created");
    }

    /// <summary>
    /// Restores only the plain fields from save data. Managers, NPC info, Difficulty and the
    /// ingredient tree stay unset, so GetInfo and SetWeights need an order built by one of the
    /// other constructors or by Clone.
    /// </summary>
    public Order(OrderSaveInfo orderSaveInfo)
    {
        _quantity = orderSaveInfo.Quantity;
        _difficultyLevel = orderSaveInfo.DifficultyLevel;
        _chocolateType = orderSaveInfo.ChocolateType;

        _filling = orderSaveInfo.Filling;
        _icing = orderSaveInfo.Icing;
        _additives = orderSaveInfo.Additives;

        // An absent or empty saved list falls back to a new empty list, so
        // SetConsistencyForUseType will draw consistencies later instead of failing on null.
        if (orderSaveInfo.ConsistenciesForAdditives != null && orderSaveInfo.ConsistenciesForAdditives.Count > 0)
        {
            _consistenciesForAdditives = orderSaveInfo.ConsistenciesForAdditives;
        }
        else
        {
            _consistenciesForAdditives = new EnumEnumList<IngredientType, Consistency>(Consistency.Whole);
        }

        // Each saved decoration becomes a new FinalProductDecoration, so the restored order shares
        // no decoration objects with the saved data.
        List<FinalProductDecoration> finalProductDecorations = new List<FinalProductDecoration>();

        foreach (FinalProductDecorationSaveData finalProductDecorationSaveData in orderSaveInfo.Decorations)
        {
            FinalProductDecoration decoration = new FinalProductDecoration(finalProductDecorationSaveData);
            finalProductDecorations.Add(decoration);
        }
        _decorations = new List<FinalProductDecoration>(finalProductDecorations);

        _quality = orderSaveInfo.Quality;
        _finalProductType = orderSaveInfo.FinalProductType;
        _finalProductIngredientType = orderSaveInfo.FinalProductIngredientType;
        _orderStatus = orderSaveInfo.OrderStatus;
        OrderDialogueID = orderSaveInfo.OrderDialogueID;

        _orderOnTime = orderSaveInfo.OrderOnTime;
        _orderTime = orderSaveInfo.OrderTime;
    }

    /// <summary>
    /// Looks up the setting for the level and stores it in Difficulty; it returns false when the
    /// orders manager is missing or has no setting for that level, and GenerateOrder stops on
    /// false.
    /// </summary>
    private bool TryGetOrderDifficultySetting(DifficultyLevel difficultyLevel)
    {
        _logger?.Log(ObbeRelLogger.LogType.Info, "Order", this, $"Trying to get difficulty setting for \"{difficultyLevel}\" level for order by: {_npcInfo.Name}");

        if (_ordersManager == null)
        {
            _logger?.Log(ObbeRelLogger.LogType.Error, "Order", this, $"Orders Manager is null while trying to get difficulty setting for order");
            return false;
        }

        Difficulty = _ordersManager.GetDifficultySetting(difficultyLevel);

        if (Difficulty == null)
        {
            _logger?.Log(ObbeRelLogger.LogType.Error, "Order", this, $"Couldn't find difficulty setting for \"{difficultyLevel}\" level for order by: {_npcInfo.Name}");
            return false;
        }

        _logger?.Log(ObbeRelLogger.LogType.Info, "Order", this, $"Difficulty setting for \"{difficultyLevel}\" level has been found for order by: {_npcInfo.Name}");
        return Difficulty != null;
    }

    /// <summary>
    /// Attaches the NPC and draws a dialogue index with Unity's integer Random.Range, whose upper
    /// bound is exclusive; for 3 dialogues the index is 0, 1 or 2.
    /// </summary>
    public void SetNPCInfo(NPCInfo npcInfo)
    {
        _logger?.Log(ObbeRelLogger.LogType.Info, "Order", this, $"Setting NPC Info for order: {npcInfo.Name}");

        if (npcInfo == null)
        {
            _logger?.Log(ObbeRelLogger.LogType.Error, "Order", this, "NPC Info is null while setting NPC Info for order");
            return;
        }

        _npcInfo = npcInfo;
        OrderDialogueID = UnityEngine.Random.Range(0, _npcInfo.OrderDialogues.Count);

        _logger?.Log(ObbeRelLogger.LogType.Info, "Order", this, $"NPC Info for order has been set: {npcInfo.Name}");
    }

    #region Order generation

    /// <summary>
    /// Draws a complete order. Each dependency may come from the parameter or from the field
    /// already set by the constructor. The steps run in order: tree root and chocolate first, so
    /// that later ingredients nest inside the chocolate; then the optional parts; then weights;
    /// then the flattened copy.
    /// </summary>
    private void GenerateOrder(NPCInfo npcInfo, OrdersManager ordersManager, RecipeManager recipeManager, ReputationManager reputationManager, DifficultyLevel difficultyLevel = DifficultyLevel.None, FinalProductType productType = FinalProductType.ChocolateBar)
    {
        if (_logger == null)
        {
            Debug.LogWarning($"Logger is null while creating order by: {npcInfo.Name}");
        }

        _logger?.Log(ObbeRelLogger.LogType.Info, "Order", this, $"Generating order by: {npcInfo.Name}");

        if (npcInfo == null && _npcInfo == null)
        {
            _logger?.Log(ObbeRelLogger.LogType.Error, "Order", this, "NPC Info is null while creating order");
            return;
        }

        if (recipeManager == null && _recipeManager == null)
        {
            _logger?.Log(ObbeRelLogger.LogType.Error, "Order", this, "Recipe Manager is null while creating order");
            return;
        }

        if (ordersManager == null && _ordersManager == null)
        {
            _logger?.Log(ObbeRelLogger.LogType.Error, "Order", this, "Orders Manager is null while creating order");
            return;
        }

        if (reputationManager == null && _reputationManager == null)
        {
            _logger?.Log(ObbeRelLogger.LogType.Error, "Order", this, "Reputation Manager is null while creating order");
            return;
        }

        // Sets Difficulty, which every random range below reads; without it generation stops
        // before touching any order field.
        if (!TryGetOrderDifficultySetting(difficultyLevel))
        {
            return;
        }

        if (Difficulty == null)
        {
            Debug.LogError($"Couldn't find difficulty setting for \"{difficultyLevel}\" level for order by: {npcInfo.Name}");
            return;
        }

        // Clearing the root makes the AddIngredient call below create a new tree instead of
        // nesting into an earlier one.
        _orderParameters = null;
        _npcInfo = npcInfo;
        _recipeManager = recipeManager;
        _ordersManager = ordersManager;
        _reputationManager = reputationManager;

        _difficultyLevel = difficultyLevel;

        // Adding 1 makes the upper bound inclusive for Unity's integer Random.Range; for Min Basic
        // and Max one step higher, both qualities can be drawn.
        _quality = (IngredientQuality)UnityEngine.Random.Range((int)Difficulty.Quality.Min, (int)Difficulty.Quality.Max + 1);

        OrderDeconstructed.Clear();

        // Integer range 0–99, so OnTimeChance acts as a percentage: a value of 30 makes the order
        // timed in 30 of 100 draws.
        int onTimeChance = UnityEngine.Random.Range(0, 100);
        _orderOnTime = onTimeChance < Difficulty.OnTimeChance;

        // The first AddIngredient call receives a null target and so becomes the root of the tree,
        // carrying the order's quality.
        AddIngredient(_finalProductIngredientType, IngredientUseType.FinalProduct, ref _orderParameters, _quality);
        _orderParameters.AddParameter<FinalProductType>(ParameterType.FinalProductType, _finalProductType);

        // Chocolate is added before filling, icing and additives, so AddIngredient nests those
        // inside it.
        _chocolateType = DrawWeightedType(npcInfo.OrderPreferences.Chocolate);
        AddChocolateFromChocolateType(ref _orderParameters);

        // Inclusive range, for example Min 1 and Max 3 gives 1, 2 or 3.
        _quantity = UnityEngine.Random.Range(Difficulty.Quantity.Min, Difficulty.Quantity.Max + 1);

        // Extra time is added only above one unit: with OrderTime 120, multiplier 0.5 and quantity
        // 3, the order gets 120 + round(120 × 0.5 × 3) = 300 seconds.
        if (_orderOnTime)
        {
            _orderTime = Difficulty.OrderTime;

            if (_quantity > 1)
            {
                _orderTime += Mathf.RoundToInt(Difficulty.OrderTime * Difficulty.QuantityTimeMultiplier * _quantity);
            }
        }

        // A filling needs both a positive draw and enough reputation; for example, a Filling range
        // of 0–1 passes half the time, and only when ReputationLevel is at least the setting's
        // Key.
        bool fillingRollSuccess = UnityEngine.Random.Range(Difficulty.Filling.Min, Difficulty.Filling.Max + 1) > 0;
        bool fillingReputationRollSuccess = reputationManager.ReputationLevel >= Difficulty.Filling.Key;

        if (fillingRollSuccess && fillingReputationRollSuccess)
        {
            // Only the key is drawn here; the weight stays as it is and is settled later by
            // SetWeightOfFilling.
            _filling.Key = DrawWeightedType(npcInfo.OrderPreferences.Fillings);
            AddIngredient(_filling, IngredientUseType.Filling, ref _orderParameters);
        }

        // Same two-part gate as the filling, using the difficulty's Icing range and reputation
        // key.
        bool icingRollsSuccess = UnityEngine.Random.Range(Difficulty.Icing.Min, Difficulty.Icing.Max + 1) > 0;
        bool icingReputationRollSuccess = reputationManager.ReputationLevel >= Difficulty.Icing.Key;
        if (icingRollsSuccess && icingReputationRollSuccess)
        {
            _icing.Key = DrawWeightedType(npcInfo.OrderPreferences.Icing);
            AddIngredient(_icing, IngredientUseType.Icing, ref _orderParameters);
        }

        GenerateDecorations(npcInfo);

        // Inclusive count of additives; DrawWeightedTypes can return fewer when fewer types have
        // weight or a None is drawn.
        int additivesAmount = UnityEngine.Random.Range(Difficulty.Additives.Min, Difficulty.Additives.Max + 1);
        // A new list replaces the old one on every generation, built from the drawn types only.
        _additives = new EnumValueList<IngredientType, int>(DrawWeightedTypes(npcInfo.OrderPreferences.Additives, additivesAmount));
        AddIngredients(_additives.GetKeys(), IngredientUseType.Additive, ref _orderParameters);
        // Runs after filling and additives are in the tree, because the flag depends on whether a
        // filling-use ingredient exists.
        TrySetIsSuitableForFilling(ref _orderParameters);

        SetConsistencyForUseType(IngredientUseType.Additive, ref _consistenciesForAdditives, ref _orderParameters);

        // Weights come after the tree is complete, since every SetWeightOf step looks its
        // ingredient up in _orderParameters.
        SetWeights();

        // Taken after SetWeights so the flattened list carries the final amounts shown by GetInfo.
        OrderDeconstructed = _orderParameters.GetAllIngredientParameters(true);

        OrderStatus = OrderStatus.Created;

        _logger?.Log(ObbeRelLogger.LogType.Info, "Order", this, $"Order by: {npcInfo.Name} has been generated");
    }

    /// <summary>
    /// Rebuilding path: it copies the source order's choices instead of drawing them, then rebuilds
    /// the tree and fills in only the weights that are still unset.
    /// </summary>
    private void GenerateOrder(Order order, OrdersManager ordersManager, RecipeManager recipeManager, ReputationManager reputationManager, DifficultyLevel difficultyLevel = DifficultyLevel.None)
    {
        if (_logger == null)
        {
            Debug.LogWarning($"Logger is null while creating order by: {order?.NPCInfo.Name}");
        }

        _logger?.Log(ObbeRelLogger.LogType.Info, "Order", this, $"Generating order by: {order?.NPCInfo.Name} from order");

        if (order == null)
        {
            _logger?.Log(ObbeRelLogger.LogType.Error, "Order", this, "Order is null while creating order");
            return;
        }

        if (order.NPCInfo == null)
        {
            _logger?.Log(ObbeRelLogger.LogType.Error, "Order", this, "NPC Info is null while creating order");
            return;
        }

        if (recipeManager == null && _recipeManager == null)
        {
            _logger?.Log(ObbeRelLogger.LogType.Error, "Order", this, "Recipe Manager is null while creating order");
            return;
        }

        if (ordersManager == null && _ordersManager == null)
        {
            _logger?.Log(ObbeRelLogger.LogType.Error, "Order", this, "Orders Manager is null while creating order");
            return;
        }

        if (reputationManager == null && _ordersManager == null)
        {
            _logger?.Log(ObbeRelLogger.LogType.Error, "Order", this, "Reputation Manager is null while creating order");
            return;
        }

        if (!TryGetOrderDifficultySetting(difficultyLevel))
        {
            return;
        }

        if (Difficulty == null)
        {
            Debug.LogError($"Couldn't find difficulty setting for \"{order.DifficultyLevel}\" " +
                $"level for order by: {order.NPCInfo.Name}");
            return;
        }

        _orderParameters = null;

        _quantity = order.Quantity;
        _npcInfo = order.NPCInfo;
        _recipeManager = recipeManager;
        _ordersManager = ordersManager;
        _reputationManager = reputationManager;

        _difficultyLevel = difficultyLevel;

        // Refers to the same list object as the source order, so changes to one order's
        // decorations show in the other.
        _decorations = order.Decorations;

        _finalProductType = order.FinalProductType;
        _finalProductIngredientType = order.FinalProductIngredientType;

        _chocolateType = order.ChocolateType;

        _orderOnTime = order.OrderOnTime;
        _orderTime = order.OrderTime;

        _quality = order.Quality;

        _consistenciesForAdditives = order.ConsistenciesForAdditives;

        OrderDeconstructed.Clear();

        AddIngredient(_finalProductIngredientType, IngredientUseType.FinalProduct, ref _orderParameters, _quality);
        _orderParameters.AddParameter<FinalProductType>(ParameterType.FinalProductType, _finalProductType);

        AddChocolateFromChocolateType(ref _orderParameters);

        // The filling is copied only when the source has one; otherwise this order keeps its own
        // field.
        if (order.Filling != null && order.Filling.Key != IngredientType.None)
        {
            _filling = order.Filling;
            AddIngredient(_filling, IngredientUseType.Filling, ref _orderParameters);
        }

        if (order.Icing != null && order.Icing.Key != IngredientType.None)
        {
            _icing = order.Icing;
            AddIngredient(_icing, IngredientUseType.Icing, ref _orderParameters);
        }

        // The additive pairs keep their weights, which SetWeightOfAdditives then reuses because
        // their sum is positive.
        if (order.Additives != null && order.Additives.Count > 0)
        {
            _additives = order.Additives;
            AddIngredients(_additives, IngredientUseType.Additive, ref _orderParameters);
        }
        // Runs even when nothing was copied, so the chocolate's flag is set to false when there is
        // no filling.
        TrySetIsSuitableForFilling(ref _orderParameters);
        SetConsistencyForUseType(IngredientUseType.Additive, ref _consistenciesForAdditives, ref _orderParameters);

        SetWeights();

        OrderDeconstructed = _orderParameters.GetAllIngredientParameters(true);

        OrderStatus = OrderStatus.Created;

        _logger?.Log(ObbeRelLogger.LogType.Info, "Order", this, $"Order by: {order.NPCInfo.Name} from order has been generated");
    }

    /// <summary>
    /// Writes whether the tree contains any filling-use ingredient into the chocolate's
    /// IsSuitableForFilling parameter; it does nothing when the tree has no chocolate.
    /// </summary>
    private void TrySetIsSuitableForFilling(ref IngredientParameters targetIngredientParameters)
    {
        if (targetIngredientParameters == null)
        {
            _logger?.Log(ObbeRelLogger.LogType.Error, "Order", this, $"Target ingredient parameters are null while setting is suitable for filling");
            return;
        }

        if (IngredientUtilities.TryGetIngredientParameterForType(targetIngredientParameters, IngredientType.Chocolate, out IngredientParameters chocolate))
        {
            bool isSuitableForFilling = IngredientUtilities.TryGetIngredientParameterForUseType(targetIngredientParameters, IngredientUseType.Filling, out _);
            chocolate.TrySetParameterValue(ParameterType.IsSuitableForFilling, isSuitableForFilling);
        }
    }

    /// <summary>
    /// Adds the recipe chocolate for _chocolateType under the root. When the recipe is missing, no
    /// chocolate is added, later ingredients then nest in the final product, and
    /// SetWeightOfChocolate finds no chocolate.
    /// </summary>
    private void AddChocolateFromChocolateType(ref IngredientParameters targetIngredientParameters)
    {
        _logger?.Log(ObbeRelLogger.LogType.Info, "Order", this, $"Adding chocolate to order from chocolate type: {_chocolateType}");

        if (targetIngredientParameters == null)
        {
            _logger?.Log(ObbeRelLogger.LogType.Error, "Order", this, $"Target ingredient parameters are null while adding chocolate");
            return;
        }

        if (!_recipeManager.TryGetRecipe(ParameterType.ChocolateType, _chocolateType, out IngredientParameters chocolateRecipe))
        {
            _logger?.Log(ObbeRelLogger.LogType.Error, "Order", this, $"Couldn't find recipe for chocolate type: {_chocolateType}");
            return;
        }

        // Chocolate is built from a copy of the recipe, its parameters and components kept;
        // SetWeightOfChocolate later weighs these components.
        IngredientParameters chocolate = new IngredientParameters(chocolateRecipe);
        // The chocolate is marked crystallized and tempered and given the order's quality before
        // it enters the tree.
        chocolate.TrySetParameterValue(ParameterType.IsCrystallized, true);
        chocolate.TrySetParameterValue(ParameterType.IsTempered, true);
        chocolate.Quality = _quality;

        targetIngredientParameters.AddToIngredientsInside(chocolate, false);

        _logger?.Log(ObbeRelLogger.LogType.Info, "Order", this, $"Chocolate has been added to order");
    }

    private void SetAdditionalParameters()
    {
        _logger?.Log(ObbeRelLogger.LogType.Info, "Order", this, "Setting additional parameters for order");

        if (_orderParameters == null)
        {
            _logger?.Log(ObbeRelLogger.LogType.Error, "Order", this, $"Order parameters are null while setting additional parameters");
            return;
        }

        if (_recipeManager == null)
        {
            _logger?.Log(ObbeRelLogger.LogType.Error, "Order", this, $"Recipe Manager is null while setting additional parameters");
            return;
        }

        List<IngredientParameters> allIngredients = _orderParameters.GetAllIngredientParameters(false);

        if (allIngredients == null || allIngredients.Count <= 0)
        {
            _logger?.Log(ObbeRelLogger.LogType.Error, "Order", this, $"There are no ingredients inside order while setting additional parameters");
            return;
        }

        foreach (IngredientParameters ingredient in allIngredients)
        {
            if (IngredientUtilities.TryGetIngredientParameterForType(_orderParameters, ingredient.Type, out IngredientParameters ingredientParameters)
                && _recipeManager.TryGetAdditionalParametersForType(ingredientParameters.Type, out List<IParameter> parameters))
            {
                ingredientParameters.SetParameters(parameters.ToArray());
            }
        }

        _logger?.Log(ObbeRelLogger.LogType.Info, "Order", this, "Additional parameters for order have been set");
    }

    /// <summary>
    /// Gives each ingredient of the given use type a consistency from consistencies, drawing the
    /// list first when it is empty. Because the list is passed by ref, a newly drawn list replaces
    /// the caller's field. The method returns early when no ingredient has that use type or when
    /// _additives is empty.
    /// </summary>
    public void SetConsistencyForUseType(IngredientUseType ingredientUseType, ref EnumEnumList<IngredientType, Consistency> consistencies, ref IngredientParameters ingredientParameters)
    {
        List<IngredientParameters> ingredients = ingredientParameters?.GetAllIngredientParameters(false).Where(parameters => parameters.UseType == ingredientUseType).ToList();

        if (ingredients == null || ingredients.Count <= 0)
        {
            return;
        }

        if (_additives == null || _additives.Count <= 0)
        {
            return;
        }

        if (consistencies == null || consistencies.Count <= 0)
        {
            if (consistencies != null && consistencies.Count != _additives.Count)
            {
                _logger?.Log(ObbeRelLogger.LogType.Warning, "Order", this, $"Consistencies and additives count are not equal while setting consistencies for order - some additives might not have consistency set");
            }

            // The new list is built from _additives, so every additive gets an entry even when the
            // use type asked about is different.
            consistencies = new EnumEnumList<IngredientType, Consistency>(Consistency.Whole);

            foreach (EnumValuePair<IngredientType, int> additive in _additives)
            {
                // Integer range 0–3, so only the four Consistency values with those underlying
                // numbers can be drawn.
                Consistency consistency = (Consistency)UnityEngine.Random.Range(0, 4);

                // Cinnamon always gets VeryFine, whatever was drawn for it.
                if (additive.Key == IngredientType.Cinnamon)
                {
                    consistency = Consistency.VeryFine;
                }

                consistencies.Add(additive.Key, consistency);
            }
        }

        // Applied both to newly drawn and to reused lists, which is how rebuilt and restored
        // orders get back their additives' consistencies.
        foreach (IngredientParameters ingredient in ingredients)
        {
            ingredient.Consistency = consistencies.GetValue(ingredient.Type);
        }
    }

    #endregion
    #region Add ingredients

    /// <summary>
    /// Passes the pair's value as the amount, so a filling, icing or additive with a weight already
    /// set gets it when it is created.
    /// </summary>
    private IngredientParameters AddIngredient(EnumValuePair<IngredientType, int> ingredient, IngredientUseType ingredientUseType, ref IngredientParameters targetIngredientParameters, IngredientQuality ingredientQuality = IngredientQuality.Basic)
    {
        _logger?.Log(ObbeRelLogger.LogType.Info, "Order", this, $"Adding ingredient: {ingredient.Key} " +
            $"with amount: {ingredient.Value} to order");

        return AddIngredient(ingredient.Key, ingredientUseType, ref targetIngredientParameters, ingredientQuality, ingredient.Value.Value);
    }

    /// <summary>
    /// Creates one ingredient; its consistency and physical form come from the recipe manager, or
    /// Whole and Solid without one, and the maximum temperature is always 200. With a null target
    /// the new ingredient becomes the root, and the new ingredient is returned either way.
    /// </summary>
    private IngredientParameters AddIngredient(IngredientType ingredientType, IngredientUseType ingredientUseType, ref IngredientParameters targetIngredientParameters, IngredientQuality ingredientQuality = IngredientQuality.Basic, int amount = 0)
    {
        _logger?.Log(ObbeRelLogger.LogType.Info, "Order", this, $"Adding ingredient: {ingredientType} to order");

        IngredientParameters orderIngredient = new IngredientParameters(
            type: ingredientType,
            useType: ingredientUseType,
            quality: ingredientQuality,
            consistency: _recipeManager != null ? _recipeManager.GetConsistencyForType(ingredientType) : Consistency.Whole,
            physicalForm: _recipeManager != null ? _recipeManager.GetPhysicalFormForType(ingredientType) : PhysicalForm.Solid,
            amount: amount, 
            maxTemperature: 200f
            );

        if (targetIngredientParameters == null)
        {
            targetIngredientParameters = orderIngredient;
        }
        else
        {
            bool ignoreCheckingTheMixtureIngredient = orderIngredient.UseType != IngredientUseType.Filling && orderIngredient.UseType != IngredientUseType.Icing || orderIngredient.UseType == IngredientUseType.Additive;

            // Placement rule: with a final-product ingredient present, the new ingredient goes
            // inside the chocolate when the tree has one, otherwise inside the final product; a
            // tree without a final product takes it directly under the root.
            if (IngredientUtilities.TryGetIngredientParameterForUseType(targetIngredientParameters, IngredientUseType.FinalProduct, out IngredientParameters finalProductParameters))
            {
                if (IngredientUtilities.TryGetIngredientParameterForType(targetIngredientParameters, IngredientType.Chocolate, out IngredientParameters chocolateParameters))
                {
                    chocolateParameters.AddToIngredientsInside(orderIngredient, false);
                }
                else
                {
                    finalProductParameters.AddToIngredientsInside(orderIngredient, false);
                }
            }
            else
            {
                targetIngredientParameters.AddToIngredientsInside(orderIngredient, false);
            }
        }

        _logger?.Log(ObbeRelLogger.LogType.Info, "Order", this, $"Ingredient: {ingredientType} has been added to order");
        return orderIngredient;
    }

    /// <summary>
    /// Adds each type with amount 0; used for newly drawn additives, whose weights
    /// SetWeightOfAdditives sets afterwards.
    /// </summary>
    private void AddIngredients(List<IngredientType> ingredientTypes, IngredientUseType ingredientUseType, ref IngredientParameters targetIngredientParameters, IngredientQuality ingredientQuality = IngredientQuality.Basic)
    {
        _logger?.Log(ObbeRelLogger.LogType.Info, "Order", this, $"Adding ingredients to order. Number of ingredients: {ingredientTypes.Count}");

        if (ingredientTypes == null || ingredientTypes.Count <= 0)
        {
            return;
        }

        foreach (IngredientType ingredientType in ingredientTypes)
        {
            AddIngredient(ingredientType, ingredientUseType, ref targetIngredientParameters, ingredientQuality);
        }

        _logger?.Log(ObbeRelLogger.LogType.Info, "Order", this, $"Ingredients have been added to order");
    }

    /// <summary>
    /// Keeps each pair's weight as the starting amount; used when rebuilding from another order.
    /// </summary>
    private void AddIngredients(EnumValueList<IngredientType, int> ingredients, IngredientUseType ingredientUseType, ref IngredientParameters targetIngredientParameters, IngredientQuality ingredientQuality = IngredientQuality.Basic)
    {
        _logger?.Log(ObbeRelLogger.LogType.Info, "Order", this, $"Adding ingredients to order. Number of ingredients: {ingredients.Count}");

        if (ingredients == null || ingredients.Count <= 0)
        {
            return;
        }

        foreach (EnumValuePair<IngredientType, int> ingredient in ingredients)
        {
            AddIngredient(ingredient, ingredientUseType, ref targetIngredientParameters, ingredientQuality);
        }

        _logger?.Log(ObbeRelLogger.LogType.Info, "Order", this, $"Ingredients have been added to order");
    }

    #endregion
    #region Set weight of ingredients

    /// <summary>
    /// Gives out weights in a fixed order. currentWeight collects the filling and additive weights;
    /// the icing is not counted, and the chocolate components then take MaxWeight minus
    /// currentWeight. For example, MaxWeight 500 with 60 filling and 60 additives leaves 380 for
    /// the chocolate.
    /// </summary>
    private void SetWeights()
    {
        _logger?.Log(ObbeRelLogger.LogType.Info, "Order", this, "Setting weights for order");

        if (_ordersManager == null)
        {
            _logger?.Log(ObbeRelLogger.LogType.Error, "Order", this, $"Orders Manager is null while trying to set weights for order");
            return;
        }

        int currentWeight = 0;
        // Passed to the additive step so it can widen its budget by whatever the filling did not
        // use.
        int weightOfFilling = 0;

        SetWeightOfFilling(ref weightOfFilling, ref currentWeight);
        SetWeightOfAdditives(weightOfFilling, ref currentWeight);

        SetWeightOfIcing();

        // A true result means the chocolate had no recipe or no components, and the final-product
        // amount update below is then skipped.
        if (SetWeightOfChocolate(currentWeight))
        {
            return;
        }

        if (IngredientUtilities.TryGetIngredientParameterForUseType(_orderParameters, IngredientUseType.FinalProduct, out IngredientParameters finalProductIngredient))
        {
            // Called with -1 on the final product only after all component weights are set.
            finalProductIngredient.UpdateAmount(-1);
        }

        _logger?.Log(ObbeRelLogger.LogType.Info, "Order", this, "Weights for order have been set");
    }

    /// <summary>
    /// A weight already set is kept; otherwise one is drawn with Unity's integer Random.Range,
    /// whose maximum is exclusive (Min 50, Max 100 gives 50–99). Either way the weight is written
    /// into the filling ingredient and added to currentWeight.
    /// </summary>
    private int SetWeightOfFilling(ref int weightOfFilling, ref int currentWeight)
    {
        _logger?.Log(ObbeRelLogger.LogType.Info, "Order", this, "Setting weights for filling...");

        if (_filling == null)
        {
            _logger?.Log(ObbeRelLogger.LogType.Error, "Order", this, "Filling is null while setting weights for order");
            return weightOfFilling;
        }

        if (_filling.Key == IngredientType.None)
        {
            _logger?.Log(ObbeRelLogger.LogType.Error, "Order", this, "Filling is of Type \"None\" while setting weights for order");
            return weightOfFilling;
        }

        if (!IngredientUtilities.TryGetIngredientParameterForType(_orderParameters, _filling.Key, out IngredientParameters fillingIngredient))
        {
            return weightOfFilling;
        }

        if (_filling.Value.Value > 0)
        {
            weightOfFilling = _filling.Value.Value;
        }
        else
        {
            weightOfFilling = UnityEngine.Random.Range(_ordersManager.Filling.Min, _ordersManager.Filling.Max);
            // Written back into the pair so a rebuilt or cloned order reuses the same filling
            // weight.
            _filling.Value.Value = weightOfFilling;
        }

        fillingIngredient.Amount.Value = weightOfFilling;
        currentWeight += weightOfFilling;

        return weightOfFilling;
    }

    /// <summary>
    /// Sets each additive's weight from a total budget. The budget is the sum of preset weights
    /// when it is positive, otherwise a draw; the loop then hands out parts of it, and each amount
    /// is added to currentWeight.
    /// </summary>
    private void SetWeightOfAdditives(int weightOfFilling, ref int currentWeight)
    {
        _logger?.Log(ObbeRelLogger.LogType.Info, "Order", this, $"Setting weights for additives...");

        int additivesRest;

        if (_additives == null || _additives.Count <= 0)
        {
            _logger?.Log(ObbeRelLogger.LogType.Error, "Order", this, "Additives list is empty while setting weights for order");
            return;
        }

        _logger?.Log(ObbeRelLogger.LogType.Info, "Order", this, $"Setting weights for additives. Number of additives: {_additives.Count}");

        // The unused filling allowance widens the upper bound. With Additives 20–50, Filling.Max
        // 100 and a filling of 60, the draw is in 20–89; with no filling the bound becomes 50 +
        // 100.
        additivesRest = _additives.GetValues().Sum() > 0 ? _additives.GetValues().Sum() : UnityEngine.Random.Range(_ordersManager.Additives.Min, _ordersManager.Additives.Max + (_ordersManager.Filling.Max - weightOfFilling));

        // Both checks only log warnings; the budget is used unchanged.
        if (additivesRest > _ordersManager.Additives.Max)
        {
            _logger?.Log(ObbeRelLogger.LogType.Warning, "Order", this, $"Weight of additives is higher than max additives weight for order " +
                $"(current weight of additives: {additivesRest}, max: {_ordersManager.Additives.Max})");
        }

        if (additivesRest > _ordersManager.MaxWeight)
        {
            _logger?.Log(ObbeRelLogger.LogType.Warning, "Order", this, $"Weight of additives is higher than overall max weight for order " +
                $"(current weight of additives: {additivesRest}, max: {_ordersManager.MaxWeight})");
        }

        // Additives missing from the tree are skipped. A positive preset weight is taken as is;
        // the last additive takes the whole rest; earlier additives draw a random share.
        for (int i = 0; i < _additives.Count; i++)
        {
            if (!IngredientUtilities.TryGetIngredientParameterForType(_orderParameters, _additives[i].Key, out IngredientParameters additiveIngredient))
            {
                continue;
            }

            // The reuse branch used for rebuilt orders; LogAdditive marks it with fromSave = true.
            if (_additives[i].Value.Value > 0 && additivesRest > 0)
            {
                additiveIngredient.Amount.Value = _additives[i].Value.Value;
                currentWeight += _additives[i].Value.Value;
                additivesRest -= _additives[i].Value.Value;

                LogAdditive(additiveIngredient, true);
                continue;
            }

            if (_additives[i].Value != 0 && additivesRest > 0)
            {
                if (additivesRest - _additives[i].Value.Value <= 0)
                {
                    additiveIngredient.Amount.Value = additivesRest;
                    _additives[i].Value.Value = additivesRest;
                    currentWeight += additivesRest;
                    additivesRest = 0;

                    LogAdditive(additiveIngredient);
                    break;
                }

                additiveIngredient.Amount.Value = _additives[i].Value.Value;
                _additives[i].Value.Value = _additives[i].Value.Value;
                currentWeight += _additives[i].Value.Value;

                additivesRest -= _additives[i].Value.Value;

                LogAdditive(additiveIngredient);
                continue;
            }

            // The last additive absorbs the remaining budget, so the weights add up to the budget.
            if (i == _additives.Count - 1 && additivesRest > 0)
            {
                additiveIngredient.Amount.Value = additivesRest;
                _additives[i].Value.Value = additivesRest;
                currentWeight += additivesRest;

                LogAdditive(additiveIngredient);
                break;
            }

            // Float Random.Range is inclusive. With Additives.Min 20, three additives and a rest
            // of 60, the first draws in 7–30; say 25 leaves 35, the second draws in 7–18, say 10,
            // and the last then takes 25, for a total of 60.
            int randomWeight = 
                Mathf.CeilToInt(UnityEngine.Random.Range(Mathf.Ceil((float)_ordersManager.Additives.Min / (float)_additives.Count), 
                Mathf.Ceil(additivesRest / 2f)));
            additiveIngredient.Amount.Value = randomWeight;
            _additives[i].Value.Value = randomWeight;
            currentWeight += randomWeight;
            additivesRest -= randomWeight;

            LogAdditive(additiveIngredient);
        }

        _logger?.Log(ObbeRelLogger.LogType.Info, "Order", this, $"Weights for additives have been set");
        LogAdditives();
    }

    /// <summary>
    /// Reads the amounts back from the tree rather than from _additives, so the log shows what was
    /// actually written into the ingredients.
    /// </summary>
    private void LogAdditives()
    {
        _logger?.Log(ObbeRelLogger.LogType.Info, "Order", this, $"Logging additives...");

        if (_additives == null || _additives.Count <= 0)
        {
            _logger?.Log(ObbeRelLogger.LogType.Error, "Order", this, "Additives list is empty while logging additives");
            return;
        }

        _logger?.Log(ObbeRelLogger.LogType.Info, "Order", this, $"Logging additives. Number of additives: {_additives.Count}");

        for (int i = 0; i < _additives.Count; i++)
        {
            if (IngredientUtilities.TryGetIngredientParameterForType(_orderParameters, _additives[i].Key, out IngredientParameters additiveIngredient))
            {
                _logger?.Log(ObbeRelLogger.LogType.Info, "Order", this, $"Additive: {_additives[i].Key} - {additiveIngredient.Amount.Value}");
            }
        }
    }

    /// <summary>
    /// fromSave only labels the log line; SetWeightOfAdditives passes true in its preset-weight
    /// branch.
    /// </summary>
    private void LogAdditive(IngredientParameters additive, bool fromSave = false)
    {
        if (additive == null)
        {
            _logger?.Log(ObbeRelLogger.LogType.Error, "Order", this, $"Additive is null while logging additive");
            return;
        }

        _logger?.Log(ObbeRelLogger.LogType.Info, "Order", this, $"Logging additive: {additive.Type} - {additive.Amount.Value} || From save: {fromSave}");
    }

    /// <summary>
    /// Sets the weights of the chocolate's recipe components from what is left of MaxWeight. It
    /// returns true when the recipe is missing or the chocolate has no components (SetWeights then
    /// stops), and false when no chocolate was found or the weights were set.
    /// </summary>
    private bool SetWeightOfChocolate(int currentWeight)
    {
        _logger?.Log(ObbeRelLogger.LogType.Info, "Order", this, "Setting weights for chocolate...");

        if (!IngredientUtilities.TryGetIngredientParameterForType(_orderParameters, IngredientType.Chocolate, out IngredientParameters chocolateIngredient))
        {
            _logger?.Log(ObbeRelLogger.LogType.Error, "Order", this, "Couldn't find chocolate inside order while setting weights");
            return false;
        }

        if (chocolateIngredient.IngredientsInside != null && chocolateIngredient.IngredientsInside.Count > 0)
        {
            if (!_recipeManager.TryGetRecipe(ParameterType.ChocolateType, _chocolateType, out IngredientParameters chocolateRecipe))
            {
                _logger?.Log(ObbeRelLogger.LogType.Error, "Order", this, $"Couldn't find recipe for chocolate type: {_chocolateType}");
                return true;
            }

            // Walks the recipe's component order, not the tree's; a component missing from the
            // chocolate is skipped and gets no weight.
            for (int i = 0; i < chocolateRecipe.IngredientsInside.Count; i++)
            {
                if (IngredientUtilities.TryGetIngredientParameterForType(chocolateIngredient, chocolateRecipe.IngredientsInside[i].Type,
                    out IngredientParameters ingredientInChocolate))
                {
                    IngredientParameters recipeIngredientParameter = chocolateRecipe.IngredientsInside[i];

                    if (i == chocolateRecipe.IngredientsInside.Count - 1)
                    {
                        // If it's the last ingredient, set the weight to the remaining weight
                        ingredientInChocolate.Amount.Value = _ordersManager.MaxWeight - currentWeight;
                        break;
                    }

                    // Each earlier component takes a value from GetValueFromPercentage, computed
                    // from the still-unassigned weight and an integer drawn from its recipe Amount
                    // range. currentWeight grows with each one, so later components work from a
                    // smaller remainder.
                    int amountOfChocolate = Utilities.GetValueFromPercentage(_ordersManager.MaxWeight - currentWeight, 
                        UnityEngine.Random.Range(recipeIngredientParameter.Amount.Min, recipeIngredientParameter.Amount.Max));
                    ingredientInChocolate.Amount.Value = amountOfChocolate;
                    currentWeight += amountOfChocolate;
                }
            }

            // Called with -1 on the chocolate after its components are weighted.
            chocolateIngredient.UpdateAmount(-1);
            return false;
        }

        _logger?.Log(ObbeRelLogger.LogType.Error, "Order", this, $"There's no chocolate inside order while setting weights");
        return true;
    }

    /// <summary>
    /// Draws an icing weight only when the icing is in the tree and has no weight yet. A preset
    /// weight was already placed on the ingredient by AddIngredient. The drawn weight is not added
    /// to currentWeight.
    /// </summary>
    private void SetWeightOfIcing()
    {
        if (!IngredientUtilities.TryGetIngredientParameterForType(_orderParameters, _icing.Key, out IngredientParameters icingIngredient))
        {
            return;
        }

        if (_icing.Value.Value > 0)
        {
            return;
        }

        // Integer Random.Range, so Icing.Max itself is never drawn; the value is stored both in
        // the pair and in the ingredient.
        _icing.Value.Value = UnityEngine.Random.Range(_ordersManager.Icing.Min, _ordersManager.Icing.Max);
        icingIngredient.Amount.Value = _icing.Value.Value;
    }

    /// <summary>
    /// Clears only the stored pair; the icing ingredient already in the tree stays there.
    /// </summary>
    public void ResetIcing()
    {
        _icing = new EnumValuePair<IngredientType, int>(IngredientType.None, 0);
    }

    #endregion

    /// <summary>
    /// Short form for IHasInfo: the same rows without the reward and penalty lines.
    /// </summary>
    public List<AdditionalInfoFieldContent> GetInfo()
    {
        return GetInfo(false);
    }

    /// <summary>
    /// Builds UI rows in a fixed order: difficulty, chocolate parameters, product type, filling,
    /// icing, additives, decorations, quality, total weight, quantity and time; full adds the
    /// outcome rows. It needs Difficulty and _orderParameters, which only the two building paths
    /// set, and it returns an empty list when no VisualsManager is found.
    /// </summary>
    public List<AdditionalInfoFieldContent> GetInfo(bool full = false)
    {
        List<AdditionalInfoFieldContent> orderInfo = new List<AdditionalInfoFieldContent>();

        if (!SceneServiceLocator.Instance.TryGetServiceLocatorComponent(out _visualsManager, callInitInterfaces: false, searchRecursively: true))
        {
            Debug.LogError($"_visualsManager is null");
            return orderInfo;
        }

        string key = $"{TranslationKeys.Difficulty}";
        string valuePrefix = TranslationKeys.DifficultyPrefix;
        AdditionalInfoFieldContent difficultyField = new AdditionalInfoFieldContent(key, (string)TranslationKeys.GetTranslation(valuePrefix, Difficulty.DifficultyLevel.ToString()), valueColor: null, backgroundColor: null);

        // Easy, Medium and Hard map to the success, warning and error colours; any other level
        // keeps no value colour.
        switch (Difficulty.DifficultyLevel)
        {
            case DifficultyLevel.Easy:
                difficultyField.ValueColor = _visualsManager.GetColor(ColorType.Success);
                break;
            case DifficultyLevel.Medium:
                difficultyField.ValueColor = _visualsManager.GetColor(ColorType.Warning);
                break;
            case DifficultyLevel.Hard:
                difficultyField.ValueColor = _visualsManager.GetColor(ColorType.Error);
                break;
            default:
                break;
        }

        orderInfo.Add(difficultyField);

        // The chocolate gets a header row with an empty value, followed by one row per parameter
        // from ToContent.
        if (IngredientUtilities.TryGetIngredientParameterForType(_orderParameters, IngredientType.Chocolate, out IngredientParameters chocolateParameters) && chocolateParameters.Parameters != null && chocolateParameters.Parameters.Length > 0)
        {
            key = (string)TranslationKeys.GetTranslation(TranslationKeys.IngredientsTypePrefix, IngredientType.Chocolate.ToString());
            string chocolateValue = string.Empty;

            AdditionalInfoFieldContent chocolateInfo = new AdditionalInfoFieldContent(key, chocolateValue, valueColor: null, backgroundColor: null);
            orderInfo.Add(chocolateInfo);

            foreach (IParameter parameter in chocolateParameters.Parameters)
            {
                // The suitability flag is internal and never shown as a row.
                if (parameter.Type == ParameterType.IsSuitableForFilling)
                {
                    continue;
                }
                else
                {
                    if (parameter.Type != ParameterType.IsSuitableForFilling ||
                        IngredientUtilities.TryGetIngredientParameterForUseType(_orderParameters, IngredientUseType.Filling, out _))
                    {
                        orderInfo.Add(parameter.ToContent());
                    }
                }
            }
        }

        if (_orderParameters.TryGetParameterValue(ParameterType.FinalProductType, out FinalProductType finalProductType))
        {
            key = TranslationKeys.IngredientsProductType;
            string finalProductValue = (string)TranslationKeys.GetTranslation(TranslationKeys.IngredientsProductTypePrefix, finalProductType.ToString());

            AdditionalInfoFieldContent finalProductInfo = new AdditionalInfoFieldContent(key, finalProductValue, valueColor: null, backgroundColor: null);
            orderInfo.Add(finalProductInfo);
        }

        // Filling and icing rows appear only when that ingredient is in the tree with a positive
        // weight; the value reads as the translated type followed by the formatted weight in
        // brackets.
        if (IngredientUtilities.TryGetIngredientParameterForUseType(_orderParameters, IngredientUseType.Filling, out var fill) && fill.Type != IngredientType.None && fill.Amount.Value > 0)
        {
            key = (string)TranslationKeys.GetTranslation(TranslationKeys.IngredientsUseTypePrefix, IngredientUseType.Filling.ToString());
            string fillingValue =
                (string)TranslationKeys.GetTranslation(TranslationKeys.IngredientsTypePrefix, fill.Type.ToString())
                + " (" + TextFormater.FormatWeight(fill.Amount.Value, true) + ")";

            AdditionalInfoFieldContent fillingInfo = new AdditionalInfoFieldContent(key, fillingValue, valueColor: null, backgroundColor: null);
            orderInfo.Add(fillingInfo);
        }

        if (IngredientUtilities.TryGetIngredientParameterForUseType(_orderParameters, IngredientUseType.Icing, out var icing) && icing.Type != IngredientType.None && icing.Amount.Value > 0)
        {
            key = (string)TranslationKeys.GetTranslation(TranslationKeys.IngredientsUseTypePrefix, IngredientUseType.Icing.ToString());
            string icingValue =
                (string)TranslationKeys.GetTranslation(TranslationKeys.IngredientsTypePrefix, icing.Type.ToString())
                + " (" + TextFormater.FormatWeight(icing.Amount.Value, true) + ")";

            AdditionalInfoFieldContent icingInfo = new AdditionalInfoFieldContent(key, icingValue, valueColor: null, backgroundColor: null);
            orderInfo.Add(icingInfo);
        }

        // The header depends on _additives, but the rows come from OrderDeconstructed, so they
        // show the weights and consistencies taken after SetWeights.
        if (_additives != null && _additives.Count > 0)
        {
            key = (string)TranslationKeys.GetTranslation(TranslationKeys.IngredientsUseTypePrefix, "Additives") + ":";
            string additiveValue = string.Empty;

            orderInfo.Add(new AdditionalInfoFieldContent(key, additiveValue, valueColor: null, backgroundColor: null));

            var additives = OrderDeconstructed.Where(item => item.UseType == IngredientUseType.Additive).ToArray();

            foreach (IngredientParameters additive in additives)
            {
                AdditionalInfoFieldContent infoPart = new AdditionalInfoFieldContent(string.Empty,
                    (string)TranslationKeys.GetTranslation(TranslationKeys.IngredientsTypePrefix, additive.Type.ToString())
                    + " (" + TextFormater.FormatWeight(additive.Amount.Value, true) + ")");
                // The translated consistency is appended as a second bracketed part, after the
                // weight.
                infoPart.Value += $" ({TranslationKeys.GetTranslation(TranslationKeys.IngredientsConsistencyPrefix, additive.Consistency.ToString())})";

                orderInfo.Add(infoPart);
            }
        }

        if (_decorations != null && _decorations.Count > 0)
        {
            key = (string)TranslationKeys.GetTranslation(TranslationKeys.IngredientsUseTypePrefix, "Decorating") + ":";
            string decorationsValue = string.Empty;


            orderInfo.Add(new AdditionalInfoFieldContent(key, decorationsValue, valueColor: null, backgroundColor: null));

            foreach (FinalProductDecoration decoration in _decorations)
            {
                AdditionalInfoFieldContent infoPart = new AdditionalInfoFieldContent(string.Empty,
                    $"{decoration.ItemData.GetItemName()} ({decoration.Amount})");
                orderInfo.Add(infoPart);
            }
        }

        key = TranslationKeys.IngredientsQuality;
        string qualityValue = (string)TranslationKeys.GetTranslation(TranslationKeys.IngredientsQualityPrefix, _quality.ToString());

        AdditionalInfoFieldContent qualityInfo = new AdditionalInfoFieldContent(key, qualityValue, valueColor: null, backgroundColor: null);
        orderInfo.Add(qualityInfo);

        key = TranslationKeys.IngredientsTotalWeight;
        // The total is the root ingredient's amount, read after the update in SetWeights.
        string totalWeightValue = TextFormater.FormatWeight(_orderParameters.Amount.Value, true);

        AdditionalInfoFieldContent totalWeightInfo = new AdditionalInfoFieldContent(key, totalWeightValue, valueColor: null, backgroundColor: null);
        orderInfo.Add(totalWeightInfo);

        key = TranslationKeys.IngredientsQuantity;
        string quantityValue = _quantity.ToString();

        // Quantity and time rows get the warning colour as background rather than as text colour.
        AdditionalInfoFieldContent quantityInfo = new AdditionalInfoFieldContent(key, quantityValue, backgroundColor: _visualsManager.GetColor(ColorType.Warning));
        orderInfo.Add(quantityInfo);

        if (_orderOnTime)
        {
            // The mm format shows only the span's minutes component, so 300 seconds displays as
            // 05:00.
            TimeSpan timeSpan = TimeSpan.FromSeconds(_orderTime);
            key = TranslationKeys.Time;
            string timeValue = timeSpan.ToString(@"mm\:ss");

            AdditionalInfoFieldContent timeInfo = new AdditionalInfoFieldContent(key, timeValue, backgroundColor: _visualsManager.GetColor(ColorType.Warning));
            orderInfo.Add(timeInfo);
        }

        // Without full, the rows stop here and the orders manager is not asked for rewards.
        if (!full)
        {
            return orderInfo;
        }

        key = TranslationKeys.CompleteOrder;
        // The reputation and funds values come from the orders manager, which receives this order;
        // the rows are added as complete, funds, fail, then reject.
        string completeOrderValue = $"{TranslationKeys.Reputation} {_ordersManager.GetReputationForCompletedOrder(this)}";

        AdditionalInfoFieldContent completeOrderInfo = new AdditionalInfoFieldContent(key, completeOrderValue, valueColor: _visualsManager.GetColor(ColorType.Success));

        string failOrderKey = TranslationKeys.FailedOrder;
        string failOrderValue = $"{TranslationKeys.Reputation} {_ordersManager.GetReputationForFailedOrder(this)}";

        AdditionalInfoFieldContent failOrderInfo = new AdditionalInfoFieldContent(failOrderKey, failOrderValue, valueColor: _visualsManager.GetColor(ColorType.Error));

        string fundsKey = string.Empty;
        string fundsValue = $"{TranslationKeys.Funds} {_ordersManager.GetFundsForCompletedOrder(this)}";

        AdditionalInfoFieldContent fundsInfo = new AdditionalInfoFieldContent(fundsKey, fundsValue);

        orderInfo.Add(completeOrderInfo);
        orderInfo.Add(fundsInfo);
        orderInfo.Add(failOrderInfo);

        string rejectOrderKey = TranslationKeys.RejectOrder;
        string rejectOrderValue = $"{TranslationKeys.Reputation} {_ordersManager.GetReputationForRejectedOrder(this)}";

        AdditionalInfoFieldContent rejectOrderInfo = new AdditionalInfoFieldContent(rejectOrderKey, rejectOrderValue, valueColor: _visualsManager.GetColor(ColorType.Error));

        orderInfo.Add(rejectOrderInfo);
        return orderInfo;
    }

    #region Weighted Random 

    /// <summary>
    /// Used to draw a single type from a list of weighted types.
    /// </summary>
    public T DrawWeightedType<T>(List<WeightedType<T>> weightedTypes) where T : Enum
    {
        // Roulette draw: picks the first entry whose running weight sum reaches a random value.
        // With shuffled weights A=2 and B=3 and a draw of 3.5, A's sum of 2 is passed and B's sum
        // of 5 wins.
        _logger?.Log(ObbeRelLogger.LogType.Info, "Order", this, $"Drawing weighted type for order...");

        // When no entry is reached, the default value of T is returned.
        WeightedType<T> chosenType = new WeightedType<T>(default);
        float total = weightedTypes.Sum(weightedType => weightedType.Weight);
        // The lower bound is 1 when the enum's first name is "None", otherwise 0; the upper bound
        // is the total weight.
        float randomValue = UnityEngine.Random.Range((Enum.GetNames(typeof(T))[0] == "None" ? 1 : 0), total);
        float accumulatedWeight = 0f;

        // Shuffled first, so entries with the same weights do not always win in list order.
        Utilities.Shuffle(weightedTypes);

        foreach (WeightedType<T> weightedType in weightedTypes)
        {
            accumulatedWeight += weightedType.Weight;
            if (randomValue > accumulatedWeight)
            {
                continue;
            }

            chosenType = weightedType;
            break;
        }

        _logger?.Log(ObbeRelLogger.LogType.Info, "Order", this, $"Weighted type for order has been drawn and its: {chosenType.Type} with weight: {chosenType.Weight}.");
        return chosenType.Type;
    }

    /// <summary>
    /// Used to draw multiple types from a list of weighted types.
    /// </summary>
    private List<T> DrawWeightedTypes<T>(List<WeightedType<T>> weightedTypes, int randomAmount) where T : Enum
    {
        _logger?.Log(ObbeRelLogger.LogType.Info, "Order", this, $"Drawing weighted types (multiple) for order... Amount: {randomAmount}");

        List<T> drawnTypes = new List<T>();
        // Clamped to the number of distinct types with a positive weight so the loop cannot need
        // more distinct types than exist; for example, 4 requested from 2 preferences gives at most 2.
        int distinctCount = weightedTypes.Where(weightedType => weightedType.Weight > 0).Select(weightedType => weightedType.Type).Distinct().Count();
        randomAmount = distinctCount < randomAmount ? distinctCount : randomAmount;

        // A duplicate draw steps i back and draws again, while a None draw uses up a slot. For 3
        // requested with draws A, A, B, None the result is [A, B].
        for (int i = 0; i < randomAmount; i++)
        {
            T drawnType = DrawWeightedType(weightedTypes);
            if (drawnTypes.Contains(drawnType))
            {
                i--;
                continue;
            }

            if (Enum.GetName(typeof(T), drawnType) == "None")
            {
                continue;
            }

            drawnTypes.Add(drawnType);
        }

        _logger?.Log(ObbeRelLogger.LogType.Info, "Order", this, $"Weighted types for order have been drawn.");
        return drawnTypes;
    }

    #endregion
    #region Decorations

    /// <summary>
    /// Draws the decorations, then gives each one an amount from 1 up to the Amount of its
    /// preference entry, both ends included. It stops without changing _decorations when the
    /// preferences are empty or the drawn count is 0.
    /// </summary>
    private void GenerateDecorations(NPCInfo npcInfo)
    {
        _logger?.Log(ObbeRelLogger.LogType.Info, "Order", this, "Generating decorations for order...");

        if (npcInfo == null)
        {
            _logger?.Log(ObbeRelLogger.LogType.Error, "Order", this, $"NPC Info is null while generating decorations for order");
            return;
        }

        if (npcInfo.OrderPreferences.Decorations == null || npcInfo.OrderPreferences.Decorations.Count <= 0)
        {
            _logger?.Log(ObbeRelLogger.LogType.Error, "Order", this, $"Decorations list is empty while generating decorations for order");
            return;
        }

        int decorationsAmount = UnityEngine.Random.Range(Difficulty.Decorations.Min, Difficulty.Decorations.Max + 1);

        if (decorationsAmount <= 0)
        {
            _logger?.Log(ObbeRelLogger.LogType.Error, "Order", this, $"Decorations amount is lower or equal to 0 while generating decorations for order");
            return;
        }

        _decorations = DrawDecorations(npcInfo.OrderPreferences.Decorations, decorationsAmount);

        if (_decorations == null || _decorations.Count <= 0)
        {
            _logger?.Log(ObbeRelLogger.LogType.Error, "Order", this, $"Decorations list is empty after drawing decorations for order");
            return;
        }

        foreach (FinalProductDecoration decoration in _decorations)
        {
            if (decoration.ItemData == null)
            {
                continue;
            }

            // Takes the first preference entry whose item matches, so with several entries for one
            // item the first entry's Amount sets the limit.
            int decorationAmount = npcInfo.OrderPreferences.Decorations.Find(weightedType => weightedType.Type.ItemData == decoration.ItemData).Type.Amount;
            decoration.Amount = UnityEngine.Random.Range(1, decorationAmount + 1);
        }

        _logger?.Log(ObbeRelLogger.LogType.Info, "Order", this, $"Decorations for order have been generated");
    }

    /// <summary>
    /// Works on a copy so the removals made while drawing leave the NPC's preference list
    /// untouched; the count is capped at the number of entries.
    /// </summary>
    private List<FinalProductDecoration> DrawDecorations(List<WeightedType<FinalProductDecoration>> weightedDecorations, int randomAmount)
    {
        _logger?.Log(ObbeRelLogger.LogType.Info, "Order", this, $"Drawing decorations for order... Amount: {randomAmount}");

        if (weightedDecorations == null || weightedDecorations.Count <= 0)
        {
            _logger?.Log(ObbeRelLogger.LogType.Error, "Order", this, $"Weighted decorations list is empty while drawing decorations for order");
            return new List<FinalProductDecoration>();
        }

        List<WeightedType<FinalProductDecoration>> weightedDecorationsCopy = new List<WeightedType<FinalProductDecoration>>(weightedDecorations);
        List<FinalProductDecoration> drawnDecorations = new List<FinalProductDecoration>();
        randomAmount = weightedDecorationsCopy.Count < randomAmount ? weightedDecorationsCopy.Count : randomAmount;

        for (int i = 0; i < randomAmount; i++)
        {
            FinalProductDecoration decoration = new FinalProductDecoration(DrawDecoration(ref weightedDecorationsCopy));

            // When the item was already drawn, one more entry with that item is taken out of the
            // copy; the decoration is still added to the result.
            if (drawnDecorations.Any((drawnDecoration) => drawnDecoration.ItemData == decoration.ItemData))
            {
                weightedDecorationsCopy.Remove(weightedDecorationsCopy.Find((item) => item.Type.ItemData == decoration.ItemData));
            }

            drawnDecorations.Add(decoration);
        }

        _logger?.Log(ObbeRelLogger.LogType.Info, "Order", this, $"Decorations for order have been drawn.");
        return drawnDecorations;
    }

    /// <summary>
    /// Draws one decoration by running weight, like DrawWeightedType but starting at 0, and removes
    /// the chosen entry from the list passed by ref. It returns an empty decoration when the list
    /// is empty or no entry is reached.
    /// </summary>
    private FinalProductDecoration DrawDecoration(ref List<WeightedType<FinalProductDecoration>> weightedDecorations)
    {
        _logger?.Log(ObbeRelLogger.LogType.Info, "Order", this, $"Drawing decoration for order...");

        if (weightedDecorations == null || weightedDecorations.Count <= 0)
        {
            _logger?.Log(ObbeRelLogger.LogType.Error, "Order", this, $"Weighted decorations list is empty while drawing decoration for order");
            return new FinalProductDecoration();
        }

        FinalProductDecoration chosenDecoration = new FinalProductDecoration();
        float total = weightedDecorations.Sum(weightedType => weightedType.Weight);
        float randomValue = UnityEngine.Random.Range(0f, total);
        float accumulatedWeight = 0f;

        // Shuffled before the walk, so equal weights do not always favour earlier entries.
        Utilities.Shuffle(weightedDecorations);

        foreach (WeightedType<FinalProductDecoration> weightedType in weightedDecorations)
        {
            accumulatedWeight += weightedType.Weight;

            if (randomValue > accumulatedWeight)
            {
                continue;
            }

            chosenDecoration = new FinalProductDecoration(weightedType.Type.ItemData);
            // Removal during the foreach is followed at once by break, so the loop never continues
            // over the changed list.
            weightedDecorations.Remove(weightedType);
            break;
        }

        _logger?.Log(ObbeRelLogger.LogType.Info, "Order", this, $"Decoration for order has been drawn and its: {chosenDecoration.ItemData.GetItemName()}.");
        return chosenDecoration;
    }

    #endregion

    private bool TryGetIngredientInfo(IngredientType ingredientType, string title, out string info)
    {
        info = string.Empty;

        if (ingredientType == IngredientType.None)
        {
            return false;
        }

        info += $"{title}: \n";
        if (IngredientUtilities.TryGetIngredientParameterForType(_orderParameters, ingredientType, out IngredientParameters ingredientParameters))
        {
            info += $"- {ingredientParameters.Type} ({TextFormater.FormatWeight(ingredientParameters.Amount.Value, true)})\n";
        }

        return true;
    }

    private bool TryGetIngredientsInfo(List<IngredientType> ingredientTypes, string title, out string info)
    {
        info = string.Empty;

        if (ingredientTypes == null || ingredientTypes.Count <= 0)
        {
            return false;
        }

        info += $"{title}: \n";

        foreach (IngredientType ingredient in ingredientTypes)
        {
            if (IngredientUtilities.TryGetIngredientParameterForType(_orderParameters, ingredient, out IngredientParameters ingredientParameters))
            {
                info += $"- {ingredientParameters.Type} ({TextFormater.FormatWeight(ingredientParameters.Amount.Value, true)}) \n";
            }
        }

        return true;
    }

    private void ConvertEventTime()
    {
        _eventTimeSpan = TimeSpan.FromSeconds(OrderTime);
        _eventTimeConverted = $"{(int)_eventTimeSpan.TotalMinutes} minutes " + $"{_eventTimeSpan.Seconds} seconds";
    }

    /// <summary>
    /// Copies the order through its save form, then rebuilds it with this order's managers and
    /// logger, so the copy gets its own ingredient tree and its own decoration objects.
    /// </summary>
    public Order Clone()
    {
        Order restored = new Order(new OrderSaveInfo(this));
        // The save constructor leaves the NPC unset, and the rebuilding constructor returns early
        // without it.
        restored._npcInfo = _npcInfo;
        // Rebuilding calls SetNPCInfo again, so the clone may get a different OrderDialogueID from
        // the original.
        return new Order(restored, _ordersManager, _recipeManager, _logger, _reputationManager);
    }
}
