/*
 * A Unity component that keeps a list of ingredient parameters together with an Amount, and keeps
 * visuals, temperature regulation, stats and AI registration in step with them. Initialize fills
 * the list, either from ingredient components and a serialized start list on a fresh item or from
 * save data. Start then subscribes to the events on Amount and on the list. Amount changes restart
 * a content animation coroutine and record the empty stat at the minimum. List changes recompute
 * the average temperature, and OnEnable, OnDisable and OnDestroy start or stop regulation and AI
 * registration. Interaction checks, info rows and save collection read the same list and Amount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Manufacture;

public class IngredientContainer : MonoBehaviour, IFillable, IPourable, IHasInfo, IAmount, ILogger, IServiceLocatorComponent, IIngredients, ITemperatureRegulator, IDroppableOnTarget, IRigidbody, IContainerContent, IAIUsable, IInteractable
{
    #region Fields

    /// <summary>
    /// These service references are not assigned in this class; they come from the
    /// ServiceLocatorComponent attribute.
    /// </summary>
    [ServiceLocatorComponent]
    protected VisualsManager _visualsManager;

    [ServiceLocatorComponent]
    protected RecipeManager _recipeManager;

    [ServiceLocatorComponent]
    protected PopUpManager _popUpManager;

    [ServiceLocatorComponent]
    protected StatsManager _statsManager;

    [ServiceLocatorComponent]
    protected PlayerManager _playerManager;

    [ServiceLocatorComponent]
    protected AIUsableItemsManager _aiUsableItemsManager;

    /// <summary>
    /// When true, starting and stopping a fill leaves the rigidbody's kinematic state untouched.
    /// </summary>
    [SerializeField]
    private bool _shouldStayKinematic;

    #region Particles

    /// <summary>
    /// Disabled in Start, enabled while the container is being filled and disabled again when
    /// filling stops.
    /// </summary>
    [SerializeField]
    private GameObject _particleBlockerObject;

    #endregion Particles

    /// <summary>
    /// Recorded by ApplyEmptyStat each time Amount reaches its minimum and again on destroy;
    /// leaving it null turns the stat off.
    /// </summary>
    [SerializeField]
    private ActionStat _emptyStat;

    /// <summary>
    /// Looked up on the same GameObject in Start; when absent, filling and pouring skip opening and
    /// closing.
    /// </summary>
    private IOpenable _openable;

    #endregion Fields

    #region Properties

    private ShowObjectInfo _showObjectInfo;
    /// <summary>
    /// Fallback colors, replaced by InitializeColors when a VisualsManager is present.
    /// </summary>
    protected Color _warningColor = Color.yellow;
    protected Color _errorColor = Color.red;
    protected Color _defaultColor = Color.white;
    protected Color _successColor = Color.green;
    protected Color _parameterColor = Color.magenta;

    #region Containers

    #region Amount

    /// <summary>
    /// Container total; IsFull, IsEmpty, FillPercentage, GetInfo and the Start subscriptions all
    /// read this value.
    /// </summary>
    [field: SerializeField]
    public ReferenceValue<int> Amount { get; set; }

    #endregion Amount

    #region Ingredients

    [field: SerializeField]
    public ObservableList<IngredientParameters> IngredientsParameters { get; set; }

    /// <summary>
    /// Used only on a fresh Initialize. A copy is consumed, so this serialized list itself is not
    /// cleared; while it has entries, Ingredient components on this GameObject are ignored.
    /// </summary>
    [field: SerializeField]
    private List<Ingredient> IngredientsToAddOnStart { get; set; }

    [field: SerializeField]
    public bool IsOneTimeUse { get; set; }

    [field: SerializeField]
    public bool CanStoreMultipleIngredients { get; set; }

    [field: SerializeField]
    public bool CanBeFilledByOtherContainer { get; set; }

    [field: SerializeField]
    public bool CanPourIntoAnotherContainer { get; set; }

    [field: SerializeField]
    public List<FailureReason> IgnoreReasons { get; set; }

    #endregion Ingredients

    #region Pouring

    [field: SerializeField]
    public PouringController PouringController { get; set; }

    [field: SerializeField]
    public ShowPouringInfo ShowPouringInfo { get; set; }

    [field: SerializeField]
    public bool IsPourableBySyringe { get; set; }

    #endregion Pouring

    #endregion Containers

    #region Temperature

    [field: SerializeField]
    public Rigidbody Rigidbody { get; set; }

    [field: SerializeField]
    public float NormalizingInterval { get; set; }

    [field: SerializeField]
    public float DefaultTemperature { get; set; }

    [field: SerializeField]
    public float ChangeAmount { get; set; }

    #endregion Temperature

    #region Content

    [field: SerializeField, Range(0.01f, 10f)]
    public float ContentUpdateIntervalModifier { get; set; } = 1f;

    #region Animations

    [field: SerializeField]
    public AnimationsContainer AnimationsContainer { get; set; }

    [field: SerializeField]
    public ContentVisualizer ContentVisualizer { get; set; }

    #endregion Animations

    [field: SerializeField, Range(0.01f, 1f)]
    public float MinContentScale { get; set; } = 0.05f;

    [field: SerializeField, Range(0.01f, 1f)]
    public float MaxContentScale { get; set; } = 1f;

    [field: SerializeField, Range(0.01f, 1f)]
    public float MinSizeDifference { get; set; } = 0.04f;

    /// <summary>
    /// By default this maps 0 to 1 and 200 to 0.01.
    /// </summary>
    [field: SerializeField]
    public AnimationCurve NormalizingIntervalCurve { get; set; } = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(200f, 0.01f));

    /// <summary>
    /// By default this maps 0 to 0 and 1 to 1.
    /// </summary>
    [field: SerializeField]
    public AnimationCurve ContentScaleCurve { get; set; } = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));

    #endregion Content

    #region AI

    [field: SerializeField]
    public bool IsControllableByAI { get; set; }

    [field: SerializeField]
    public bool IsUsableByAI { get; set; }

    [field: SerializeField]
    public bool IsInteractableByAI { get; set; }

    [field: SerializeField]
    public bool HasAdditionalOperations { get; set; }

    [field: SerializeField]
    public bool ClampRangeToCurrentValue { get; set; }

    [field: SerializeField]
    public List<AdditionalOperation> AdditionalOperations { get; set; }

    public ReferenceValue ValueForAI { get; set; }

    public Action OnDisconnectValue { get; set; }

    #endregion AI

    #endregion Properties

    /// <summary>
    /// Wiring order matters: events are subscribed before the first manual visual and temperature
    /// updates, so those updates see the current Amount and list.
    /// </summary>
    protected virtual void Start()
    {
        // ShowObjectInfo is optional; the result is discarded, so a missing one leaves the field
        // null.
        _ = MyServiceLocator.TryGetServiceLocatorComponent(out _showObjectInfo);

        NewIngredientAdded += OnNewIngredientAdded;

        // Animated content is wired only when a skinned mesh is present; without one, Amount
        // changes never start UpdateContentValue.
        if (ContentVisualizer != null && ContentVisualizer.SkinnedMeshRenderer != null)
        {
            Amount.OnValueChanged += UpdateContentValue;
            IContainerContent containerContent = this;
            // Brings the content shape to the starting Amount once, because OnValueChanged fires
            // only on later changes.
            containerContent.UpdateContentValue();

            // These handlers are anonymous lambdas, so no code can unsubscribe them later.
            Amount.OnValueChanged += _ => containerContent.UpdateContentVisuals();
            NewIngredientAdded += _ => containerContent.UpdateContentVisuals();
        }

        ITemperatureRegulator temperatureRegulator = this;
        temperatureRegulator.RegisterTemperatureObserver();

        // Reaching the minimum records the empty stat through ApplyEmptyStat.
        Amount.OnMinValueReached += ApplyEmptyStat;
        // Any add or remove in the list recomputes the average temperature.
        IngredientsParameters.OnListChanged += temperatureRegulator.UpdateAverageTemperature;

        IContainerContent iContainerContent = this;
        iContainerContent.UpdateContentVisuals();
        temperatureRegulator.UpdateAverageTemperature();

        InitializeColors();

        _ = TryGetComponent(out _openable);

        IAIUsable IAIUsable = this;
        // Connects the AI value to Amount after Amount's own subscriptions are in place.
        IAIUsable.ConnectValue(Amount);

        ((ILogger)this).TryRegisterLogger();

        // Starts with the blocker hidden, whatever state the scene saved.
        if (_particleBlockerObject != null && _particleBlockerObject.activeSelf)
            _particleBlockerObject.SetActive(false);
    }

    /// <summary>
    /// Runs on every enable, and on first activation this is before Start. Regulation resumes only
    /// if some ingredient is hotter than DefaultTemperature.
    /// </summary>
    protected virtual void OnEnable()
    {
        RegisterUsableItem();
        CheckIfShouldRegulateTemperature();
    }

    /// <summary>
    /// Tags the stat with the item's Guid; without an ItemDataContainer it logs and records
    /// nothing. OnDestroy also calls this, whatever the amount.
    /// </summary>
    private void ApplyEmptyStat()
    {
        if (_emptyStat == null) return;

        if (!MyServiceLocator.TryGetServiceLocatorComponent(out ItemDataContainer itemDataContainer, false))
        {
            Debug.Log($"{itemDataContainer} is null");
            return;
        }

        ItemDataActionStatData data = new ItemDataActionStatData(itemDataContainer.ItemData.Guid);
        _ = _statsManager.AddStat(_emptyStat, data);
    }

    /// <summary>
    /// Stops both coroutine handles so that no regulation runs while the object is disabled.
    /// </summary>
    protected virtual void OnDisable()
    {
        StopRegulatingTemperature();
        UnregisterUsableItem();
    }

    public virtual void OnDestroy()
    {
        ApplyEmptyStat();
        UnregisterUsableItem();
    }

    #region IServiceLocatorComponent

    public ServiceLocator MyServiceLocator { get; set; }

    #endregion IServiceLocatorComponent

    #region ILogger

    [field: ServiceLocatorComponent]
    public ObbeRelLogger.Logger Logger { get; set; }

    #endregion ILogger

    #region IFillable

    /// <summary>
    /// An unclamped Amount always counts as full. When clamped, the container is full once Value
    /// reaches Max, for example 500 of 500.
    /// </summary>
    public bool IsFull => !Amount.IsClamped || Amount.Value >= Amount.Max;

    /// <summary>
    /// Value equal to Min, or below it, counts as empty.
    /// </summary>
    public virtual bool IsEmpty => Amount.Value <= Amount.Min;

    public Action<IngredientParameters> NewIngredientAdded { get; set; }

    public bool IsBeingFilled { get; set; }
    public bool CanBeUsedWhileBeingFilled { get; set; }

    #endregion IFillable

    #region ITemperatureRegulator

    /// <summary>
    /// StartRegulatingTemperature stores the same coroutine here and in TemperatureCoroutine;
    /// StopRegulatingTemperature clears both.
    /// </summary>
    public Coroutine RegulatingCoroutine { get; set; }

    public Action OnRegulatingTemperatureStarted { get; set; }

    public Action OnRegulatingTemperatureEnded { get; set; }

    public Coroutine TemperatureCoroutine { get; set; }

    public ReferenceValue<float> AverageTemperature { get; set; }

    #endregion ITemperatureRegulator

    #region IConetntVisualization

    public Action OnStartUpdatingContentVisualization { get; set; }

    public Action OnStopUpdatingContentVisualization { get; set; }

    #endregion IConetntVisualization

    #region IContainerContent

    public Coroutine ContentValueCoroutine { get; set; }

    public bool IsUpdating { get; set; }
    public bool UpdateContentShape { get; set; }

    #endregion IContainerContent

    #region IPourable

    public IPourable Pourable { get; set; }

    /// <summary>
    /// Derived from Amount.Value relative to Amount.Max through two Utilities helpers, with 0 and 1
    /// passed as the bounds.
    /// </summary>
    public float FillPercentage
    {
        get
        {
            return Utilities.GetValueFromPercentageClamped(1, Utilities.GetPercentageOf(Amount.Value, Amount.Max), 0, 1);
        }
    }

    #endregion IPourable

    #region IHasInfo

    public ShowObjectInfo ShowObjectInfo
    {
        get
        {
            return _showObjectInfo;
        }
        set
        {
            _showObjectInfo = value;
        }
    }

    #endregion IHasInfo

    #region IRigidbody

    [field: SerializeField]
    public float MaxAngleDeviationFromUp { get; set; } = 15;

    public bool KinematicLocked { get; set; }
    public VisualsManager VisualsManager { get => _visualsManager; set => _visualsManager = value; }

    /// <summary>
    /// Compares world up with the object's up; with the default of 15, a container tilted 20
    /// degrees is not upright, and CanBeInteractedWith adds IncorrectRotation.
    /// </summary>
    public bool IsUpright => Vector3.Angle(Vector3.up, transform.up) <= MaxAngleDeviationFromUp;

    /// <summary>
    /// Both thresholds must be exceeded. A container sliding at speed 2 with no spin reports false.
    /// </summary>
    public bool IsMoving
    {
        get
        {
            if (Rigidbody != null &&
                Rigidbody.velocity.magnitude > 0.1f &&
                Rigidbody.angularVelocity.magnitude > 0.25f)
            {
                return true;
            }

            return false;
        }
    }

    #endregion IRigidbody

    /// <summary>
    /// A null argument is ignored. Chocolate logs its type and tempered flag; then the average
    /// temperature is recomputed for every non-null ingredient.
    /// </summary>
    public void OnNewIngredientAdded(IngredientParameters ingredientParameters)
    {
        if (ingredientParameters == null) return;

        if (_recipeManager == null)
            Debug.LogError("RecipeManager is null in " + gameObject.name);

        if (ingredientParameters.Type == IngredientType.Chocolate)
        {
            // The success of both lookups is ignored, so a missing parameter is logged with its
            // default value.
            _ = ingredientParameters.TryGetParameterValue(ParameterType.ChocolateType, out ChocolateType chocolateType, false);
            _ = IngredientUtilities.TryGetParameterValue(ingredientParameters.IngredientsInside, ParameterType.IsTempered, out bool isTempered);
            Logger?.Log(LogType.Log, "Ingredient Container", this, $"Added {ingredientParameters.Type}" +
                $"({chocolateType}) (tempered: {isTempered}) to {transform.name}");
        }
        else
        {
            Logger?.Log(LogType.Log, "Ingredient Container", this, $"Added {ingredientParameters.Type} to {transform.name}");
        }

        ITemperatureRegulator temperatureRegulator = this;
        temperatureRegulator.UpdateAverageTemperature();
    }

    /// <summary>
    /// Guards run in order: inactive object, heatable opt-out, empty list, then any running
    /// regulation is stopped before a new one starts.
    /// </summary>
    public void StartRegulatingTemperature()
    {
        // Unity cannot start a coroutine on an inactive object, so this returns first.
        if (!isActiveAndEnabled) return;

        //Stop if it tries to regulate the temperature of an item
        //that shouldnt be regulated
        if (this is IHeatable heatableSelf && heatableSelf.CheckIfShouldStartHeatingUpAfterTransformation()) return;

        //Stop if if shouldnt be regulating the temperature
        if (IngredientsParameters == null || IngredientsParameters.Count <= 0)
        {
            // With no ingredients there is nothing to regulate, so any running coroutine is
            // stopped as well.
            StopRegulatingTemperature();
            return;
        }

        // If previous regulation is still running, stop it
        if (TemperatureCoroutine != null)
            StopRegulatingTemperature();

        // The coroutine uses NormalizingInterval as its interval.
        RegulatingCoroutine = StartCoroutine(((ITemperatureRegulator)this).RegulateTemperature(NormalizingInterval));
        TemperatureCoroutine = RegulatingCoroutine;
    }

    /// <summary>
    /// Also resets IsUpdating, so any content update flag is cleared together with the coroutines.
    /// </summary>
    public void StopRegulatingTemperature()
    {
        IsUpdating = false;

        if (TemperatureCoroutine != null)
        {
            StopCoroutine(TemperatureCoroutine);
            TemperatureCoroutine = null;
        }

        if (RegulatingCoroutine != null)
        {
            StopCoroutine(RegulatingCoroutine);
            RegulatingCoroutine = null;
        }
    }

    /// <summary>
    /// Both blocker methods do nothing when the object is missing or already in the target state.
    /// </summary>
    public void TurnOnParticleBlockers()
    {
        if (_particleBlockerObject != null && !_particleBlockerObject.activeSelf)
        {
            _particleBlockerObject.SetActive(true);
        }
    }

    public void TurnOffParticleBlockers()
    {
        if (_particleBlockerObject != null && _particleBlockerObject.activeSelf)
        {
            _particleBlockerObject.SetActive(false);
        }
    }

    #region IContentVisualization

    #region IContainerContent

    /// <summary>
    /// The new value argument is not read. Restarting the coroutine on each change means only the
    /// latest change animates, and there is never more than one content coroutine.
    /// </summary>
    private void UpdateContentValue(int newValue)
    {
        if (ContentVisualizer == null)
            return;

        if (ContentVisualizer.SkinnedMeshRenderer == null)
            return;

        if (ContentValueCoroutine != null)
        {
            StopCoroutine(ContentValueCoroutine);
            ContentValueCoroutine = null;
        }

        ContentValueCoroutine = StartCoroutine(((IContainerContent)this).UpdateContentValueCoroutine());
    }

    #endregion IContainerContent

    #endregion IConetntVisualization

    /// <summary>
    /// Initialize hooks this to each ingredient's minimum-reached event when no save exists; its
    /// body is empty.
    /// </summary>
    private void OnMinValueReached()
    {
    }

    #region IHasInfo

    /// <summary>
    /// An empty container yields one Empty row. Otherwise each ingredient adds its own rows, and a
    /// total-weight row is added only with two or more ingredients. The total is Amount.Value, not
    /// a sum of the rows. Capacity is added when Amount is clamped; for example, 200 g and 300 g in
    /// a clamped 1000 container gives ingredient rows, total 500 and capacity 1000.
    /// </summary>
    public virtual List<AdditionalInfoFieldContent> GetInfo()
    {
        List<AdditionalInfoFieldContent> infoFieldsContents = new List<AdditionalInfoFieldContent>();

        if (IngredientsParameters == null || IngredientsParameters.Count <= 0)
        {
            AdditionalInfoFieldContent infoFieldContent = new AdditionalInfoFieldContent(TranslationKeys.Empty, string.Empty);
            infoFieldsContents.Add(infoFieldContent);
        }
        else
        {
            foreach (var ingredient in IngredientsParameters)
            {
                infoFieldsContents.AddRange(ingredient.ToMoreContent());
            }

            if (IngredientsParameters.Count > 1)
            {
                AdditionalInfoFieldContent totalWeight = new AdditionalInfoFieldContent(TranslationKeys.IngredientsTotalWeight,
                    TextFormater.FormatWeight(Amount.Value), _parameterColor);
                infoFieldsContents.Add(totalWeight);
            }
        }

        if (Amount.IsClamped)
        {
            AdditionalInfoFieldContent containerCapacity = new AdditionalInfoFieldContent(TranslationKeys.Capacity,
                TextFormater.FormatWeight(Amount.Max), _parameterColor);
            infoFieldsContents.Add(containerCapacity);
        }

        return infoFieldsContents;
    }

    #endregion IHasInfo

    /// <summary>
    /// Without an ItemDataContainer this returns silently and no pop-up is queued.
    /// </summary>
    public void ShowMoreInfoPopUp()
    {
        if (!MyServiceLocator.TryGetServiceLocatorComponent(out ItemDataContainer itemDataContainer, false)) return;

        _popUpManager.AddPopUpToBlockingQueue(IngredientsParameters, itemDataContainer.ItemData);
    }

    /// <summary>
    /// The serialized start list has priority. Only when it is empty does the method fall back to
    /// Ingredient components on this GameObject.
    /// </summary>
    private bool TryAssignIngredients()
    {
        if (IngredientsParameters == null)
        {
            IngredientsParameters = new ObservableList<IngredientParameters>();
        }

        if (TryAssignIngredients(new List<Ingredient>(IngredientsToAddOnStart)))
            return true;

        List<Ingredient> insideIngredients = new List<Ingredient>(GetComponents<Ingredient>());
        return TryAssignIngredients(insideIngredients);
    }

    /// <summary>
    /// Returns true for any non-empty list, even if no single ingredient was assigned. Unity's
    /// Destroy removes each assigned component at the end of the frame.
    /// </summary>
    private bool TryAssignIngredients(List<Ingredient> ingredients)
    {
        if (ingredients == null || ingredients.Count <= 0)
            return false;

        if (IngredientsParameters == null)
        {
            IngredientsParameters = new ObservableList<IngredientParameters>();
        }

        foreach (var ingredient in ingredients)
        {
            if (TryAssignIngredient(ingredient))
            {
                Destroy(ingredient);
            }
        }

        ingredients.Clear();
        return true;
    }

    /// <summary>
    /// PortionSize starts as the ingredient's whole amount. If CanBeFilled refuses and reports 200
    /// in amountLeft, the portion shrinks to 200; a negative amountLeft rejects the ingredient. The
    /// result of TryFillBy is ignored, so any ingredient that gets this far counts as assigned and
    /// its component is destroyed.
    /// </summary>
    private bool TryAssignIngredient(Ingredient ingredient)
    {
        if (ingredient == null) return false;

        //Disallow to fill from "empty" ingredient.
        if (ingredient.IngredientParameters == null)
            return false;

        if (IngredientsParameters == null)
        {
            IngredientsParameters = new ObservableList<IngredientParameters>();
        }

        IngredientParameters newIngredient = ingredient.IngredientParameters;

        newIngredient.PortionSize = newIngredient.Amount.Value;
        //Fillable interface.
        if (!((IFillable)this).CanBeFilled(newIngredient, out int amountLeft, newIngredient.PortionSize))
        {
            if (amountLeft < 0) return false;

            newIngredient.PortionSize = amountLeft;
        }

        _ = ((IFillable)this).TryFillBy(ingredient.IngredientParameters);
        ((IFillable)this).RefreshAmount();
        return true;
    }

    #region IInteractable

    /// <summary>
    /// Every failing check adds its reason instead of returning early, so callers receive all
    /// reasons at once. The result is true only when the set is empty.
    /// </summary>
    public virtual bool CanBeInteractedWith(
        out HashSet<FailureReason> failureReasons,
        ServiceLocator caller = null,
        ServiceLocator itemInHand = null,
        ServiceLocator itemInInteraction = null)
    {
        failureReasons = new HashSet<FailureReason>();

        if (!IsUpright)
        {
            failureReasons.Add(FailureReason.IncorrectRotation);
        }

        if (IsMoving)
        {
            failureReasons.Add(FailureReason.IsMoving);
        }

        // This flags an AI caller whose hand holds a real item that is in the player's inventory.
        if (caller != null &&
            caller.TryGetServiceLocatorComponent(out IAI iAI) &&
            Utilities.IsItemInInventory(_playerManager, itemInHand) &&
            itemInHand != null &&
            itemInHand.TryGetServiceLocatorComponent(out ItemDataContainer itemData) &&
            itemData.ItemData != null && itemData.ItemData is not EmptyHand)
        {
            failureReasons.Add(FailureReason.InInventory);
        }

        // Being filled blocks interaction unless CanBeUsedWhileBeingFilled is set.
        if (IsBeingFilled)
        {
            if(!CanBeUsedWhileBeingFilled)
                failureReasons.Add(FailureReason.InUse);
        }

        // This reads the fill target passed as itemInInteraction, not this container. A
        // multi-ingredient pourable in hand fails against a target that stores only one
        // ingredient.
        if (itemInInteraction != null &&
            itemInInteraction.TryGetServiceLocatorComponent(out IFillable fillable) &&
            itemInHand != null &&
            itemInHand.TryGetServiceLocatorComponent(out IPourable pourable))
        {
            //cannot pour 2 different ingredient types into the same container
            if (pourable.IngredientsParameters != null && pourable.IngredientsParameters.Count > 1 && !fillable.CanStoreMultipleIngredients)
                failureReasons.Add(FailureReason.IncorrectAmount);
        }

        return failureReasons.Count == 0;
    }

    #endregion IInteractable

    #region ITemperatureRegulator

    /// <summary>
    /// Both hooks return true here; subclasses override them to opt out of either regulation
    /// target.
    /// </summary>
    public virtual bool ShouldRegulateToAverage()
    {
        return true;
    }

    public virtual bool ShouldRegulateToDefault()
    {
        return true;
    }

    #endregion ITemperatureRegulator

    #region ICollectorHandler

    /// <summary>
    /// Replaces any previous ingredient save list with one entry per ingredient, in list order.
    /// </summary>
    public virtual IngredientContainerSaveData CollectData(IngredientContainerSaveData data)
    {
        data.IngredientsSaveData = new List<IngredientSaveData>();
        foreach (var ingredientParameters in IngredientsParameters)
        {
            data.IngredientsSaveData.Add(ingredientParameters.ConvertToSaveData());
        }

        return data;
    }

    #endregion ICollectorHandler

    /// <summary>
    /// Only an ingredient strictly hotter than DefaultTemperature starts regulation. With a default
    /// of 20, an ingredient at 25 starts it and one at 20 does not.
    /// </summary>
    private void CheckIfShouldRegulateTemperature()
    {
        if (!isActiveAndEnabled) return;

        if (IngredientsParameters == null || IngredientsParameters.Count <= 0) return;

        if (IngredientsParameters.Any(ingredient => ingredient.Temperature.Value > DefaultTemperature))
        {
            StartRegulatingTemperature();
        }
    }

    #region ISaveLoadHandler

    /// <summary>
    /// A null save builds the list from serialized or attached ingredients. A save rebuilds the
    /// list and then repeats the wiring it needs.
    /// </summary>
    public virtual void Initialize(IngredientContainerSaveData save)
    {
        if (save == null)
        {
            if (TryAssignIngredients())
            {
                foreach (var ingredient in IngredientsParameters)
                {
                    ingredient.Amount.OnMinValueReached += OnMinValueReached;
                }
            }
        }
        else
        {
            // Replacing the list leaves Start's list subscription on the old instance, which is
            // why the temperature handler is subscribed again below.
            IngredientsParameters = new ObservableList<IngredientParameters>();

            foreach (var ingredientSave in save.IngredientsSaveData)
            {
                // Quality is not recalculated, so the saved ingredient values are kept as loaded.
                IngredientParameters ingredient = new IngredientParameters(ingredientSave.ConvertToIngredientParameters(), false, calculateQuality: false);
                IngredientsParameters.Add(ingredient);
            }

            ITemperatureRegulator temperatureRegulator = this;
            temperatureRegulator.RegisterTemperatureObserver();
            IngredientsParameters.OnListChanged += temperatureRegulator.UpdateAverageTemperature;

            ((IFillable)this).RefreshAmount();
            IAIUsable iAIUsable = this;
            iAIUsable.ConnectValue(Amount);

            RegisterUsableItem();

            IContainerContent containerContent = this;
            containerContent.UpdateContentVisuals();

            CheckIfShouldRegulateTemperature();
        }

        // Subclass hook, called for a fresh item and after loading from a save.
        AdditionalOperationsOnInitialization();
    }

    #endregion ISaveLoadHandler

    /// <summary>
    /// Without a VisualsManager the fallback colors set in the field initializers stay.
    /// </summary>
    private void InitializeColors()
    {
        if (_visualsManager == null) return;

        _warningColor = _visualsManager.GetColor(ColorType.Warning);
        _errorColor = _visualsManager.GetColor(ColorType.Error);
        _defaultColor = _visualsManager.GetColor(ColorType.Info);
        _successColor = _visualsManager.GetColor(ColorType.Success);
        _parameterColor = _visualsManager.GetColor(ColorType.Parameter);
    }

    /// <summary>
    /// Opens the container, makes the rigidbody kinematic unless it should stay kinematic, and
    /// shows the blocker. AdditionalOperationsOnStopFilling undoes the same three steps.
    /// </summary>
    public virtual void AdditionalOperationsOnStartFilling()
    {
        _openable?.OpenContainer();

        if (!_shouldStayKinematic)
            ((IRigidbody)this).SetKinematicActive();

        TurnOnParticleBlockers();
    }

    public virtual void AdditionalOperationsOnStopFilling()
    {
        _openable?.CloseContainer();

        if (!_shouldStayKinematic)
            ((IRigidbody)this).SetKinematicInactive();

        TurnOffParticleBlockers();
    }

    /// <summary>
    /// Pouring only opens and closes the container; the rigidbody and blockers are left as they
    /// are.
    /// </summary>
    public virtual void AdditionalOperationsOnStartPouring()
    {
        _openable?.OpenContainer();
    }

    public virtual void AdditionalOperationsOnStopPouring()
    {
        _openable?.CloseContainer();
    }

    #region IAIUsable

    /// <summary>
    /// Registration happens only for items the AI can use or control. Unregistering has no such
    /// check.
    /// </summary>
    public virtual void RegisterUsableItem()
    {
        if (_aiUsableItemsManager == null) return;

        if (!IsUsableByAI && !IsControllableByAI) return;

        _aiUsableItemsManager.RegisterItem(this);
    }

    public virtual void UnregisterUsableItem()
    {
        if (_aiUsableItemsManager == null) return;

        _aiUsableItemsManager.UnregisterItem(this);
    }

    #endregion IAIUsable

    /// <summary>
    /// Empty base hook; Initialize calls it last on both the fresh and the loaded path.
    /// </summary>
    protected virtual void AdditionalOperationsOnInitialization()
    {
    }
}
