using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's money: adds and takes amounts, shows the total in the handbook and keeps it in the
/// save. It also prices products and orders from its calculator values.
/// </summary>
public class FundsManager : MonoBehaviour, IServiceLocatorComponent, IStartable, ISaveable<SaveData>
{
    [ServiceLocatorComponent] private BookMainPage _bookMainPage;

    [SerializeField] private int _availableFunds;
    [SerializeField] private string _currency = "$";

    [SerializeField] private FinalProductCalculatorValues _pricingValues;
    [SerializeField] private float _criticMultiplier = 2f;
    [SerializeField] private float _onTimeMultiplier = 1.5f;
    [SerializeField] private float _vendingMachineMultiplier = 1f;

    public ServiceLocator MyServiceLocator { get; set; }

    public int AvailableFunds => _availableFunds;
    public string Currency => _currency;

    public void CustomStart()
    {
        RefreshFundsText();
    }

    public void AddAmount(int amount, bool notifyListeners = true)
    {
        ChangeFunds(amount);
    }

    /// <summary>
    /// Takes the amount whether or not the funds cover it; CanBePurchased checks that first.
    /// </summary>
    public void SubtractAmount(int amount, bool notifyListeners = true)
    {
        ChangeFunds(-amount);
    }

    public bool CanBePurchased(int price)
    {
        return price <= _availableFunds;
    }

    /// <summary>
    /// The order's base value from the pricing values, before quantity copies and bonuses.
    /// </summary>
    public bool TryGetFunds(Order order, out float funds)
    {
        return _pricingValues.CalculateScore(order, out funds);
    }

    /// <summary>
    /// The price of the products, scored together (the first in detail, the count as quantity),
    /// or of the first alone with perUnit, then raised for a critic, an order on time and the
    /// vending machine. Products that cannot be scored cost 0.
    /// </summary>
    public int ProductPricing(List<IngredientParameters> products, bool perUnit, bool isCritic, bool isOnTime, bool forVendingMachine)
    {
        if (products == null || products.Count <= 0)
            return 0;

        List<IngredientParameters> priced = perUnit ? new List<IngredientParameters> { products[0] } : products;
        if (!_pricingValues.CalculateScore(priced, out float score))
            return 0;

        return ApplyMultipliers(score, isCritic, isOnTime, forVendingMachine);
    }

    /// <summary>
    /// The price of one final product, its decorations included.
    /// </summary>
    public int ProductPricing(FinalProduct finalProduct, bool forVendingMachine, bool isCritic)
    {
        if (!_pricingValues.CalculateScore(finalProduct, out float score))
            return 0;

        return ApplyMultipliers(score, isCritic, false, forVendingMachine);
    }

    private int ApplyMultipliers(float score, bool isCritic, bool isOnTime, bool forVendingMachine)
    {
        if (isCritic)
            score *= _criticMultiplier;
        if (isOnTime)
            score *= _onTimeMultiplier;
        if (forVendingMachine)
            score *= _vendingMachineMultiplier;

        return Mathf.Max(0, Mathf.RoundToInt(score));
    }

    private void ChangeFunds(int amount)
    {
        _availableFunds += amount;
        RefreshFundsText();
    }

    public SaveData CollectData(SaveData data)
    {
        data.AvailableFunds = _availableFunds;
        return data;
    }

    public void Initialize(SaveData save)
    {
        if (save == null)
            return;

        _availableFunds = save.AvailableFunds;
        RefreshFundsText();
    }

    private void RefreshFundsText()
    {
        if (_bookMainPage != null && _bookMainPage.ShowFundsText != null)
            _bookMainPage.ShowFundsText.text = $"{_availableFunds} {_currency}";
    }
}
