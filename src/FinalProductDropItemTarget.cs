/*
 * A sale or delivery slot for final products. After the base attach succeeds, it records the
 * product, optionally parents it to its animation slot, and hands it to a delivery machine or
 * vending machine found through its service locator. Those machine references are cached by the
 * attach lookups and reused on detach. Detaching undoes the registration, resets the product's
 * price to -1 and blanks the price board.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public class FinalProductDropItemTarget : DropItemTarget<FinalProduct>, IInteractable
{
    [ServiceLocatorComponent(true)]
    private FundsManager _fundsManager;

    private DeliveryMachine _deliveryMachine;

    private ChocolateVendingMachine _chocolateVendingMachine;
    [SerializeField]
    private Transform _dropTarget;

    [SerializeField]
    private bool _checkPackaging = false;

    [SerializeField]
    private TextMeshProUGUI _priceText = null;

    public FinalProduct FinalProduct { get; private set; } = null;

    public Transform DropPlatform => _dropTarget;

    [field: SerializeField]
    public List<FailureReason> IgnoreReasons { get; set; } = new List<FailureReason>();

    public override bool TryAttachContainer(IDroppableOnTarget droppableOnTarget, PickupAction pickupAction,
        bool setParent = false)
    {
        // The base call runs first, so the product is already in _items with its pickup listener
        // set before the machines see it; parenting is handled here instead.
        if (!base.TryAttachContainer(droppableOnTarget, pickupAction))
        {
            return false;
        }

        if (droppableOnTarget is not FinalProduct finalProduct)
        {
            return false;
        }

        FinalProduct = finalProduct;

        // True on save restore, because AttachLoadedItems passes it; this places the product on
        // its assigned slot transform.
        if (setParent)
        {
            finalProduct.SetParent(GetAnimationTarget(droppableOnTarget));
        }

        if (MyServiceLocator.TryGetServiceLocatorComponent(out _deliveryMachine))
        {
            _deliveryMachine.AddFinalProduct(FinalProduct, this);
        }

        if (MyServiceLocator.TryGetServiceLocatorComponent(out _chocolateVendingMachine))
        {
            // A positive price means one was already chosen, so the product is listed for sale;
            // otherwise it goes to the price selector.
            if (FinalProduct.SelectedPrice > 0)
            {
                _chocolateVendingMachine.AddFinalProductWithPrice(finalProduct);
            }
            else
            {
                _chocolateVendingMachine.OnPriceSelectorUse(FinalProduct);
            }
        }

        return true;
    }

    public void Detach()
    {
        if(_items is null || _items.Count <= 0)
        {
            return;
        }

        // Walks from the end, with each call removing one entry through the base detach; Clear
        // then empties anything left.
        for (int i = _items.Count - 1; i >= 0; i--)
        {
            DetachContainer(_items.ElementAt(i).PickupAction);
        }
        _items.Clear();
    }

    protected override void DetachContainer(PickupAction pickupAction)
    {
        if (_deliveryMachine != null)
        {
            // Returns early when the action has no final-product entry, so while a delivery
            // machine is cached, the base detach and kinematic unlock are skipped for it.
            var finalProduct = _items.FirstOrDefault(itemOnTarget => itemOnTarget.PickupAction == pickupAction)
                ?.Droppable as FinalProduct;
            if (finalProduct is null)
            {
                return;
            }

            _deliveryMachine.RemoveFinalProduct(finalProduct);
        }

        if (_chocolateVendingMachine != null && FinalProduct != null)
        {
            _chocolateVendingMachine.RemoveFinalProductWithPrice(FinalProduct);
        }

        if (FinalProduct != null)
        {
            // -1 marks no price, matching SetPriceBoard's default, which clears the text.
            FinalProduct.SelectedPrice = -1;
            FinalProduct = null;
        }

        SetPriceBoard();

        base.DetachContainer(pickupAction);
    }

    public bool CanBeInteractedWith(out HashSet<FailureReason> failureReasons, ServiceLocator caller = null,
        ServiceLocator itemInHand = null, ServiceLocator itemInInteraction = null)
    {
        failureReasons = new HashSet<FailureReason>();

        // Only a non-packaged product in hand fails, reported as IncorrectIngredients; empty hands
        // and other items pass.
        if (_checkPackaging && itemInHand != null
                            && itemInHand.TryGetServiceLocatorComponent<FinalProduct>(out var finalProduct)
                            && !finalProduct.IsPackaged)
        {
            failureReasons.Add(FailureReason.IncorrectIngredients);
        }

        return failureReasons.Count == 0;
    }

    public void SetPriceBoard(int price = -1)
    {
        if(_priceText == null)
        {
            return;
        }

        // For example, price 5 gives "5" followed by a space and the currency; a null funds
        // manager leaves the currency blank.
        _priceText.text = price < 0 ? string.Empty : $"{ price} {_fundsManager?.Currency}";
    }
}
