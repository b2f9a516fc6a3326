/*
 * Simulates customers at the vending machine in a repeating cycle. StartShopping checks that there
 * are products and that the doors are closed, then starts a countdown that is shortened by
 * unlocked shelves and the billboard. When the countdown ends, a random customer is made with a
 * budget called interest and a favorite chocolate type. Products are sorted with favorites first,
 * each is bought by chance, and bought products are removed and destroyed at once. Packaging then
 * runs with IsSelling set, followed by the selling animation and an emergency timer. Either the
 * animation controller's callback or that timer pays the stored money and starts the next cycle.
 * Money not yet paid is saved and paid again on load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using UnityEngine;

public class ChocolateVendingMachineCustomerController : MonoBehaviour, IServiceLocatorComponent, IPlayAudio,
    ISaveable<SaveData>
{
    public ServiceLocator MyServiceLocator { get; set; }

    [ServiceLocatorComponent] private ReputationManager _reputationManager;
    [ServiceLocatorComponent] private FundsManager _fundsManager;
    [ServiceLocatorComponent] private NotificationsSystem _notificationsSystem;

    /// <summary>
    /// Range in seconds for the wait between customers, 480 to 720 by default, before
    /// CalculateShoppingInterval shortens it.
    /// </summary>
    [SerializeField] private MinMaxPair<float> _shoppingInterval = new(480, 720);
    [SerializeField] private ChocolateVendingMachine _chocolateVendingMachine;
    /// <summary>
    /// A fraction cut from the interval once the shelf cut has been applied, when the billboard
    /// counts as unlocked.
    /// </summary>
    [SerializeField] private float _billboardModifier = 0.2f;
    /// <summary>
    /// A fraction cut from the interval for each unlocked shelf.
    /// </summary>
    [SerializeField] private float _shelfModifier = 0.1f;
    [SerializeField] private bool _debug;
    /// <summary>
    /// Range the customer's starting interest is drawn from. Interest acts as a budget in
    /// price-factor units: each purchase subtracts the product's PriceFactor.
    /// </summary>
    [SerializeField] private MinMaxPair<float> _interest = new(1.1f, 2f);

    [Header("Audio")]
    [SerializeField] private AudioPlayer _audioPlayerSellChocolate;
    [SerializeField] private AudioSource _audioSourceSellChocolate;
    [SerializeField] private AudioStorage _audioStorageSellChocolate;
    [SerializeField] private AudioPlayer _audioPlayerPackaging;
    [SerializeField] private AudioSource _audioSourcePackaging;
    [SerializeField] private AudioStorage _audioStoragePackaging;

    [Header("Animation")]
    [SerializeField] private ChocolateVendingMachineAnimationController _animationController;
    [SerializeField] private float _packagingTime;
    /// <summary>
    /// Seconds to wait after the selling animation starts before finishing the sale without the
    /// animation's callback.
    /// </summary>
    [SerializeField] private float _emergencySellTime;

    private bool _isWaiting;
    private float _currentInterval;
    private Customer _currentCustomer;

    /// <summary>
    /// Rebuilt by each TryCreateList call and consumed by TryBuyChocolate.
    /// </summary>
    private List<FinalProductWithPrice> _finalProductsSorted;
    private Coroutine _waitingCoroutine;
    private Coroutine _sellingCoroutine;
    private Coroutine _emergencySellCoroutine;

    /// <summary>
    /// Holds the sale's total between the purchase and AddFunds. It is saved, so a sale that has
    /// not been paid out is paid on load.
    /// </summary>
    private int _moneyFromSelling;

    public bool IsSelling { get; private set; }

    public void StartShopping()
    {
        if (_debug)
        {
            Debug.Log("Chocolate Vending Machine || Trying to start shopping");
        }

        if (_chocolateVendingMachine == null)
        {
            return;
        }

        if (_chocolateVendingMachine.FinalProductsWithPrice is not { Count: > 0 })
        {
            return;
        }

        // With the doors open, the player gets a warning and no countdown starts.
        if (!_chocolateVendingMachine.Door.AreDoorClosed())
        {
            _notificationsSystem?.SendSideNotification(TranslationKeys.CloseChocolateVendingMachineDoor,
                NotificationType.Warning);


            if (_debug)
            {
                Debug.Log("Chocolate Vending Machine || Doors are not closed");
            }

            return;
        }

        if (_isWaiting)
        {
            return;
        }

        // Any earlier countdown is cancelled before a new one is started, so only one runs.
        if (_waitingCoroutine != null)
        {
            StopShopping();
        }

        _waitingCoroutine = StartCoroutine(WaitBeforeNextShopping(CalculateShoppingInterval()));
    }

    public void StopShopping()
    {
        _isWaiting = false;

        if (_waitingCoroutine == null)
        {
            return;
        }

        StopCoroutine(_waitingCoroutine);

        _waitingCoroutine = null;
    }

    private IEnumerator WaitBeforeNextShopping(float interval)
    {
        if (_isWaiting)
        {
            yield break;
        }

        if (_debug)
        {
            Debug.Log("Chocolate Vending Machine || Waiting before next shopping");
        }

        // Kept in a field and reduced by Time.deltaTime, so the countdown follows scaled time and
        // halts while the time scale is zero.
        _currentInterval = interval;

        while (_currentInterval > 0)
        {
            _currentInterval -= Time.deltaTime;
            yield return null;
        }

        _isWaiting = false;

        if (_debug)
        {
            Debug.Log("Chocolate Vending Machine || Waiting ended");
        }

        // Cleared before TryShopForChocolate so that the StartShopping calls reached from there do
        // not stop this still-running coroutine.
        _waitingCoroutine = null;

        // If this customer buys nothing, TryShopForChocolate schedules the next wait itself.
        TryShopForChocolate();
    }

    private void TryShopForChocolate()
    {
        if (_chocolateVendingMachine == null)
        {
            return;
        }

        if (_isWaiting)
        {
            return;
        }

        if (_debug)
        {
            Debug.Log("Chocolate Vending Machine || Trying to shop for chocolate");
        }

        GenerateCustomer();

        // A customer who finds nothing with a chocolate type, or buys nothing, just schedules the
        // next wait.
        if (!TryCreateList(_chocolateVendingMachine.FinalProductsWithPrice))
        {
            StartShopping();
            return;
        }

        if (!TryBuyChocolate())
        {
            StartShopping();
            return;
        }

        if (_sellingCoroutine != null)
        {
            StopCoroutine(_sellingCoroutine);
        }

        // A packaging run that is still going is replaced by the new one.
        _sellingCoroutine = StartCoroutine(PackagingCoroutine(_packagingTime));

        ((IPlayAudio)this).PlayAudio(_audioPlayerSellChocolate, _audioSourceSellChocolate, _audioStorageSellChocolate);

        // The total is read before RemoveBoughtFinalProducts destroys the products, and is paid
        // later in AddFunds.
        _moneyFromSelling = _currentCustomer.BoughtFinalProducts.Sum(product => product.FinalProduct.SelectedPrice);

        if (_debug)
        {
            var text = "Chocolate Vending Machine || Customer bought: ";

            foreach (var boughtFinalProducts in _currentCustomer.BoughtFinalProducts)
            {
                text += $"Chocolate for {boughtFinalProducts.FinalProduct.SelectedPrice}\n";
            }

            Debug.Log(text);
        }

        // Products leave the machine now, while the money arrives only when the sale finishes.
        RemoveBoughtFinalProducts();
    }


    private IEnumerator PackagingCoroutine(float duration)
    {
        IsSelling = true;
        ((IPlayAudio)this).PlayAudio(_audioPlayerPackaging, _audioSourcePackaging, _audioStoragePackaging);

        if (_debug)
        {
            Debug.Log($"Chocolate Vending Machine || Packaging chocolate. Duration: {duration}");
        }

        yield return new WaitForSeconds(duration);

        ((IPlayAudio)this).StopAudio(_audioPlayerPackaging, _audioSourcePackaging);

        _animationController.StartSellingAnimation();

        if (_debug)
        {
            Debug.Log("Chocolate Vending Machine || Selling animation triggered");
        }

        // Finishes the sale after _emergencySellTime if the animation never calls
        // ContinueShopping.
        _emergencySellCoroutine = StartCoroutine(EmergencySellChocolate(_emergencySellTime));
    }

    public void ContinueShoppingAfterSelling()
    {
        // Cancelling the timer stops the sale from finishing a second time.
        if (_emergencySellCoroutine != null)
        {
            StopCoroutine(_emergencySellCoroutine);
            _emergencySellCoroutine = null;
        }

        AddFunds();

        IsSelling = false;

        if (_debug)
        {
            Debug.Log("Chocolate Vending Machine || Selling ended");
        }

        StartShopping();
    }

    private IEnumerator EmergencySellChocolate(float emergencyTime)
    {
        yield return new WaitForSeconds(emergencyTime);

        if (_debug)
        {
            Debug.Log("Chocolate Vending Machine || Problem with animation - Emergency Sell");
        }

        // Cleared first, so ContinueShoppingAfterSelling does not try to stop this coroutine while
        // it is running.
        _emergencySellCoroutine = null;

        ContinueShoppingAfterSelling();
    }

    private void GenerateCustomer()
    {
        if (_debug)
        {
            Debug.Log($"Chocolate Vending Machine || Generating customer");
        }

        // Drawn from the inclusive float range, 1.1 to 2 by default.
        var interest = UnityEngine.Random.Range(_interest.Min, _interest.Max);
        _currentCustomer = new Customer(interest);
    }

    private bool TryCreateList(List<FinalProductWithPrice> finalProducts)
    {
        if (_currentCustomer == null)
        {
            return false;
        }

        if (finalProducts is not { Count: > 0 })
        {
            return false;
        }

        if (_debug)
        {
            Debug.Log($"Chocolate Vending Machine || Creating list of final products");
        }

        var finalFavoriteProductsWithPrice = new List<FinalProductWithPrice>();
        var finalOtherProductsWithPrice = new List<FinalProductWithPrice>();
        _finalProductsSorted = new List<FinalProductWithPrice>();

        // Products without a chocolate ingredient parameter, or without a ChocolateType value, are
        // left out entirely. Favorites go first and each group is sorted by descending
        // PriceFactor, so the customer spends on the priciest favorites first.
        foreach (var finalProductWithPrice in finalProducts)
        {
            if (IngredientUtilities.TryGetIngredientParameterForType(
                    finalProductWithPrice.FinalProduct.IngredientParameters, IngredientType.Chocolate,
                    out var chocolateParameters) &&
                chocolateParameters.TryGetParameterValue<ChocolateType>(ParameterType.ChocolateType,
                    out var chocolateType))
            {
                if (chocolateType == _currentCustomer.FavoriteChocolateType)
                {
                    finalFavoriteProductsWithPrice.Add(finalProductWithPrice);
                }
                else
                {
                    finalOtherProductsWithPrice.Add(finalProductWithPrice);
                }
            }
        }

        finalFavoriteProductsWithPrice = finalFavoriteProductsWithPrice
            .OrderByDescending(product => product.PriceFactor).ToList();
        finalOtherProductsWithPrice = finalOtherProductsWithPrice
            .OrderByDescending(product => product.PriceFactor).ToList();

        _finalProductsSorted.AddRange(finalFavoriteProductsWithPrice);
        _finalProductsSorted.AddRange(finalOtherProductsWithPrice);

        if (_debug)
        {
            Debug.Log($"Chocolate Vending Machine || List of final products created with {_finalProductsSorted.Count} " +
                      $"products. Favorites (chocolate type\"{_currentCustomer.FavoriteChocolateType}\": {finalFavoriteProductsWithPrice.Count}, " +
                      $"others: {finalOtherProductsWithPrice.Count})");
        }

        return _finalProductsSorted is { Count: > 0 };
    }

    private bool TryBuyChocolate()
    {
        if (_finalProductsSorted is not { Count: > 0 })
        {
            return false;
        }

        if (_currentCustomer == null)
        {
            return false;
        }

        if (_debug)
        {
            Debug.Log("Chocolate Vending Machine || Trying to buy chocolate");
        }

        foreach (var product in _finalProductsSorted)
        {
            // A product is skipped unless the remaining interest strictly exceeds its price
            // factor.
            if ((_currentCustomer.Interest - product.PriceFactor) <= 0)
            {
                continue;
            }

            // Range(0f, 1f) includes both ends, and a roll of exactly 0 is skipped.
            var randValue = UnityEngine.Random.Range(0f, 1f);

            if (randValue <= 0)
            {
                continue;
            }

            // Uses the static bounds 1 ± MinMaxMultiplier and inverts the result, so cheaper
            // products are likelier to sell. With a multiplier of 0.5 and a price factor of 0.8,
            // the value is (0.8 - 0.5) / 1.0 = 0.3, inverted to 0.7, so a roll up to 0.7 buys the
            // product.
            var normalizePriceFactor = NormalizePriceFactor(product.PriceFactor,
                GetHighestPriceFactor(_finalProductsSorted),
                GetLowestPriceFactor(_finalProductsSorted));

            if (normalizePriceFactor < randValue)
            {
                continue;
            }

            // Each purchase lowers interest, so later and pricier entries in the list become less
            // affordable.
            _currentCustomer.BuyChocolate(product);
        }

        if (_debug)
        {
            Debug.Log($"Chocolate Vending Machine || Customer bought {_currentCustomer.BoughtFinalProducts?.Count ?? 0} chocolates");
        }

        return _currentCustomer.BoughtFinalProducts is { Count: > 0 };
    }

    private void RemoveBoughtFinalProducts()
    {
        if (_currentCustomer.BoughtFinalProducts is not { Count: > 0 })
        {
            return;
        }

        if (_chocolateVendingMachine == null)
        {
            return;
        }

        if (_debug)
        {
            Debug.Log("Chocolate Vending Machine || Removing bought final products");
        }

        _chocolateVendingMachine.RemoveFinalProductsWithPrice(_currentCustomer.BoughtFinalProducts, true);
    }

    private void AddFunds()
    {
        // This returns only when a customer exists and bought nothing. With no customer, as right
        // after loading, it goes on to pay saved money.
        if (_currentCustomer != null && _currentCustomer.BoughtFinalProducts is not { Count: > 0 })
        {
            return;
        }

        if (_fundsManager == null)
        {
            return;
        }

        if (_moneyFromSelling <= 0)
        {
            return;
        }

        if (_debug)
        {
            Debug.Log($"Chocolate Vending Machine || Adding funds. Amount: {_moneyFromSelling}");
        }

        _fundsManager.AddAmount(_moneyFromSelling);

        // Zeroed so the same money is paid only once.
        _moneyFromSelling = 0;
    }

    private float CalculateShoppingInterval()
    {
        var intervalTime = UnityEngine.Random.Range(_shoppingInterval.Min, _shoppingInterval.Max);

        if (_chocolateVendingMachine == null)
        {
            return intervalTime;
        }

        // The cuts compound. For example, 600 s with 2 shelves at 0.1 gives 600 - 120 = 480, and
        // the billboard at 0.2 then gives 480 - 96 = 384. Ten or more shelves at 0.1 bring the
        // interval to zero or below, so the wait ends on the first frame.
        intervalTime -= intervalTime * (_chocolateVendingMachine.UnlockedShelvesCount * _shelfModifier);

        if (_chocolateVendingMachine.IsBillboardUnlocked)
        {
            intervalTime -= intervalTime * _billboardModifier;
        }

        return intervalTime;
    }


    public SaveData CollectData(SaveData data)
    {
        data.VendingMachineMoneyFromSelling = _moneyFromSelling;

        return data;
    }

    public void Initialize(SaveData save)
    {
        // A missing save means no pending money; pending money is paid right away.
        _moneyFromSelling = save?.VendingMachineMoneyFromSelling ?? 0;

        if (_moneyFromSelling > 0)
        {
            AddFunds();
        }
    }

    /// <summary>
    /// Maps the price factor linearly so that the lowest bound becomes 0 and the highest becomes 1,
    /// or the reverse when inverted. Factors outside the bounds land below 0 or above 1.
    /// </summary>
    private static float NormalizePriceFactor(float priceFactor, float highestPriceFactor, float lowestPriceFactor,
        bool invert = true)
    {
        var normalizePriceFactor = (priceFactor - lowestPriceFactor) / (highestPriceFactor - lowestPriceFactor);

        if (!invert)
        {
            return normalizePriceFactor;
        }

        return 1 - normalizePriceFactor;
    }

    private float GetHighestPriceFactor(List<FinalProductWithPrice> finalProducts, bool isStatic = true)
    {
        if (!isStatic)
        {
            return finalProducts.Max(product => product.PriceFactor);
        }

        // The static bound is 1 + MinMaxMultiplier, or 0.75 without a machine; the list maximum is
        // used only when isStatic is false.
        return _chocolateVendingMachine != null ? 1 + (1 * _chocolateVendingMachine.MinMaxMultiplier) : 0.75f;
    }

    private float GetLowestPriceFactor(List<FinalProductWithPrice> finalProducts, bool isStatic = true)
    {
        if (!isStatic)
        {
            return finalProducts.Min(product => product.PriceFactor);
        }

        // The static bound is 1 - MinMaxMultiplier, or 0.25 without a machine.
        return _chocolateVendingMachine != null ? 1 - (1 * _chocolateVendingMachine.MinMaxMultiplier) : 0.25f;
    }

    /// <summary>
    /// A transient shopper with a spending budget and a favorite type. Its bought list stays null
    /// until the first purchase.
    /// </summary>
    private class Customer
    {
        public float Interest { get; private set; }

        public ChocolateType FavoriteChocolateType => _favoriteChocolateType;
        public List<FinalProductWithPrice> BoughtFinalProducts => _boughtFinalProducts;

        private ChocolateType _favoriteChocolateType;
        private List<FinalProductWithPrice> _boughtFinalProducts;

        public Customer(float interest)
        {
            Interest = interest;

            // Casts a uniform index from 0 to the value count minus 1 to ChocolateType.
            _favoriteChocolateType =
                (ChocolateType)UnityEngine.Random.Range(0, Enum.GetValues(typeof(ChocolateType)).Length);
        }

        public void BuyChocolate(FinalProductWithPrice finalProduct)
        {
            // Unlike the check in TryBuyChocolate, this one allows interest to fall exactly to
            // zero.
            if ((Interest - finalProduct.PriceFactor) < 0)
            {
                return;
            }

            _boughtFinalProducts ??= new List<FinalProductWithPrice>();
            _boughtFinalProducts.Add(finalProduct);

            Interest -= finalProduct.PriceFactor;
        }
    }
}
