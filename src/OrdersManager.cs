/*
 * Runs the customer-order loop: a coroutine periodically creates pending orders from configured
 * customers, the player accepts one at a time as CurrentOrder, and selling products scores them
 * against that order to add or remove reputation and funds and record stats. An order moves from
 * GeneratedOrders into CurrentOrder through ApplyOrder and leaves it through SellProducts, which
 * CustomUpdate also calls with an empty list when a timed order's counter runs out. Customers are
 * marked busy while one of their orders is pending, and critic orders come from a separate table
 * unlocked by reputation level-ups. Timed orders drive an on-screen counter with looping audio,
 * and all order, customer and critic state is written to and restored from SaveData. CustomStart
 * must have run before any order is scored, because the summary coroutine reads player components
 * resolved there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UIElements;
using Manufacture;

/// <summary>
/// Nothing in this class assigns the fields marked [ServiceLocatorComponent], so they must be
/// filled in before CustomStart and the scoring paths use them.
/// </summary>
public class OrdersManager : MonoBehaviour, IManager, IServiceLocatorComponent, IStartable, ISaveable<SaveData>, IUpdateable, ILogger, IPlayAudio
{
    private const string LoggerCategory = "Orders Manager";

    /// <summary>
    /// Raised after the generate methods add an order and after ApplyOrder removes one; RejectOrder
    /// and ClearGeneratedOrders change the list without raising it.
    /// </summary>
    public Action OnOrdersUpdate;
    
    /// <summary>
    /// Pending orders not yet accepted. Only the GenerateOrder overloads check _maxOrdersCount;
    /// GenerateNewOrder(Order) and GenerateNewCriticOrder add without checking the cap.
    /// </summary>
    public List<Order> GeneratedOrders { get; private set; } = new List<Order>();
    public ServiceLocator MyServiceLocator { get; set; }
    
    [ServiceLocatorComponent] 
    private NotificationsSystem _notificationsSystem;
    
    [ServiceLocatorComponent] 
    private RecipeManager _recipeManager;

    [ServiceLocatorComponent]
    private StatsManager _statsManager;

    [ServiceLocatorComponent]
    private ReputationManager _reputationManager;

    [ServiceLocatorComponent]
    private TutorialManager _tutorialManager;

    [ServiceLocatorComponent]
    private FundsManager _fundsManager;
    
    [ServiceLocatorComponent]
    private PlayerManager _playerManager;

    [ServiceLocatorComponent]
    private WindowManager _windowManager;

    [ServiceLocatorComponent]
    private PopUpManager _popupManager;

    [SerializeField]
    private ActionStat _appliedStat;
    [SerializeField]
    private ActionStat _shippingStat;
    [SerializeField]
    private ActionStat _maxQuantityOrder;
    [SerializeField]
    private ActionStat _allCustomersAchievement;
    [SerializeField]
    private ActionStat _luxuryOrder;
    [SerializeField]
    private ActionStat _ordersCount;
    [SerializeField]
    private ActionStat _ordersOnTimeCount;

    [SerializeField] 
    private NPCInfo _criticNPCInfo;
    /// <summary>
    /// In the code below this scales only the bonus points added to a perfect order that already
    /// reaches the maximum, e.g. 3 bonus points at 0.8 add RoundToInt(2.4) = 2.
    /// </summary>
    [SerializeField]
    [Tooltip("Used to calculate max available points for quality of order when evaluating final products. Multiplies the value of the enum IngredientQuality (for example quality \"Basic\" is 1, and when multiplier is 2, the max available points for quality will be 2).")]
    [Range(0.1f, 5f)] 
    private float _qualityScoreMultiplier = 0.8f;

    /// <summary>
    /// Looked up by OrderLevel when a level-up unlocks one, and by the template's DifficultyLevel
    /// when an order is rejected or summarized.
    /// </summary>
    [SerializeField] 
    private CriticOrder[] _criticOrders;
    /// <summary>
    /// Returned unchanged by GetReputationForRejectedOrder for critic orders and passed straight to
    /// ChangeReputation.
    /// </summary>
    [SerializeField]
    private int _criticOrderRejectValue; 
    
    /// <summary>
    /// Multiplies base reputation both for a completed critic order and for a failed critic order's
    /// penalty.
    /// </summary>
    [SerializeField]
    private int _criticCompleteMultiplier;
    [SerializeField]
    private List<OrderDifficultySetting> _orderDifficultySettings = new List<OrderDifficultySetting>(); 
    [field: SerializeField] public int MaxWeight { get; private set; }
    [field: SerializeField] public MinMaxPair<int> Filling { get; private set; }
    [field: SerializeField] public MinMaxPair<int> Icing { get; private set; }
    [field: SerializeField] public MinMaxPair<int> Additives { get; private set; }
    /// <summary>
    /// Upper bound on GeneratedOrders enforced by both GenerateOrder overloads.
    /// </summary>
    [SerializeField]
    private int _maxOrdersCount;
    /// <summary>
    /// With _maxTimeBetweenOrders, bounds the float Random.Range used for each wait in
    /// GenerateOrdersCoroutine.
    /// </summary>
    [SerializeField]
    private float _minTimeBetweenOrders;
    [SerializeField]
    private float _maxTimeBetweenOrders;
    [SerializeField] 
    private SummaryWindow _summaryWindowPrefab;
    [SerializeField]
    private List<CustomerInfo> _customersInfo;
    [SerializeField]
    private OrderCounter _orderCounterPrefab;

    /// <summary>
    /// Every registered sign is rewritten together by RefreshOrderSign; a newly added sign shows
    /// text only after the next refresh.
    /// </summary>
    private List<OrderSign> _orderSigns = new List<OrderSign>();
    
    /// <summary>
    /// When set, GetRandomCustomer picks with CalculateWeight's weights instead of uniformly.
    /// </summary>
    [SerializeField] 
    private bool _useWeighting;
    [field: Space(10), SerializeField] 
    private bool _useConditionalWeighting;
    
    /// <summary>
    /// When set, an order uses the difficulty it was requested at; otherwise it uses the chosen
    /// customer's MinDifficultyLevel.
    /// </summary>
    [field: Space(10), SerializeField] 
    private bool _raiseNPCDifficulty;

    [SerializeField] 
    private AudioPlayer _audioPlayerTimerLoop;
    [SerializeField]
    private AudioSource _audioSourceTimerLoop;
    [SerializeField]
    private AudioStorage _audioStorageTimerLoop;
    
    [SerializeField] 
    private AudioPlayer _audioPlayerTimerFailure;
    [SerializeField]
    private AudioSource _audioSourceTimerFailure;
    [SerializeField]
    private AudioStorage _audioStorageTimerFailure;
    
    /// <summary>
    /// Holds a copy of the last scored products until CreateSummaryWindow hands them to the window.
    /// </summary>
    private List<FinalProduct> _finalProductsToSumary = new List<FinalProduct>();
    
    private SummaryWindow _createdSummaryWindow;
    
    /// <summary>
    /// These three are resolved from the local player in CustomStart and polled every frame by
    /// WaitForPlayerAndCreateSummaryWindow.
    /// </summary>
    private PlayerStateMachine _stateMachine;
    private InteractableSelector _interactableSelector;
    private PlayerInputBlocker _playerInputBlocker;

    /// <summary>
    /// Created lazily by the first StartCounter and reused for every later timed order.
    /// </summary>
    private OrderCounter _orderCounter;
    /// <summary>
    /// True while the timer ticks in CustomUpdate; StopCounter clears it but leaves the counter
    /// shown.
    /// </summary>
    private bool _counterStarted;
    /// <summary>
    /// True from StartCounter until ResetCounter; CollectData saves the remaining time only while
    /// it is set.
    /// </summary>
    private bool _cunterShowed;
    private float _counterTime;
    public bool CounterStarted => _counterStarted;
    public float CounterTime => _counterTime;

    public bool Enabled => true;

    public NPCInfo CriticNPCInfo => _criticNPCInfo;

    /// <summary>
    /// Blocks the player while the summary window is open; OnCloseSummaryWindow unblocks.
    /// </summary>
    private BlockingWindowOpener<SummaryWindow> _windowOpener = new BlockingWindowOpener<SummaryWindow>();

    [field: ServiceLocatorComponent] 
    public ObbeRelLogger.Logger Logger { get; set; }

    /// <summary>
    /// Gates ApplyOrder: true only when something is pending and nothing is accepted; it does not
    /// check which order is passed in.
    /// </summary>
    private bool OrderIsAvailable => GeneratedOrders.Count > 0 && CurrentOrder == null;    
    public Order CurrentOrder { get; private set; }

    public void CustomStart()
    {
        ((ILogger)this).TryRegisterLogger();
        Logger?.Log(LogType.Log, LoggerCategory, this, "Custom Start", callingFunction: nameof(CustomStart));

        // The coroutine loops for the life of the component; refusals inside GenerateOrder do not
        // stop it.
        StartCoroutine(GenerateOrdersCoroutine());

        // The out results are not checked here; the summary coroutine later dereferences all three
        // components.
        _playerManager.LocalPlayer.TryGetServiceLocatorComponent(out _playerInputBlocker);
        _playerManager.LocalPlayer.TryGetServiceLocatorComponent(out _stateMachine);
        _playerManager.LocalPlayer.TryGetServiceLocatorComponent(out _interactableSelector);
        
        // Each level-up passes the new level to GenerateNewCriticOrder, which looks for a critic
        // order with that OrderLevel.
        _reputationManager.OnLevelUp += GenerateNewCriticOrder;
        // Rewrites the signs when the language changes so they use the new translations.
        I2.Loc.LocalizationManager.OnLocalizeEvent += RefreshOrderSign;
    }

    public void CustomUpdate()
    {
        if (_counterStarted)
        {
            _counterTime -= Time.deltaTime;
            _orderCounter.UpdateCounter(_counterTime);

            // Expiry hands an empty list to SellProducts, which EvaluateFinalProducts scores as 0
            // out of 100, so the order fails whenever the customer's completion threshold is above
            // zero.
            if (_counterTime < 0)
            {
                StopCounter();
                // Clamping to 0 makes SummarizeOrder's time-out check see the order as late and
                // zero its score.
                _counterTime = 0;
                SellProducts(new List<FinalProduct>());
            }
        }
    }
    
    /// <summary>
    /// Each pass waits a random time between the two configured bounds, then asks GenerateOrder to
    /// add one order.
    /// </summary>
    private IEnumerator GenerateOrdersCoroutine()
    {
        Logger?.Log(LogType.Log, LoggerCategory, this, "Generate Orders Coroutine started", callingFunction: nameof(GenerateOrdersCoroutine));
        while (true)
        {
            float waitTime = UnityEngine.Random.Range(_minTimeBetweenOrders, _maxTimeBetweenOrders);
            Logger?.Log(LogType.Log, LoggerCategory, this, $"Waiting {waitTime} seconds before generating new order", callingFunction: nameof(GenerateOrdersCoroutine));
            yield return new WaitForSeconds(waitTime);
            Logger?.Log(LogType.Log, LoggerCategory, this, "Time to generate new order...", callingFunction: nameof(GenerateOrdersCoroutine));
            GenerateOrder();      
            Logger?.Log(LogType.Log, LoggerCategory, this, "New order generated", callingFunction: nameof(GenerateOrdersCoroutine));
        }
    }

    /// <summary>
    /// Used only by the coroutine. The difficulty computed here serves the availability log; None
    /// is passed on, so GenerateNewOrder reads it again from reputation. A missing customer is only
    /// logged here, while GenerateNewOrder repeats the check and returns null.
    /// </summary>
    private void GenerateOrder()
    {
        if (Logger == null)
        {
            Debug.LogWarning("Orders Manager: Logger is not set");
        }
        
        Logger?.Log(LogType.Log, LoggerCategory, this, "Generating new order", callingFunction: nameof(GenerateOrder));
        
        
        DifficultyLevel difficultyLevel = GetDifficultyLevel();

        if (!CheckIfAnyCustomerIsAvailableForDifficulty(difficultyLevel))
        {
            Logger?.Log(LogType.Warning, LoggerCategory, this, $"No available customers for the current difficulty level: {difficultyLevel} . Cannot generate new order.", callingFunction: nameof(GenerateOrder));
        }

        // New orders appear only while no order is accepted, the list is below its cap and neither
        // tutorial flag is set.
        if (_tutorialManager.IsTutorial || CurrentOrder != null || GeneratedOrders.Count >= _maxOrdersCount || _tutorialManager.BlockGenerateOrders)
        {
            Logger?.Log(LogType.Warning, LoggerCategory, this, "Cannot generate new order due to tutorial or current order", callingFunction: nameof(GenerateOrder));
            return;
        }
        
        GenerateNewOrder(difficultyLevel: DifficultyLevel.None);
        Logger?.Log(LogType.Log, LoggerCategory, this, "New order generated", callingFunction: nameof(GenerateOrder));
    }

    /// <summary>
    /// Requests an order at a given difficulty. force lifts only the IsTutorial check;
    /// BlockGenerateOrders is not consulted in this overload.
    /// </summary>
    public void GenerateOrder(DifficultyLevel difficultyLevel, bool force = false)
    {
        if (Logger == null)
        {
            Debug.LogWarning("Orders Manager: Logger is not set");
        }
        
        Logger?.Log(LogType.Log, LoggerCategory, this, "Generating new order", callingFunction: nameof(GenerateOrder));
        
        if (!CheckIfAnyCustomerIsAvailableForDifficulty(difficultyLevel))
        {
            Logger?.Log(LogType.Warning, LoggerCategory, this, $"No available customers for the current difficulty level: {difficultyLevel} . Cannot generate new order.", callingFunction: nameof(GenerateOrder));
            return;
        }

        // && binds tighter than ||, so force overrides only IsTutorial; an accepted order or a
        // full list still blocks the request.
        if (_tutorialManager.IsTutorial && !force || CurrentOrder != null || GeneratedOrders.Count >= _maxOrdersCount)
        {
            Logger?.Log(LogType.Warning, LoggerCategory, this, "Cannot generate new order due to tutorial or current order", callingFunction: nameof(GenerateOrder));
            return;
        }
        
        GenerateNewOrder(difficultyLevel: difficultyLevel);
        Logger?.Log(LogType.Log, LoggerCategory, this, "New order generated", callingFunction: nameof(GenerateOrder));
    }    
    
    /// <summary>
    /// Picks a free customer and builds an order. With setAsCurrentOrder false the order is
    /// returned detached: not added to GeneratedOrders, no customer marked busy, no event or
    /// notification.
    /// </summary>
    public Order GenerateNewOrder(bool setAsCurrentOrder = true, DifficultyLevel difficultyLevel = DifficultyLevel.None)
    {
        Logger?.Log(LogType.Log, LoggerCategory, this, "Generating new order", callingFunction: nameof(GenerateNewOrder));
        
        if (difficultyLevel == DifficultyLevel.None)
        {
            // None means the caller left the difficulty to the current reputation.
            difficultyLevel = GetDifficultyLevel();
        }
        
        if (!CheckIfAnyCustomerIsAvailableForDifficulty(difficultyLevel))
        {
            Logger?.Log(LogType.Warning, LoggerCategory, this, "No available customers for the current difficulty level. Cannot generate new order.", callingFunction: nameof(GenerateNewOrder));
            return null;
        }

        CustomerInfo customer = GetRandomCustomer(difficultyLevel);
        
        if (customer == null)
        {
            Logger?.Log(LogType.Warning, LoggerCategory, this, "No available customers. Cannot generate new order.", callingFunction: nameof(GenerateNewOrder));
            return null;
        }
        
        // Example: a customer with MinDifficultyLevel Easy chosen for a Hard request gets a Hard
        // order if _raiseNPCDifficulty is set, else an Easy one.
        DifficultyLevel currentDifficultyLevel = _raiseNPCDifficulty ? difficultyLevel : customer.NPCInfo.MinDifficultyLevel;
        
        Order order = new Order(customer.NPCInfo, this, _recipeManager, Logger, _reputationManager, currentDifficultyLevel);

        if (!setAsCurrentOrder) return order;
        
        order.OrderStatus = OrderStatus.Created;
        
        GeneratedOrders.Add(order);
        OnOrdersUpdate?.Invoke();

        // The new-order notification is sent only when the player has no accepted order.
        if (CurrentOrder == null)
        {
            _notificationsSystem.SendSideNotification(TranslationKeys.NewOrder, NotificationType.Information);
        }
        
        // A busy customer is excluded from selection until SellProducts, RejectOrder or
        // ClearGeneratedOrders frees it.
        customer.IsBusy = true;
        Logger?.Log(LogType.Log, LoggerCategory, this, $"Generated {currentDifficultyLevel} order for {customer.NPCInfo.name}", callingFunction: nameof(GenerateNewOrder));
        return order;
    }

    /// <summary>
    /// The copy constructor never yields null, so this returns true whenever construction
    /// completes.
    /// </summary>
    public bool TryCloneCurrentOrder(Order order, out Order clonedOrder)
    {
        clonedOrder = new Order(order, this, _recipeManager, Logger, _reputationManager);

        return clonedOrder != null;
    }   
    
    /// <summary>
    /// Adds a copy of a prepared order; Initialize also uses it to restore saved pending orders.
    /// Critic orders skip the customer checks, while an order for an unknown or busy customer is
    /// dropped.
    /// </summary>
    public void GenerateNewOrder(Order tutorialOrder)
    {
        Order order = new Order(tutorialOrder, this, _recipeManager, Logger, _reputationManager);
        order.OrderStatus = OrderStatus.Created;
        
        if (order.NPCInfo != _criticNPCInfo)
        {
            CustomerInfo customer = _customersInfo.FirstOrDefault(customer => customer.NPCInfo == order.NPCInfo);
            // An NPC not in _customersInfo drops the order without a log entry.
            if (customer == null) return;

            
            if (customer.IsBusy)
            {
                Logger?.Log(LogType.Log, LoggerCategory, this, "Generated order failed - " + customer.NPCInfo.name + " is busy", 
                    callingFunction: nameof(GenerateNewOrder));
                return;
            }

            Logger?.Log(LogType.Log, LoggerCategory, this, "Generated tutorial order for " + customer.NPCInfo.name, 
                callingFunction: nameof(GenerateNewOrder));
            
            customer.IsBusy = true;
        }
        
        GeneratedOrders.Add(order);
        OnOrdersUpdate?.Invoke();

        if (CurrentOrder == null)
        {
            _notificationsSystem.SendSideNotification(TranslationKeys.NewOrder, NotificationType.Information);
        }
    }

    /// <summary>
    /// Adds the critic order for a reputation level at most once, until RejectOrder or a failed
    /// SummarizeOrder clears IsGenerated. It bypasses the cap and tutorial checks and queues a
    /// non-blocking critic popup.
    /// </summary>
    public void GenerateNewCriticOrder(int level)
    {
        CriticOrder criticOrder = _criticOrders.FirstOrDefault(order => order.OrderLevel == level);
        if (criticOrder == null) return;

        if (criticOrder.IsGenerated) return;
        
        // Sets the critic NPC on the stored template itself, so the copy made next carries it.
        criticOrder.Order.SetNPCInfo(_criticNPCInfo);
        Order order = new Order(criticOrder.Order, this, _recipeManager, Logger, _reputationManager);
        order.OrderStatus = OrderStatus.Created;
        
        criticOrder.IsGenerated = true;
        GeneratedOrders.Add(order);
        OnOrdersUpdate?.Invoke();
        
        if (CurrentOrder == null)
        {
            _notificationsSystem.SendSideNotification(TranslationKeys.NewOrder, NotificationType.Information);
        }
        
        Logger?.Log(LogType.Log, LoggerCategory, this, "Generated critic order", callingFunction: nameof(GenerateNewCriticOrder));

        _popupManager.AddPopUpToBlockingQueue(PopupType.CriticOrders, queueBlock: false);
    }

    /// <summary>
    /// Returns the first setting with that level, or null when none is configured.
    /// </summary>
    public OrderDifficultySetting GetDifficultySetting(DifficultyLevel orderDifficultyLevel)
    {
        return _orderDifficultySettings.FirstOrDefault(difficultySetting => difficultySetting.DifficultyLevel == orderDifficultyLevel);
    }

    /// <summary>
    /// Accepts a pending order; the call is ignored while another order is accepted or nothing is
    /// pending. Critic orders do not count toward _appliedStat.
    /// </summary>
    public void ApplyOrder(Order order)
    {
        if (!OrderIsAvailable) return;
        
        if (_appliedStat != null && order.NPCInfo != _criticNPCInfo)
        {
            _statsManager.AddStat(_appliedStat);
        }
        
        CurrentOrder = order;
        CurrentOrder.OrderStatus = OrderStatus.Accepted;
        
        // Orders containing AlmondFlour or Caramel also queue the handcrafted-ingredients popup.
        if (CurrentOrder.OrderDeconstructed.TryGetIngredientParameterForType(IngredientType.AlmondFlour) ||
            CurrentOrder.OrderDeconstructed.TryGetIngredientParameterForType(IngredientType.Caramel))
        {
            _popupManager.AddPopUpToBlockingQueue(PopupType.HandcraftedIngredients, queueBlock: false);
        }
        
        // Removed from pending only after it became CurrentOrder, so RefreshOrderSign shows the
        // accepted order.
        GeneratedOrders.Remove(order);
        OnOrdersUpdate?.Invoke();
        
        RefreshOrderSign();
        
        if (CurrentOrder.OrderOnTime)
        {
            // With no max given, StartCounter uses OrderTime both as the starting time and as the
            // counter's maximum.
            StartCounter(order.OrderTime);
        }
    }
    
    /// <summary>
    /// Applies the rejection penalty first, through the non-failed branch of
    /// RemoveReputationForOrder, then frees the customer or lets the critic order be generated
    /// again.
    /// </summary>
    public void RejectOrder(Order order)
    {
        RemoveReputationForOrder(order);
            
        if (order.NPCInfo == _criticNPCInfo)
        {
            // Matching is by difficulty level, the same as in SummarizeOrder, so the critic order
            // can be generated again later.
            CriticOrder criticOrder = _criticOrders.FirstOrDefault(x => x.Order.DifficultyLevel == order.DifficultyLevel);
            if (criticOrder != null)
            {
                criticOrder.IsGenerated = false;
            }
        }
        else
        {
            CustomerInfo customer = _customersInfo.FirstOrDefault(customer => customer.NPCInfo == order.NPCInfo);
            if (customer != null)
            {
                // Freeing the customer lets GetRandomCustomer pick them again.
                customer.IsBusy = false;
            }
        }

        Logger.Log(LogType.Log, LoggerCategory, this, $"The {order.DifficultyLevel} order for {order.NPCInfo.name} has rejected", callingFunction: nameof(RejectOrder));
        GeneratedOrders?.Remove(order);
    }

    public void AddOrderSign(OrderSign orderSign)
    {
        _orderSigns.Add(orderSign);
    }
    public void RemoveOrderSign(OrderSign orderSign)
    {
        _orderSigns.Remove(orderSign);
    }
    /// <summary>
    /// Scores the products against CurrentOrder; the scoring chain has already paid reputation and
    /// funds and opened the summary before either branch below runs. Success records stats and
    /// clears the order; failure applies the failure penalty.
    /// </summary>
    public void SellProducts(List<FinalProduct> finalProducts)
    {
        Logger.Log(LogType.Log, LoggerCategory, this, $"Sell {finalProducts.Count} products start...", callingFunction: nameof(SellProducts));
        // CheckProductAndOrder returns EvaluateFinalProducts' result, which comes from
        // SummarizeOrder's completion test.
        if (CheckProductAndOrder(finalProducts))
        {
            // Read up front because CurrentOrder is cleared later in this branch.
            bool isCriticOrder = CurrentOrder.NPCInfo == _criticNPCInfo;
            bool isOnTime = CurrentOrder.OrderOnTime;

            _notificationsSystem.SendSideNotification(TranslationKeys.OrderSuccessful, NotificationType.Information);
            
            // Orders of six or more units add the max-quantity stat.
            if(CurrentOrder.Quantity >= 6) _statsManager.AddStat(_maxQuantityOrder);

            // Critic orders are not in _customersInfo, so they add nothing to the completion
            // counts.
            if (!isCriticOrder)
            {
                CustomerInfo customer = _customersInfo.FirstOrDefault(customer => customer.NPCInfo == CurrentOrder.NPCInfo);
                if (customer != null)
                {
                    customer.CompletedOrders++;
                    
                    if (isOnTime)
                    {
                        customer.CompletedOrdersOnTime++;
                    }
                    
                    customer.IsBusy = false;
                }
            }

            // Added on every success once each customer has at least one completion, not just the
            // first time.
            if (CheckAllCustomersAchievement())
            {
                _statsManager.AddStat(_allCustomersAchievement);
            }
            
            // Passes the new total across all customers, so the stat receives a running count.
            AActionStatData data = new IntActionStatData(CompletedOrders());
            _statsManager.AddStat(_ordersCount, data);

            if (isOnTime)
            {
                AActionStatData onTimeData = new IntActionStatData(CompletedOrdersOnTime());
                _statsManager.AddStat(_ordersOnTimeCount, onTimeData);
            }
            
            CurrentOrder = null;
            
            Logger.Log(LogType.Log, LoggerCategory, this, $"Products: {finalProducts.Count} sold!", callingFunction: nameof(SellProducts));

            if (GeneratedOrders.Count > 0)
            {
                // Delayed by 5 seconds so it follows the success notification.
                _notificationsSystem.SendDelayedSideNotification(TranslationKeys.NewOrder, NotificationType.Information, 5f);
            }
        }
        else
        {
            // During tutorial or while generation is blocked, a failed order stays current with no
            // penalty, so the player can hand in products again.
            if (!_tutorialManager.IsTutorial && !_tutorialManager.BlockGenerateOrders)
            {
                // isFailed selects GetReputationForFailedOrder, which returns a negated amount.
                RemoveReputationForOrder(CurrentOrder, true);
                CurrentOrder = null;
            }

            _notificationsSystem.SendSideNotification(TranslationKeys.OrderFailed, NotificationType.Warning);
            
            Logger.Log(LogType.Log, LoggerCategory, this, "Order failed", callingFunction: nameof(SellProducts));
        }
        
        RefreshOrderSign();
    }

    /// <summary>
    /// Does nothing for a null order. An order without an NPC gets the flat OrderRejectionPenalty;
    /// otherwise the failed or rejected calculation supplies the amount.
    /// </summary>
    private void RemoveReputationForOrder(Order order, bool isFailed = false)
    {
        if (_reputationManager != null && GeneratedOrders != null && order != null)
        {
            int reputationToRemove = order.NPCInfo == null ? 
                _reputationManager.OrderRejectionPenalty : 
                isFailed ? GetReputationForFailedOrder(order) : GetReputationForRejectedOrder(order);

            _reputationManager.ChangeReputation(reputationToRemove, false, true);
        }
    }

    /// <summary>
    /// Sums per-customer counters, which SellProducts raises only for non-critic orders; Initialize
    /// restores them from the save.
    /// </summary>
    public int CompletedOrders()
    {
        return _customersInfo.Sum(x => x.CompletedOrders);
    }

    public int CompletedOrdersOnTime()
    {
        return _customersInfo.Sum(x => x.CompletedOrdersOnTime);
    }
    
    /// <summary>
    /// Drops every pending non-critic order and frees every customer, including the owner of the
    /// accepted order.
    /// </summary>
    public void ClearGeneratedOrders()
    {
        // Walking backwards keeps earlier indices valid while items are removed.
        for (int i = GeneratedOrders.Count - 1; i >= 0; i--)
        {
            if (GeneratedOrders[i].NPCInfo == _criticNPCInfo)
            {
                continue;
            }
            
            GeneratedOrders.Remove(GeneratedOrders[i]);
        }

        foreach (var customer in _customersInfo)
        {
            customer.IsBusy = false;
        }
    }
    
    /// <summary>
    /// Shows the accepted order's info on every sign, or a no-order entry with an empty second
    /// field.
    /// </summary>
    private void RefreshOrderSign()
    {
        if (_orderSigns.Count > 0)
        {
            if (CurrentOrder != null)
            {
                foreach (OrderSign orderSign in _orderSigns)
                {
                    orderSign.SetOrderText(CurrentOrder.GetInfo());
                }
            }
            else
            {
                AdditionalInfoFieldContent noOrderInfo = new AdditionalInfoFieldContent(TranslationKeys.NoOrder, string.Empty);
                foreach (OrderSign orderSign in _orderSigns)
                {
                    orderSign.SetOrderText(noOrderInfo);
                }
            }
        }
    }
    
    /// <summary>
    /// With no accepted order this fails without scoring, summarizing or paying anything.
    /// </summary>
    private bool CheckProductAndOrder(List<FinalProduct> finalProducts)
    {
        if (CurrentOrder == null) return false;
        
        return EvaluateFinalProducts(finalProducts);
    }
    
    /// <summary>
    /// Writes the accepted order, pending orders in list order, customer counters and critic flags
    /// into the given object and returns it.
    /// </summary>
    public SaveData CollectData(SaveData data)
    {
        data.CurrentOrder = CurrentOrder != null ? new OrderSaveInfo(CurrentOrder) : null;

        data.GeneratedOrders = new List<OrderSaveInfo>();
        
        // When the counter is not shown, CounterTime keeps whatever value the passed object
        // already held.
        if (_cunterShowed)
        {
            data.CounterTime = _counterTime;
        }

        foreach (var generatedOrder in GeneratedOrders)
        {
            data.GeneratedOrders.Add(new OrderSaveInfo(generatedOrder));
        }
        
        data.Customers = new List<CustomerInfoSaveData>();
        foreach (var customer in _customersInfo)
        {
            data.Customers.Add(new CustomerInfoSaveData(customer));
        }

        data.CriticOrders = new List<CriticOrderSaveData>();
        foreach (var criticOrder in _criticOrders)
        {
            data.CriticOrders.Add(new CriticOrderSaveData(criticOrder));
        }
        
        return data;
    }

    /// <summary>
    /// Restores state from a save; a null save only clears the orders and refreshes the signs. NPC
    /// references are matched by Guid, and an unknown Guid leaves the order with a null NPC.
    /// </summary>
    public void Initialize(SaveData save)
    {
        if (save == null)
        {
            CurrentOrder = null;
            GeneratedOrders = new List<Order>();
            
            RefreshOrderSign();
            return;
        }
        
        // An OrderStatus of None is treated as no accepted order.
        if (save.CurrentOrder != null && save.CurrentOrder.OrderStatus != OrderStatus.None)
        {
            Order tutorial = new Order(save.CurrentOrder);
            tutorial.SetNPCInfo(save.CurrentOrder.NPCInfoGUID == _criticNPCInfo.Guid ? _criticNPCInfo : 
                _customersInfo.FirstOrDefault(npcInfo => npcInfo.NPCInfo.Guid == save.CurrentOrder.NPCInfoGUID)?.NPCInfo);
            
            // GenerateCurrentOrder makes a further copy with status Created, not Accepted as
            // ApplyOrder would set.
            CurrentOrder = GenerateCurrentOrder(tutorial);
            
            if (CurrentOrder.OrderOnTime)
            {
                // Resumes from the saved time rounded to whole seconds with the full OrderTime as
                // maximum, e.g. 12.6 of 30 restarts at 13 out of 30.
                StartCounter(Mathf.RoundToInt(save.CounterTime), CurrentOrder.OrderTime);
            }
        }
        
        // Saved entries whose Guid matches no configured customer are ignored.
        if (save.Customers is { Count: > 0 })
        {
            foreach (var customer in save.Customers)
            {
                CustomerInfo info = _customersInfo.FirstOrDefault(info => info.NPCInfo.Guid == customer.NPCGuid);
                if (info != null)
                {
                    info.CompletedOrders = customer.CompletedOrders;
                    info.CompletedOrdersOnTime = customer.CompletedOrdersOnTime;
                }
            }
        }
        
        if (save.CriticOrders is { Count: > 0 })
        {
            foreach (var criticOrder in save.CriticOrders)
            {
                // Critic flags are restored by OrderLevel, the same key GenerateNewCriticOrder
                // uses.
                CriticOrder order = _criticOrders.FirstOrDefault(order => order.OrderLevel == criticOrder.OrderLevel);
                if (order == null) return;
                order.IsGenerated = criticOrder.IsGenerated;
            }
        }
        
        if (save.GeneratedOrders is { Count: > 0 })
        {
            foreach (var order in save.GeneratedOrders)
            {
                Order newOrder = new Order(order);
                
                if (order.NPCInfoGUID == _criticNPCInfo.Guid)
                {
                    newOrder.SetNPCInfo(_criticNPCInfo);
                }
                else
                {
                    newOrder.SetNPCInfo(_customersInfo.FirstOrDefault(npcInfo => npcInfo.NPCInfo.Guid == order.NPCInfoGUID)?.NPCInfo);
                }
                
                // Goes through GenerateNewOrder(Order), which copies again, marks the customer
                // busy and raises OnOrdersUpdate; a second saved order for the same customer is
                // dropped as busy.
                GenerateNewOrder(newOrder);
            }
        }
        
        RefreshOrderSign();
    }

    /// <summary>
    /// Shows and starts the timer. max -1 means the starting value is also the maximum; the loop
    /// audio is started with the looping flag.
    /// </summary>
    private void StartCounter(int counter, int max = -1)
    {
        if (_orderCounter == null)
            _orderCounter = _windowManager.CreateWindow(_orderCounterPrefab).GetComponent<OrderCounter>();
        
        if (max == -1)
            _orderCounter.SetMaxCounterValue(counter);
        else
            _orderCounter.SetMaxCounterValue(max);
        
        ((IPlayAudio)this).PlayAudio(_audioPlayerTimerLoop, _audioSourceTimerLoop, _audioStorageTimerLoop, true);
        _orderCounter.ShowCounter();
        
        _counterTime = counter;
        _counterStarted = true;
        _cunterShowed = true;
    }
    
    /// <summary>
    /// Pauses ticking and the loop audio but leaves the counter shown, so CollectData still saves
    /// the remaining time; does nothing if the counter was never shown.
    /// </summary>
    public void StopCounter()
    {
        if (_orderCounter == null || !_cunterShowed) return;
        
        ((IPlayAudio)this).StopAudio(_audioPlayerTimerLoop, _audioSourceTimerLoop);
        
        _counterStarted = false;
        _orderCounter.StopCounter();
    }
    
    /// <summary>
    /// Stops the loop, plays the failure sound, zeroes and hides the counter. SummarizeOrder calls
    /// it for every timed order, and OnCloseSummaryWindow calls it again on close.
    /// </summary>
    public void ResetCounter()
    {
        if (_orderCounter == null) return;
        
        ((IPlayAudio)this).StopAudio(_audioPlayerTimerLoop, _audioSourceTimerLoop);
        ((IPlayAudio)this).PlayAudio(_audioPlayerTimerFailure, _audioSourceTimerFailure, _audioStorageTimerFailure, true);
        
        _counterTime = 0f;
        _counterStarted = false;
        _cunterShowed = false;
        _orderCounter.HideCounter();
    }
    
    /// <summary>
    /// Copies the order with this manager's services and marks it Created, without touching
    /// GeneratedOrders or customers.
    /// </summary>
    private Order GenerateCurrentOrder(Order tutorialOrder)
    {
        Order order = new Order(tutorialOrder, this, _recipeManager, Logger, _reputationManager);
        order.OrderStatus = OrderStatus.Created;
        
        return order;
    }
    
    /// <summary>
    /// Opens the blocking summary window for a scored order. The shipping stat is added when the
    /// rating reaches the NPC's threshold, the same test SummarizeOrder uses for completion.
    /// </summary>
    private void CreateSummaryWindow(float rating, Order orderToShow, bool isPerfectOrder)
    {
        if (_windowOpener == null) return;
        if (orderToShow == null) return;

        _windowOpener.OnOpenWindow(_summaryWindowPrefab, out _createdSummaryWindow);
        // If no window was created, the stat, log and product hand-off are all skipped.
        if (_createdSummaryWindow == null) return;

        if (rating >= orderToShow.NPCInfo.OrderCompletionThreshold && _shippingStat != null)
        {
            _statsManager.AddStat(_shippingStat);
        }

        Logger?.Log(LogType.Log, LoggerCategory, this, "Summary window created", "Order:\n" + orderToShow.OrderParameters.ToLogMessage(), callingFunction: nameof(CreateSummaryWindow));

        // The callback captures orderToShow, so closing uses that order's timed flag even after
        // CurrentOrder has been cleared.
        _createdSummaryWindow.Initialize(orderToShow, rating, () => OnCloseSummaryWindow(orderToShow.OrderOnTime), _finalProductsToSumary, isPerfectOrder);
        _finalProductsToSumary.Clear();
    }

    /// <summary>
    /// Unblocks the player first; for timed orders the counter is reset again.
    /// </summary>
    private void OnCloseSummaryWindow(bool orderOnTime)
    {
        _windowOpener.UnblockPlayer();
        if (orderOnTime)
        {
            ResetCounter();
        }
    }

    /// <summary>
    /// Scores up to CurrentOrder.Quantity products in order: missing slots count toward the maximum
    /// but earn nothing, and products beyond Quantity are ignored. A product that fails
    /// EvaluateFinalProduct contributes no points and makes the order imperfect.
    /// </summary>
    private bool EvaluateFinalProducts(List<FinalProduct> finalProducts)
    {
        if (finalProducts == null || finalProducts.Count <= 0)
        {
            // An empty or null list is summarized as 0 out of 100 points, which also resets a
            // timed counter and queues the summary window.
            SummarizeOrder(100, 0, false);
            return false;
        }
        
        if (CurrentOrder == null)
            return false;

        int availablePoints = CalculateMaxAvailablePoints(finalProducts);
        int finalScore = 0;
        int bonusPoints = 0;
        bool isPerfectOrder = true;

        for (int i = 0; i < CurrentOrder.Quantity; i++)
        {
            if(finalProducts.Count <= i || finalProducts[i] == null) continue;
            
            // Each luxury product adds the stat, even when it is later rejected by evaluation.
            if (finalProducts[i].CheckLuxury())
            {
                _statsManager.AddStat(_luxuryOrder);
            }

            if (!EvaluateFinalProduct(finalProducts[i], out int earnedPoints, out int currentBonus, out bool isCurrentProductPerfect))
            {
                isPerfectOrder = false;
                continue;
            }
            
            if(!isCurrentProductPerfect)
            {
                isPerfectOrder = false;
            }
            
            finalScore += earnedPoints;
            bonusPoints += currentBonus;
        }

        // Copied so the summary keeps its own list of what was handed in.
        _finalProductsToSumary = new List<FinalProduct>(finalProducts);

        // The bonus counts only when the order is perfect and the base score already reaches the
        // maximum. Example: 20 available, 20 earned, 3 bonus, multiplier 0.8 gives 20 + 2 = 22; 18
        // earned with the same bonus stays 18.
        int score = bonusPoints > 0 ? 
                        finalScore < availablePoints ? finalScore : 
                            isPerfectOrder ? finalScore + Mathf.RoundToInt(bonusPoints * _qualityScoreMultiplier) : finalScore : finalScore;
        return SummarizeOrder(availablePoints, score, isPerfectOrder);
    }

    /// <summary>
    /// Builds the maximum score slot by slot, mirroring EvaluateFinalProduct's categories. Example,
    /// one slot, Medium: two order ingredients, quality worth 2, no decorations, chocolate, and a
    /// filling of amount 10 with 4 parameters gives 2 + 2 + 0 + 1 + 3 + 1 + 2 = 11.
    /// </summary>
    private int CalculateMaxAvailablePoints(List<FinalProduct> finalProducts)
    {
        // No accepted order or no products yields 0, which SummarizeOrder divides by.
        if (CurrentOrder?.OrderDeconstructed == null) return 0;
        if (finalProducts == null || finalProducts.Count <= 0) return 0;
        
        int maxAvailablePoints = 0;
        for (int i = 0; i < CurrentOrder.Quantity; i++)
        {
            if(finalProducts.Count <= i || finalProducts[i] == null)
            {
                // A missing product still contributes the order's ingredient count.
                maxAvailablePoints += CurrentOrder.OrderDeconstructed.Count; 
            }
            else
            {
                List<IngredientParameters> componentsToEvaluate = finalProducts[i].IngredientParameters.GetAllIngredientParameters();
                // Cocoa mass is excluded here and in EvaluateFinalProduct, so both counts use the
                // same components.
                componentsToEvaluate.RemoveAll(ingredient => ingredient.Type == IngredientType.CocoaMass);
                // Takes the larger count, so extra components in a product raise the maximum while
                // only order ingredients can earn points.
                maxAvailablePoints += componentsToEvaluate.Count > CurrentOrder.OrderDeconstructed.Count ? componentsToEvaluate.Count : CurrentOrder.OrderDeconstructed.Count;
            }
            
            maxAvailablePoints += (int)CurrentOrder.Quality;
        
            if (CurrentOrder.Decorations is { Count: > 0 })
            {
                maxAvailablePoints += CurrentOrder.Decorations.Where(decoration => decoration.Amount > 0).Sum(decoration => decoration.Amount);
            }
            
            // Matches the single point EvaluateFinalProduct awards for packaging.
            maxAvailablePoints += 1;
        
            foreach (var orderIngredient in CurrentOrder.OrderDeconstructed)
            {
                if (orderIngredient.Type == IngredientType.Chocolate)
                {
                    // Matches the three chocolate checks: IsCrystallized, IsTempered and amount.
                    maxAvailablePoints += 3;
                }
                if (orderIngredient.UseType == IngredientUseType.Additive || orderIngredient.UseType == IngredientUseType.Filling || orderIngredient.UseType == IngredientUseType.Icing)
                {
                    if (orderIngredient.Amount.Value > 0)
                    {
                        // Matches the amount check for additives, fillings and icings with a
                        // positive order amount.
                        maxAvailablePoints++;

                        if (CurrentOrder.Difficulty.DifficultyLevel == DifficultyLevel.Medium || CurrentOrder.Difficulty.DifficultyLevel == DifficultyLevel.Hard)
                        {
                            int valueToAdd = orderIngredient.Parameters?.Length ?? 0;
                            if (orderIngredient.Type == IngredientType.Chocolate)
                            {
                                // Chocolate is reduced by 2 here and by 2 again below, so 5
                                // parameters add 1 point.
                                valueToAdd = valueToAdd - 2 >= 0 ? valueToAdd - 2 : 0;
                            }

                            maxAvailablePoints += valueToAdd - 2 >= 0 ? valueToAdd - 2 : 0;
                        }
                    }
                }
            }
        }

        return maxAvailablePoints;
    }
    
    /// <summary>
    /// Scores one product. It returns false with zero points when there is no order or product,
    /// when the product holds UnusableMass, or when its product type or chocolate type differs from
    /// the order. Otherwise it adds points per category, and any shortfall clears isPerfectMatch.
    /// </summary>
    bool EvaluateFinalProduct(FinalProduct finalProduct, out int earnedPoints, out int bonusPoints, out bool isPerfectMatch)
    {
        #region Invalid
        earnedPoints = 0;
        bonusPoints = 0;
        isPerfectMatch = true;

        if (CurrentOrder?.OrderDeconstructed == null) return false;
        if (finalProduct == null) return false;
        if (finalProduct.IngredientParameters == null) return false;
        
        Logger?.Log(LogType.Log, LoggerCategory, this, "Evaluating final product:\n" + finalProduct.IngredientParameters.ToLogMessage(),
            callingFunction: nameof(EvaluateFinalProduct));

        List<IngredientParameters> componentsToEvaluate = finalProduct.IngredientParameters.GetAllIngredientParameters();
        componentsToEvaluate.RemoveAll(ingredient => ingredient.Type == IngredientType.CocoaMass);
        
        if (componentsToEvaluate.Any(ingredient => ingredient.Type == IngredientType.UnusableMass))
        {
            isPerfectMatch = false;
            return false;
        }
        
        // Product type and chocolate type are hard requirements; a mismatch scores the product at
        // zero.
        if (!componentsToEvaluate.TryGetParameterValue(ParameterType.FinalProductType, out FinalProductType finalProductType) || finalProductType != CurrentOrder.FinalProductType)
        {
            isPerfectMatch = false;
            return false;
        }
        
        if (!componentsToEvaluate.TryGetParameterValue(ParameterType.ChocolateType, out ChocolateType chocolateType) || chocolateType != CurrentOrder.ChocolateType)
        {
            isPerfectMatch = false;
            return false;
        }
        #endregion
        
        #region EarnedPoints For Quality

        // Example: order quality worth 2, product worth 3 earns 2 with 1 bonus; a product worth 1
        // earns 1 and is imperfect.
        if (finalProduct.IngredientParameters.Quality >= CurrentOrder.Quality)
        {
            earnedPoints += (int)CurrentOrder.Quality;
            bonusPoints += (int)finalProduct.IngredientParameters.Quality - (int)CurrentOrder.Quality;
        }
        else
        {
            earnedPoints += (int)finalProduct.IngredientParameters.Quality;
            isPerfectMatch = false;
        }
        #endregion
        
        #region EarnedPoints For Decoration
        
        // Decorations are matched by ItemData. A shortfall earns the amount supplied, and a
        // surplus earns no more than the ordered amount.
        if (CurrentOrder.Decorations is { Count: > 0 })
        {
            foreach (var orderDecoration in CurrentOrder.Decorations)
            {
                FinalProductDecoration productDecoration = finalProduct.Decorations.FirstOrDefault(productDecoration => productDecoration.ItemData == orderDecoration.ItemData);
                if(productDecoration == null)
                {
                    isPerfectMatch = false;
                    continue; 
                }

                if (productDecoration.Amount < orderDecoration.Amount)
                {
                    if (isPerfectMatch)
                        isPerfectMatch = false;
                    
                    earnedPoints += productDecoration.Amount;
                    continue;
                }
                
                earnedPoints += orderDecoration.Amount;
            }
        }
        
        if (finalProduct.IsPackaged)
        {
            earnedPoints += 1;
        }

        #endregion

        #region EarnedPoints For Order Ingredients
        foreach (var orderIngredient in CurrentOrder.OrderDeconstructed)
        {
            // Only the first component of the same Type is compared; further components of that
            // type are ignored.
            IngredientParameters matchingIngredient = componentsToEvaluate.FirstOrDefault(ingredient => ingredient.Type == orderIngredient.Type);
            if(matchingIngredient == null)
            {
                isPerfectMatch = false;
                continue;
            }

            if (matchingIngredient.Consistency == orderIngredient.Consistency)
            {
                earnedPoints += 1;
            }
            else
            {
                if (isPerfectMatch)
                    isPerfectMatch = false;
            }

            // Awards a point only when both ingredients carry the parameter and
            // IngredientUtilities reports equal values; otherwise the match is imperfect.
            void EvaluateParameter(IngredientParameters orderIngredientParameters, IngredientParameters matchingIngredientParameters, ParameterType parameterType, ref int earnedPointsReference, ref bool isPerfectMatch)
            {
                if (!orderIngredientParameters.TryGetParameter(parameterType, out IParameter orderIngParam))
                {
                    isPerfectMatch = false;
                    return;
                }

                if (!matchingIngredientParameters.TryGetParameter(parameterType, out IParameter matchingIngParam))
                {
                    isPerfectMatch = false;
                    return;
                }

                if (!IngredientUtilities.AreParameterValuesEqual(orderIngParam, matchingIngParam))
                {
                    isPerfectMatch = false;
                    return;
                }
                
                earnedPointsReference++;
            }
            
            // An empty order array adds nothing. A product without parameters is imperfect with no
            // points; otherwise each order parameter type is checked once.
            void EvaluateIngredientParameters(IngredientParameters orderIngredient, IngredientParameters matchingIngredient, 
                ref int earnedPointsReference, ref bool isPerfectMatch)
            {
                if (orderIngredient.Parameters is { Length: <= 0 }) return;

                List<ParameterType> parameterTypes = orderIngredient.Parameters.Select(parameter => parameter.Type).ToList();

                if (matchingIngredient.Parameters is not { Length: > 0 })
                {
                    isPerfectMatch = false;
                    return;
                }
                
                foreach (ParameterType parameterType in parameterTypes)
                {
                    EvaluateParameter(orderIngredient, matchingIngredient, parameterType, ref earnedPointsReference, ref isPerfectMatch);
                }
            }

            // Awards a point when the product amount lies within the displacement that
            // GetValueFromPercentage derives from the order amount and the difficulty's
            // TolerancePercentage, e.g. 90 to 110 if it yields 10 for 100.
            void EvaluateIngredientAmount(IngredientParameters orderIngredient, IngredientParameters matchingIngredient, ref int earnedPointsReference, ref bool isPerfectMatch)
            {
                int maxOrderDisplacement = Utilities.GetValueFromPercentage(orderIngredient.Amount.Value, CurrentOrder.Difficulty.TolerancePercentage);
                int matchingAmount = matchingIngredient.Amount.Value;
                int orderAmount = orderIngredient.Amount.Value;

                if (Mathf.Abs(matchingAmount - orderAmount) > maxOrderDisplacement)
                {
                    isPerfectMatch = false;
                    return;
                }

                earnedPointsReference++;
            }
            
            if (orderIngredient.Type == IngredientType.Chocolate)
            {
                EvaluateParameter(orderIngredient, matchingIngredient, ParameterType.IsCrystallized, ref earnedPoints,  ref isPerfectMatch);
                EvaluateParameter(orderIngredient, matchingIngredient, ParameterType.IsTempered, ref earnedPoints,  ref isPerfectMatch);
                EvaluateIngredientAmount(orderIngredient, matchingIngredient, ref earnedPoints, ref isPerfectMatch);
            }

            if (orderIngredient.UseType == IngredientUseType.Additive || orderIngredient.UseType == IngredientUseType.Filling || orderIngredient.UseType == IngredientUseType.Icing)
            {
                // A non-positive order amount marks the match imperfect and skips the remaining
                // checks for this ingredient.
                if (orderIngredient.Amount.Value <= 0)
                {
                    isPerfectMatch = false;
                    continue;
                }

                EvaluateIngredientAmount(orderIngredient, matchingIngredient, ref earnedPoints, ref isPerfectMatch);
                
                if (CurrentOrder.Difficulty.DifficultyLevel == DifficultyLevel.Medium || CurrentOrder.Difficulty.DifficultyLevel == DifficultyLevel.Hard)
                {
                    EvaluateIngredientParameters(orderIngredient, matchingIngredient, ref earnedPoints, ref isPerfectMatch);
                }
            }
        }

        #endregion
        
        return true;
    }

    /// <summary>
    /// Divides the score by the maximum, and the ratio decides completion against the NPC's
    /// threshold. Completion pays reputation and funds scaled by the ratio, which can exceed 1 with
    /// bonus points. A failed critic order is generated again immediately.
    /// </summary>
    private bool SummarizeOrder(int availablePoints, int finalScore, bool isPerfectOrder)
    {
        // A timed order whose time has run out scores zero regardless of the products.
        if (CurrentOrder.OrderOnTime && _counterTime <= 0)
        {
            finalScore = 0;
        }
        
        // Float division: with 0 available points a zero score gives NaN, which fails the
        // threshold test, and a positive score gives infinity.
        float scoreEvaluated = (float)finalScore / availablePoints;

        bool completed = scoreEvaluated >= CurrentOrder.NPCInfo.OrderCompletionThreshold;
        
        if (completed)
        {
            CalculateAndAddReputationOnComplete(scoreEvaluated);
            CalculateAndAddFundsOnComplete(scoreEvaluated);
        }

        if (CurrentOrder.NPCInfo == _criticNPCInfo)
        {
            // Critic orders are looked up by difficulty level, so two critic orders sharing a level
            // resolve to the first one.
            CriticOrder criticOrder = _criticOrders.FirstOrDefault(x => x.Order.DifficultyLevel == CurrentOrder.DifficultyLevel);

            if (completed)
            {
                _reputationManager.IncreaseCriticLevel();
            }
            else if (criticOrder != null)
            {
                criticOrder.IsGenerated = false;
                GenerateNewCriticOrder(criticOrder.OrderLevel);
            }
        }
        
        // Captures the order because SellProducts may clear CurrentOrder before the coroutine
        // opens the window.
        Order orderToShow = CurrentOrder;
        StartCoroutine(WaitForPlayerAndCreateSummaryWindow(scoreEvaluated, orderToShow, isPerfectOrder));

        if (CurrentOrder.OrderOnTime)
        {
            ResetCounter();
        }
        // The status is set on the same object the summary window shows.
        CurrentOrder.OrderStatus = completed ? OrderStatus.Completed : OrderStatus.Failed;
        
        return completed;
    }

    /// <summary>
    /// Example: 50 funds at a 0.85 ratio is 42.5, which Mathf.RoundToInt rounds to the even 42.
    /// </summary>
    private void CalculateAndAddFundsOnComplete(float scoreEvaluated = 1f)
    {
        if (_fundsManager == null)
        {
            return;
        }
        
        int finalAmount = Mathf.RoundToInt(GetFundsForCompletedOrder(CurrentOrder) * scoreEvaluated);
        _fundsManager.AddAmount(finalAmount, true);
    }
    
    /// <summary>
    /// Scaled like funds, e.g. 10 base reputation at 1.1 gives 11.
    /// </summary>
    private void CalculateAndAddReputationOnComplete(float scoreEvaluated = 1f)
    {
        if (_reputationManager == null)
        {
            return;
        }

        int finalAmount = Mathf.RoundToInt(GetReputationForCompletedOrder(CurrentOrder) * scoreEvaluated);
        _reputationManager.ChangeReputation(finalAmount, false, true);
    }

    /// <summary>
    /// Waits frame by frame until the player is in PlayerMoveState with input and interaction
    /// unblocked, so the window does not open mid-action.
    /// </summary>
    IEnumerator WaitForPlayerAndCreateSummaryWindow(float evaluation, Order orderToShow, bool isPerfectOrder)
    {
        while (_stateMachine.CurrentState is not PlayerMoveState || ((IBlocker)_playerInputBlocker).IsBlocked || _interactableSelector.Blocked)
        {
            yield return null;
        }
        
        CreateSummaryWindow(evaluation, orderToShow, isPerfectOrder);
    }

    /// <summary>
    /// Uses baseReputation as TryGetReputation sets it, without checking the result; critic orders
    /// are multiplied by _criticCompleteMultiplier.
    /// </summary>
    public int GetReputationForCompletedOrder(Order order)
    {
        _reputationManager.TryGetReputation(order, out float baseReputation, order.NPCInfo);

        if (order.NPCInfo == _criticNPCInfo)
        {
            return Mathf.RoundToInt(baseReputation * _criticCompleteMultiplier);
        }
        
        return Mathf.RoundToInt(baseReputation);
    }

    /// <summary>
    /// Returns a negative amount. Untimed orders use BaseOrderFailedPenaltyMultiplier, timed ones
    /// TimedOrderFailedPenaltyMultiplier, e.g. base 10 at 0.5 gives -5; critic orders also multiply
    /// by _criticCompleteMultiplier.
    /// </summary>
    public int GetReputationForFailedOrder(Order order)
    {
        _reputationManager.TryGetReputation(order, out float baseReputation, order.NPCInfo);
        
        if (order.NPCInfo != _criticNPCInfo)
        {
            if (!order.OrderOnTime)
            {
                return -Mathf.RoundToInt(baseReputation * _reputationManager.BaseOrderFailedPenaltyMultiplier);
            }
            
            return -Mathf.RoundToInt(baseReputation * _reputationManager.TimedOrderFailedPenaltyMultiplier);
        }
        
        return -Mathf.RoundToInt(baseReputation * _criticCompleteMultiplier * _reputationManager.BaseOrderFailedPenaltyMultiplier);
    }
    
    /// <summary>
    /// Timed non-critic orders cost nothing to reject. Others cost OrderRejectionPenalty times
    /// threshold times the difficulty's enum value, e.g. 10 × 0.6 × 2 = 12.
    /// </summary>
    public int GetReputationForRejectedOrder(Order order)
    {
        if (order.NPCInfo != _criticNPCInfo)
        {
            if (order.OrderOnTime)
            {
                return 0;
            }
            
            return Mathf.RoundToInt(_reputationManager.OrderRejectionPenalty * order.NPCInfo.OrderCompletionThreshold * (int)order.Difficulty.DifficultyLevel);
        }

       return _criticOrderRejectValue; 
    }

    /// <summary>
    /// Returns 0 when there is no funds manager or TryGetFunds fails. Otherwise the amount is what
    /// ProductPricing computes for Quantity copies of the order's parameters, flagged for critic
    /// and timed orders.
    /// </summary>
    public int GetFundsForCompletedOrder(Order order)
    {
        if (_fundsManager == null)
        {
            Logger?.Log(LogType.Warning, LoggerCategory, this, "Funds Manager is not set", callingFunction: nameof(GetFundsForCompletedOrder));
            return 0;
        }

        if (!_fundsManager.TryGetFunds(order, out float fundsForCompletedOrder))
        {
            Logger?.Log(LogType.Warning, LoggerCategory, this, "Cannot get funds for order", callingFunction: nameof(GetFundsForCompletedOrder));
            return 0;
        }

        bool isCritic = order.NPCInfo == _criticNPCInfo;
        List<IngredientParameters> ingredientParameters = new List<IngredientParameters>();

        for (int i = 0; i < order.Quantity; i++)
        {
            ingredientParameters.Add(new IngredientParameters(order.OrderParameters, false, true));
        }

        if (ingredientParameters == null || ingredientParameters.Count <= 0) return 0;

        int finalValue = _fundsManager.ProductPricing(ingredientParameters, false, isCritic, order.OrderOnTime, false);

        return finalValue;
    }

    /// <summary>
    /// Hides the counter by scaling it to zero without stopping the timer.
    /// </summary>
    public void ToggleCounter(bool toggle)
    {
        if (_orderCounter == null)
            return;
        
        _orderCounter.MyObject.transform.localScale = toggle ? Vector3.one : Vector3.zero;
    }
    
    /// <summary>
    /// Falls back to Easy when no reputation manager is set.
    /// </summary>
    public DifficultyLevel GetDifficultyLevel()
    {
        return _reputationManager == null ? DifficultyLevel.Easy : _reputationManager.GetDifficultyForReputation();
    }

    /// <summary>
    /// Weighting relies on the enum's integer values. Conditional mode gives the square of the
    /// requested level to customers whose minimum equals it and 1 to all others; otherwise each
    /// customer gets the square of its own minimum. A value of 0 gives weight 0.
    /// </summary>
    private float CalculateWeight(CustomerInfo customer, DifficultyLevel difficultyLevel)
    {
        if (customer == null) return 0;
        
        if (difficultyLevel == DifficultyLevel.None) return 0;

        int weight;
        if (_useConditionalWeighting)
        {
            weight = customer.NPCInfo.MinDifficultyLevel == difficultyLevel ? (int)Mathf.Pow((int)difficultyLevel, 2) : 1;
        }
        else
        {
            weight = (int)Mathf.Pow((int)customer.NPCInfo.MinDifficultyLevel, 2);
        }
        return weight;
    }

    /// <summary>
    /// True only when every customer has at least one completion; an empty list yields true.
    /// </summary>
    private bool CheckAllCustomersAchievement()
    {
        bool achievementTaken = true;
        foreach (var customer in _customersInfo)
        {
            if (customer.CompletedOrders <= 0)
            {
                achievementTaken = false;
                break;
            }
        }

        return achievementTaken;
    }

    /// <summary>
    /// Relies on DifficultyLevel ordering: customers whose minimum is at or below the level and who
    /// are not busy qualify.
    /// </summary>
    private bool CheckIfAnyCustomerIsAvailableForDifficulty(DifficultyLevel difficultyLevel)
    {
        return _customersInfo.Any(customer => customer.NPCInfo.MinDifficultyLevel <= difficultyLevel && !customer.IsBusy);
    }

    private CustomerInfo GetRandomCustomer(DifficultyLevel difficultyLevel)
    {
        Logger.Log(LogType.Log, LoggerCategory, this, $"Getting random customer for {difficultyLevel} difficulty level", callingFunction: nameof(GetRandomCustomer));

        // Uses the same filter as CheckIfAnyCustomerIsAvailableForDifficulty.
        List<CustomerInfo> availableCustomers = _customersInfo.Where(customer => !customer.IsBusy && customer.NPCInfo.MinDifficultyLevel <= difficultyLevel).ToList();
        if (availableCustomers == null || availableCustomers.Count <= 0)
        {   
            Logger.Log(LogType.Warning, LoggerCategory, this, "No available customers", callingFunction: nameof(GetRandomCustomer));
            return null;
        }
        
        CustomerInfo customer;
        if (_useWeighting)
        {
            List<CustomerInfo> weightedCustomers = new List<CustomerInfo>();
            foreach (var availableCustomer in availableCustomers)
            {
                float weight = CalculateWeight(availableCustomer, difficultyLevel);
                // Repeats each customer weight times, so a uniform pick favours heavier weights,
                // e.g. weights 4 and 1 give 4 in 5 odds.
                for (int i = 0; i < weight; i++)
                {
                    weightedCustomers.Add(availableCustomer);
                }
            }
            
            // The integer overload of Random.Range excludes its upper bound, so every index is
            // reachable.
            customer = weightedCustomers[UnityEngine.Random.Range(0, weightedCustomers.Count)]; 
        }
        else
        {
            customer = availableCustomers[UnityEngine.Random.Range(0, availableCustomers.Count)];
        }

        Logger.Log(LogType.Log, LoggerCategory, this, $"Selected {customer.NPCInfo.name} for {difficultyLevel} difficulty level", callingFunction: nameof(GetRandomCustomer));
        return customer;
    }
}
