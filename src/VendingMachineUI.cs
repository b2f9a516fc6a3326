/*
 * Lets the player choose a sale price for one finished product before it goes into a chocolate
 * vending machine. Initialize must run first: it stores the product and machine, prices the
 * product through FundsManager, builds a slider range around that price, and spawns info fields.
 * Confirming hands both the suggested and the chosen price to the machine. Closing without
 * confirming instead runs the product's pickup action, and in both cases the back callback fires.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class VendingMachineUI : MonoBehaviour, IWindow, IServiceLocatorComponent {
    [ServiceLocatorComponent]
    private FundsManager _fundsManager;
    [ServiceLocatorComponent]
    private PlayerManager _playerManager;
    protected UnityAction _onBack;
    [SerializeField]
    private Slider _slider;
    [SerializeField]
    private TextMeshProUGUI _priceText;
    [SerializeField]
    private RectTransform _productLayoutTransform;
    [SerializeField]
    private AdditionalInfoField _additionalInfoFieldPrefab;
    private int _suggestedPrice;
    private ChocolateVendingMachine _chocolateVendingMachine;
    private FinalProduct _currentFinalProduct;

    public WindowManager Manager { get; set; }
    public ServiceLocator MyServiceLocator { get; set; }
    public GameObject MyObject => gameObject;
    public int Priority { get; set; }
    public bool CanBeClosedByManager { get; set; } = true;
    public bool IsOnTop { get; set; } = true;
    public bool ShouldActivateCursor { get; set; } = true;
    public bool ShouldDeactivateCrosshair { get; set; } = true;
    public int SuggestedPrice => _suggestedPrice;
    /// <summary>
    /// Returns -1 if _slider doesn´t exists.
    /// </summary>
    public int SelectedPrice => (_slider != null) ? Mathf.RoundToInt(_slider.value) : -1;

    private List<AdditionalInfoField> _spawnedFields = new List<AdditionalInfoField>();
    /// <summary>
    /// Set only by OnConfirmButton, so that OnDeleteWindow can tell a sale from a cancel.
    /// </summary>
    private bool _confirm = false;

    public void Initialize(UnityAction onBack, FinalProduct finalProduct, ChocolateVendingMachine chocolateVendingMachine) {
        // A null product or machine leaves the window uninitialised, with no back callback stored.
        if(finalProduct == null) {
            return;
        }
        if(chocolateVendingMachine == null) {
            return;
        }
        _onBack = onBack;
        _chocolateVendingMachine = chocolateVendingMachine;
        _currentFinalProduct = finalProduct;
        _slider.onValueChanged.AddListener(OnSliderValueChange);
        _suggestedPrice = _fundsManager.ProductPricing(finalProduct.IngredientParameters.IngredientsInside, false, false, false, true);
        // The range is the suggested price plus or minus floor(suggested × MinMaxMultiplier). For
        // example, 40 with 0.25 gives 30 to 50.
        _slider.maxValue = _suggestedPrice + Mathf.FloorToInt(_suggestedPrice * _chocolateVendingMachine.MinMaxMultiplier);
        _slider.minValue = _suggestedPrice - Mathf.FloorToInt(_suggestedPrice * _chocolateVendingMachine.MinMaxMultiplier);
        _slider.value = _suggestedPrice;
        // A multiplier above 1 would push the minimum below zero; for example, 40 with 1.5 gives
        // -20, which is raised to 0.
        if(_slider.minValue < 0) {
            _slider.minValue = 0;
        }
        // Updates the label explicitly, because assigning a value equal to the current one raises
        // no change event.
        OnSliderValueChange(_slider.value);
        SetOProductText(finalProduct.GetInfo());
    }

    public void SetOProductText(List<AdditionalInfoFieldContent> contents) {
        foreach(var content in contents) {
            AdditionalInfoField spawnedField = Instantiate(_additionalInfoFieldPrefab, _productLayoutTransform);
            spawnedField.Initialize(content);
            _spawnedFields.Add(spawnedField);
        }
        // A duration of 0 shows the fields at once, and the layout is then rebuilt so the group
        // fits its new children immediately.
        FadeActiveFields(true, 0f, _spawnedFields);
        FixLayout(_productLayoutTransform);
    }

    public void FixLayout(RectTransform rectTransform) {
        LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
    }

    private void FadeActiveFields(bool toggle, float duration, IEnumerable<AdditionalInfoField> collection, float waitBefore = 0f) {
        foreach(var field in collection) {
            field.Toggle(toggle, duration, waitBefore);
        }
    }

    public void OnSuggestedPriceButton() {
        _slider.value = _suggestedPrice;
    }

    public void OnConfirmButton() {
        if (_chocolateVendingMachine == null) {
            return;
        }
        // SelectedPrice is -1 when no slider exists.
        _chocolateVendingMachine.AddFinalProductWithPrice(_currentFinalProduct, SuggestedPrice, SelectedPrice);
        // Marks the product as sold, so OnDeleteWindow will not hand it back through the pickup
        // action.
        _confirm = true;
        CloseThisWindow();
    }

    public void OnSliderValueChange(float value) {
        _priceText.text = $"{value} {_fundsManager.Currency}";
    }

    /// <summary>
    /// The cast is needed because the default DeleteWindow implementation is reachable only through
    /// the interface type.
    /// </summary>
    public void CloseThisWindow() {
        ((IWindow)this).DeleteWindow();
    }

    /// <summary>
    /// On cancel, the product's PickupAction, found on its service locator, gives the product back
    /// to the local player.
    /// </summary>
    public void OnDeleteWindow() {
        if(_currentFinalProduct != null && !_confirm) {
            if (_currentFinalProduct.MyServiceLocator.TryGetServiceLocatorComponent(out PickupAction pickupAction, false, true)) {
                pickupAction.Perform(_playerManager.LocalPlayer, _currentFinalProduct.MyServiceLocator, MyServiceLocator);
            }
        }
        // Runs after both confirm and cancel, and relies on Initialize having stored a callback.
        _onBack();
    }
}
